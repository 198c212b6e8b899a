/*
 * Gives the application one static entry point for logging. It chooses at type initialization
 * which relay receives messages and filters each call by severity before it reaches that relay.
 * The static constructor tries the driver-manager relay first, then the named-pipe relay if its
 * helper assembly is referenced and the pipe service is running, and otherwise the event log
 * relay, recording the choice in LogArea. Each public method compares the global LogLevel, or the
 * level of a passed ChannelConfig, with its own severity. It then formats any params arguments
 * with string.Format and forwards the text to the matching ILogRelay overload.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;


namespace Garlario.LoggerWrapper
{
    /// <summary>
    /// Defines a wrapper for logging information.
    /// </summary>
    public sealed class Log
    {
        /// <summary>
        /// Assigned in the static constructor: every selection branch either assigns a relay or
        /// throws into the outer catch, which assigns the event log relay.
        /// </summary>
        private static ILogRelay _logRelay;
        private static string _channelName;
        private static string _userName;
        /// <summary>
        /// Global threshold used by every overload without a ChannelConfig; it is also the initial
        /// level each new ChannelConfig copies.
        /// </summary>
        private static SeverityLevel _logLevel;

        private static bool _isRunning;

        public static bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// Names the relay the static constructor chose: "LogViewer CID", "LogViewer 2.3" or "Event
        /// Viewer".
        /// </summary>
        private static string _logArea;

        public static string LogArea
        {
            get { return _logArea; }
        }

        /// <summary>
        /// Read by CIDLogRelay on each call without a ChannelConfig; unlike
        /// ChannelConfig.ChannelName, no "Garlario/" prefix is added here.
        /// </summary>
        public static string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }

        public static string UserName
        {
            get
            {
                // Defaults lazily to the OS account name; assigning null makes the next read fall
                // back to Environment.UserName again.
                if (_userName == null)
                    _userName = Environment.UserName;

                return _userName;
            }
            set { _userName = value; }
        }

        private static bool AddAssemblyResolving()
        {
            // A false result means the CID relay is not used, and selection moves on to the
            // named-pipe check.
            return Core.DriverLoading.DriverManagerHelper.GetInstance(true).AddAssemblyResolving();
        }

        private static Assembly LoadAssemblyByName(string assName)
        {
            // Searches only the assemblies this assembly references, not everything loaded in the
            // process. It matches a case-insensitive prefix of the full name, which begins with
            // the simple name followed by a comma and the version details, so passing the simple
            // name is enough. A longer name beginning with the same text also matches.
            AssemblyName[] referencedAssemblies = Assembly.GetAssembly(typeof(Log)).GetReferencedAssemblies();
            AssemblyName assemblyName = null;

            for (int i = 0; i < referencedAssemblies.Length; i++)
            {
                assemblyName = referencedAssemblies[i];
                if (assemblyName.FullName.ToUpper().StartsWith(assName.ToUpper()))
                {
                    // The first match is loaded. Assembly.Load throws if the file cannot be found,
                    // and the static constructor catches that.
                    Assembly assembly = Assembly.Load(assemblyName);
                    return assembly;
                }
            }
            // null means the assembly is not referenced at all, as opposed to being referenced but
            // not loadable.
            return null;
        }

        /// <summary>
        /// Runs once before the first use of any Log member, including ChannelConfig's constructor
        /// reading LogLevel. The fields are set first, so LogArea and LogLevel hold defaults while
        /// relay selection runs.
        /// </summary>
        static Log()
        {
            _logRelay = null;
            _channelName = null;
            _userName = null;
            _logLevel = SeverityLevel.Info;

            _isRunning = false;
            _logArea = "";

            try
            {
                bool result = false;

                // try CID Logging
                try
                {
                    // Step one: the driver-loading assembly must be referenced and loadable; a
                    // load exception counts as absent instead of ending selection.
                    Assembly a = LoadAssemblyByName("Garlario.Core.DriverLoading.Shared");
                    if (a != null)
                    {
                        result = true;
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
                if (result)
                {
                    // The CID relay is used only when assembly resolving is also installed;
                    // otherwise result stays false and selection falls through to the named-pipe
                    // check.
                    result = AddAssemblyResolving();
                    if (result)
                    {
                        _logArea = "LogViewer CID";
                        _logRelay = new CIDLogRelay();
                    }
                    else
                    {
                        result = false;
                    }
                }
                if (!result)
                {
                    // Try Named Pipe Logging
                    Assembly a = LoadAssemblyByName("Garlario.Logging.NamedPipe.Client.NET.Helper");
                    // Named-pipe logging needs both the referenced helper assembly and a running
                    // service; with the assembly but no running service, the event log is used.
                    if (a != null)
                    {
                        if (IsNamedPipeServiceAvailable())
                        {
                            _logArea = "LogViewer 2.3";
                            _logRelay = new NamedPipeLogRelay();
                        }
                        else
                        {
                            _logArea = "Event Viewer";
                            _logRelay = new EventLogRelay();
                        }
                    }
                    else
                    {
                        // Without the helper assembly, this throw lands in the outer catch, which
                        // picks the event log relay, as in the missing-service case.
                        throw new ApplicationException("Load Assembly failed");
                    }
                }
            }
            catch (Exception)
            {
                // Fallback for any failure above, including exceptions thrown while constructing
                // the CID or named-pipe relay.
                _logArea = "Event Viewer";
                _logRelay = new EventLogRelay();
            }
        }

        public static SeverityLevel LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        /// <summary>
        /// Reads the appSettings key "SeverityLevel", upper-casing the value before matching. Only
        /// the five exact names are recognized, so "Warn" or "Verbose" becomes Info, as do a null
        /// configuration and a missing key. ChannelConfig instances that already exist keep the
        /// level they copied.
        /// </summary>
        public static void SetLogSeverityLevel(
            System.Configuration.Configuration p_configFile)
        {
            string lSeverityLevel;
            if (p_configFile != null &&
                p_configFile.AppSettings.Settings["SeverityLevel"] !=
                null)
            {
                lSeverityLevel =
                    p_configFile.AppSettings.Settings["SeverityLevel"].
                        Value.ToString().ToUpper();
                switch (lSeverityLevel)
                {
                    case "DEBUG":
                        LogLevel = SeverityLevel.Debug;
                        break;
                    case "INFO":
                        LogLevel = SeverityLevel.Info;
                        break;
                    case "ERROR":
                        LogLevel = SeverityLevel.Error;
                        break;
                    case "FATAL":
                        LogLevel = SeverityLevel.Fatal;
                        break;
                    case "WARNING":
                        LogLevel = SeverityLevel.Warning;
                        break;
                    default:
                        LogLevel = SeverityLevel.Info;
                        break;
                }// switch log level
            } // if not null
            else
            {
                LogLevel = SeverityLevel.Info;
            } // is null
        }

        /// <summary>
        /// The numbers drive filtering: a call is dropped when the active level is numerically
        /// lower than the call's severity. With the level at Warning (2), LogInfo (3) and LogDebug
        /// (4) return early, while LogWarn, LogError and LogFatal go through.
        /// </summary>
        public enum SeverityLevel
        {
            Fatal = 0,
            Error = 1,
            Warning = 2,
            Info = 3,
            Debug = 4
        } 

        public static void LogDebug(string message)
        {
            // Example: the default level Info (3) is below Debug (4), so debug messages are
            // dropped until LogLevel is raised to Debug.
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message);
        }

        /// <summary>
        /// Formatting happens only after the threshold check, so suppressed messages cost no
        /// string.Format. A format string referencing more placeholders than there are parameters
        /// throws FormatException.
        /// </summary>
        public static void LogDebug(string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters));
        }

        public static void LogDebug(ChannelConfig pChannelConfig,string message, params string[] parameters)
        {
            // Channel overloads filter on the config's own level, not the global one. A config
            // created while the global level was Debug keeps logging debug output after the global
            // level is lowered.
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters),pChannelConfig);
        }

        public static void LogDebug(string message,ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message, pChannelConfig);
        }

        /// <summary>
        /// The offset is passed on unchanged; CIDLogRelay clamps it to at least 2 and uses it to
        /// choose which caller frame is reported.
        /// </summary>
        public static void LogDebug(uint stackFrameOffset, string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters), stackFrameOffset);
        }

        public static void LogDebug(string message,uint stackFrameOffset)
        {
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message, stackFrameOffset);
        }


        public static void LogDebug(uint stackFrameOffset, ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters), stackFrameOffset, pChannelConfig);
        }

        public static void LogDebug(string message,uint stackFrameOffset,ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message, stackFrameOffset, pChannelConfig);
        }

        /// <summary>
        /// Exception-first overloads put the exception before the format string because the params
        /// array must come last; the relay receives already formatted text.
        /// </summary>
        public static void LogDebug(Exception t, string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters), t);
        }

        public static void LogDebug(string message,Exception t)
        {
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message, t);
        }

        /// <summary>
        /// Overloads with both an exception and a ChannelConfig check only the channel level.
        /// </summary>
        public static void LogDebug(Exception t, ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters), t, pChannelConfig);
        }

        public static void LogDebug(string message,Exception t,ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message, t, pChannelConfig);
        }

        public static void LogDebug(uint stackFrameOffset, Exception t, string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters), stackFrameOffset, t);
        }

        public static void LogDebug(string message,uint stackFrameOffset,Exception t)
        {
            if (LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message, stackFrameOffset, t);
        }

        public static void LogDebug(uint stackFrameOffset, Exception t, ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(string.Format(message, parameters), stackFrameOffset, t, pChannelConfig);
        }

        public static void LogDebug(string message,uint stackFrameOffset,Exception t,ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Debug) return;
            _logRelay.LogDebug(message, stackFrameOffset, t, pChannelConfig);
        }

        /// <summary>
        /// Info and the severities after it take no stack offset; the same global-or-channel
        /// threshold pattern applies.
        /// </summary>
        public static void LogInfo(string message)
        {
            if (LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(message);
        }

        public static void LogInfo(string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(string.Format(message, parameters));
        }

        public static void LogInfo(string message, ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(message, pChannelConfig);
        }

        public static void LogInfo(ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(string.Format(message, parameters), pChannelConfig);
        }

        public static void LogInfo(string message, Exception t)
        {
            if (LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(message, t);
        }

        public static void LogInfo(Exception t, string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(string.Format(message, parameters), t);
        }

        public static void LogInfo(string message, Exception t, ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(message, t, pChannelConfig);
        }

        public static void LogInfo(Exception t, ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Info) return;
            _logRelay.LogInfo(string.Format(message, parameters), t, pChannelConfig);
        }

        /// <summary>
        /// Passes when the level is Warning, Info or Debug.
        /// </summary>
        public static void LogWarn(string message)
        {
            if (LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(message);
        }

        public static void LogWarn(string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(string.Format(message, parameters));
        }

        public static void LogWarn(string message, ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(message, pChannelConfig);
        }

        public static void LogWarn(ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(string.Format(message, parameters), pChannelConfig);
        }

        public static void LogWarn(string message, Exception t)
        {
            if (LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(message, t);
        }

        public static void LogWarn(Exception t, string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(string.Format(message, parameters), t);
        }

        public static void LogWarn(string message, Exception t, ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(message, t, pChannelConfig);
        }

        public static void LogWarn(Exception t, ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Warning) return;
            _logRelay.LogWarn(string.Format(message, parameters), t, pChannelConfig);
        }

        /// <summary>
        /// Passes unless the level is Fatal.
        /// </summary>
        public static void LogError(string message)
        {
            if (LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(message);
        }

        public static void LogError(string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(string.Format(message, parameters));
        }

        public static void LogError(string message, ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(message, pChannelConfig);
        }

        public static void LogError(ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(string.Format(message, parameters), pChannelConfig);
        }

        public static void LogError(string message, Exception t)
        {
            if (LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(message, t);
        }

        public static void LogError(Exception t, string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(string.Format(message, parameters), t);

        }

        public static void LogError(string message, Exception t, ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(message, t, pChannelConfig);
        }

        public static void LogError(Exception t, ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Error) return;
            _logRelay.LogError(string.Format(message, parameters), t, pChannelConfig);
        }

        /// <summary>
        /// Fatal is 0, the lowest value, so no defined level filters these calls out.
        /// </summary>
        public static void LogFatal(string message)
        {
            if (LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(message);
        }

        public static void LogFatal(string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(string.Format(message, parameters));
        }

        public static void LogFatal(string message, ChannelConfig pChannelConfig)
        {
            // A ChannelConfig level is compared the same way, so fatal channel messages are
            // forwarded for every defined level.
            if (pChannelConfig.LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(message, pChannelConfig);
        }

        public static void LogFatal(ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(string.Format(message, parameters), pChannelConfig);
        }

        public static void LogFatal(string message, Exception t)
        {
            if (LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(message, t);
        }

        public static void LogFatal(Exception t, string message, params string[] parameters)
        {
            if (LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(string.Format(message, parameters), t);
        }

        public static void LogFatal(string message, Exception t, ChannelConfig pChannelConfig)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(message, t, pChannelConfig);
        }

        public static void LogFatal(Exception t, ChannelConfig pChannelConfig, string message, params string[] parameters)
        {
            if (pChannelConfig.LogLevel < SeverityLevel.Fatal) return;
            _logRelay.LogFatal(string.Format(message, parameters), t, pChannelConfig);
        }

        /// <summary>
        /// Asks the Windows service controller for the pipe server's state. Only Running counts, so
        /// a service that is still starting is treated as unavailable.
        /// </summary>
        public static bool IsNamedPipeServiceAvailable()
        {
            bool bRes = false;

            ServiceController sc = new ServiceController("Garlario NamedPipe Logging Server 2.3");

            try
            {
                // Reading Status throws when the service is not installed or cannot be queried;
                // the catch turns that into false.
                ServiceControllerStatus scStatus = sc.Status;

                if (scStatus == ServiceControllerStatus.Running)
                {
                    bRes = true;
                }
                else
                {
                    bRes = false;
                }
            }
            catch
            {
                bRes = false;
            }

            return bRes;
        }

    }
}
