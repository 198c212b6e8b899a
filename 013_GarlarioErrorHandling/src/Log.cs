/*
 * Decides once, when the class is first used, whether a referenced assembly whose name starts with
 * the Garlario logger prefix can be loaded. LogMessage then passes messages to GarlarioLogWrapper
 * only in that case and silently drops them otherwise.
 */
using System;
using System.Reflection;

namespace Garlario.ErrorHandling 
{
    /// <summary>
    /// Provides functionality for logging errors depending on the 
    /// configured logger output.
    /// </summary>
    class Log{
        /// <summary>
        /// Set only by the static constructor. It is false whenever no logger reference is found or
        /// loading throws, so every later LogMessage call does nothing.
        /// </summary>
        private static bool _useGarlarioLog;

        internal enum LogLevel : int {DEBUG, INFO, WARNING,ERROR}

        static Log()
        {
            try
            {
               //find dll with Tecanlogger
               AssemblyName[] rgsAssemblies = Assembly.GetAssembly( typeof(Log)).GetReferencedAssemblies();
               // Stays null unless a referenced assembly name matches the prefix. Only the first
               // match is kept.
               AssemblyName sGarlarioLoggerAssembly = null;
                for(int i = 0 ; i < rgsAssemblies.Length ; i++)
                {
                    AssemblyName sCandidate = rgsAssemblies[i];
                    // The name is upper-cased first, so the prefix match ignores case. For
                    // example, "Garlario.Logger, Version=..." matches.
                    if(sCandidate.FullName.ToUpper().StartsWith("GARLARIO.LOGGER"))
                    {sGarlarioLoggerAssembly = sCandidate; break;}
                }
                if(sGarlarioLoggerAssembly == null)
                {
                    _useGarlarioLog = false;
                    return;
                }

                // If Load throws, the catch below leaves logging off, so the failure never escapes
                // the static constructor.
                Assembly loggerAssembly = Assembly.Load(sGarlarioLoggerAssembly);
                if (loggerAssembly != null)
                    _useGarlarioLog = true;
            }
            catch
            {  _useGarlarioLog = false;}
        }
        internal static void LogMessage( string message, LogLevel level)
        {

            if(_useGarlarioLog)
            {
                GarlarioLogWrapper.GetInstance();                
                // All four defined levels make the same call. A cast value outside them logs
                // nothing.
                switch(level)
                {
                    case LogLevel.DEBUG:
                        GarlarioLogWrapper.Log(message,level);
                        break;
                    case LogLevel.INFO:
                        GarlarioLogWrapper.Log(message,level);
                        break;
                    case LogLevel.WARNING:
                        GarlarioLogWrapper.Log(message,level);
                        break;
                    case LogLevel.ERROR:
                        GarlarioLogWrapper.Log(message,level);
                        break;                    
                }
            }
        }
    }
}
