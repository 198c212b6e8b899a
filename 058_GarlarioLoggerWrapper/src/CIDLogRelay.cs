/*
 * Forwards each severity-level call from the Log wrapper to one ILoggingDriver obtained through
 * the driver manager, tagging every message with a fixed message type and a channel name. The
 * constructor looks up the driver once. Every public method then takes the channel from the passed
 * ChannelConfig or from the static Log.ChannelName, and uses the default name when that is null or
 * empty. Overloads that take an exception append its type, message and stack trace. The debug ones
 * that take an exception also append the calling class and method, found by walking up the stack
 * _stackFrameOffset frames. Stack-offset overloads replace that shared offset for one call and
 * then put the previous value back.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

using Garlario.Core.DriverLoading;
using Garlario.Core.Logging;

namespace Garlario.LoggerWrapper
{
    /// <summary>
    /// Relays to the single ILoggingDriver found by the driver manager. Messages without a channel
    /// name, or with an empty one, go to "Garlario.Logging".
    /// </summary>
    internal class CIDLogRelay : ILogRelay
    {
        /// <summary>
        /// Passed as the message type on every driver call, whatever the severity.
        /// </summary>
        const string MESSAGE_TYPE = "GeneralMessage";

        /// <summary>
        /// Set only by the constructor; stays null when the driver lookup fails, because that
        /// failure is caught there.
        /// </summary>
        private ILoggingDriver _loggingDriver = null;
        public ILoggingDriver LoggingDriver
        {
            get
            {
                return _loggingDriver;
            }
        }

        private readonly object _padLockLog = new object();
        # region ILogger Members

        /// <summary>
        /// Depth that GetCallingMethodNameAndClass adds to its fixed skip of helper frames;
        /// SetStackFrame keeps it at 2 or more. Only the debug overloads that take an exception
        /// read it, through GetDebugMessageWithException.
        /// </summary>
        private uint _stackFrameOffset = 2;

        public CIDLogRelay()
        {
            try
            {
                // Asks the shared driver manager for every class implementing ILoggingDriver, then
                // takes the single match as a singleton. Any exception here, including the one
                // from the count check below, lands in the empty catch, so this block does not
                // make construction throw.
                IDriverManager lDriverManager = DriverManagerHelper.GetInstance().DriverManager;
                // Look for Logger
                ArrayList lDriverTypeList = lDriverManager.GetClassTypes(typeof(ILoggingDriver));
                // Exactly one driver is accepted. With zero, or with two or more candidates, the
                // message holds the count followed by the interface type name, and _loggingDriver
                // stays null.
                if (lDriverTypeList.Count != 1)
                {
                    throw new ApplicationException(string.Concat(new object[] { lDriverTypeList.Count, " ", typeof(ILoggingDriver), " drivers available" }));
                }
                // Retrieve Logger
                _loggingDriver = lDriverManager.GetSingleton(lDriverTypeList[0] as Type) as ILoggingDriver;
            }
            catch
            {
            }
        }

        #region debug messages
        public void LogDebug(string message)
        {
            // Channel choice shared by all overloads without a ChannelConfig: the static
            // Log.ChannelName if it is set, else "Garlario.Logging". An empty Log.ChannelName
            // behaves like null here.
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, message , Severity.Debug);
        }

        public void LogDebug(string message, ChannelConfig pChannelConfig)
        {
            // ChannelConfig overloads read the name from the config, which already carries the
            // "Garlario/" prefix if it was ever assigned; a config whose name was never set falls
            // back to the default. pChannelConfig must be non-null.
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName,MESSAGE_TYPE, message, Severity.Debug);
        }

        public void LogDebug(string message, uint stackFrameOffset)
        {
            // Save, replace, log, restore: the offset is instance state, so restoring it keeps
            // later calls at the previous depth. SetStackFrame clamps the requested value, so 0 or
            // 1 become 2.
            uint oldOffset = _stackFrameOffset;
            SetStackFrame(stackFrameOffset);
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, message, Severity.Debug);
            SetStackFrame(oldOffset);
        }

        public void LogDebug(string message, uint stackFrameOffset, ChannelConfig pChannelConfig)
        {
            uint oldOffset = _stackFrameOffset;
            SetStackFrame(stackFrameOffset);
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, message, Severity.Debug);
            SetStackFrame(oldOffset);
        }

        public void LogDebug(string message, Exception t)
        {
            // The exception text goes through GetDebugMessageWithException, which appends the
            // caller's class and method; the other severities use GetMessageAndException and add
            // no caller.
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, GetDebugMessageWithException(message, t), Severity.Debug);
        }

        public void LogDebug(string message, Exception t,ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, GetDebugMessageWithException(message, t), Severity.Debug);
        }

        public void LogDebug(string message, uint stackFrameOffset, Exception t)
        {
            uint oldOffset = _stackFrameOffset;
            SetStackFrame(stackFrameOffset);
            // Here the temporary offset takes effect: the message is built before the restore, so
            // an offset of 4 makes the stack walk start at frame 7 instead of the default 5.
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, GetDebugMessageWithException(message, t), Severity.Debug);
            SetStackFrame(oldOffset);
        }

        public void LogDebug(string message, uint stackFrameOffset, Exception t, ChannelConfig pChannelConfig)
        {
            uint oldOffset = _stackFrameOffset;
            SetStackFrame(stackFrameOffset);
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, GetDebugMessageWithException(message, t), Severity.Debug);
            SetStackFrame(oldOffset);
        }
        #endregion

        #region info messages
        public void LogInfo(string message)
        {
            // Info, warning, error and fatal have no stack-offset overloads; only the channel and
            // the exception vary.
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, message, Severity.Info);
        }

        public void LogInfo(string message, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, message, Severity.Info);
        }

        public void LogInfo(string message, Exception t)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Info);
        }   

        public void LogInfo(string message, Exception t, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Info);
        }
        #endregion

        #region warning messages
        public void LogWarn(string message)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, message, Severity.Warning);
        }

        public void LogWarn(string message, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, message, Severity.Warning);
        }

        public void LogWarn(string message, Exception t)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Warning);
        }

        public void LogWarn(string message, Exception t, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Warning);
        }
        #endregion

        #region error messages
        public void LogError(string message)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, message, Severity.Error);
        }

        public void LogError(string message, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, message, Severity.Error);
        }

        public void LogError(string message, Exception t)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Error);
        }

        public void LogError(string message, Exception t, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Error);
        }
        #endregion

        #region fatal messages
        public void LogFatal(string message)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, message, Severity.Fatal);
        }

        public void LogFatal(string message, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, message, Severity.Fatal);
        }

        public void LogFatal(string message, Exception t)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(Log.ChannelName)) ? "Garlario.Logging" : Log.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Fatal);
        }

        public void LogFatal(string message, Exception t, ChannelConfig pChannelConfig)
        {
            _loggingDriver.Log((string.IsNullOrEmpty(pChannelConfig.ChannelName)) ? "Garlario.Logging" : pChannelConfig.ChannelName, MESSAGE_TYPE, GetMessageAndException(message, t), Severity.Fatal);
        }
        #endregion

        /// <summary>
        /// Clamps to at least 2, so 1 becomes 2 and 5 stays 5, and returns the stored value, which
        /// the callers here ignore.
        /// </summary>
        private uint SetStackFrame(uint newValuetoUse)
        {
            _stackFrameOffset = (newValuetoUse < 2) ? 2 : newValuetoUse;
            return _stackFrameOffset;
        }

        private string[] GetCallingMethodNameAndClass()
        {
            // If the requested depth is deeper than the stack, GetMethod returns null and the name
            // lookups below throw. The null check never catches this, because new never yields
            // null.
            // Skip GetDebugMessage, GetDebugMessageWithException and the public relay method, so
            // the default offset 2 lands on the code that called Log.
            StackFrame lCallingMethod = new StackFrame((int)_stackFrameOffset + 3);
            // Index 0 holds the class name and index 1 the method name, the order GetDebugMessage
            // reads them in.
            string[] lResult = new string[2];

            // Initialize with default values
            lResult[0] = "-";
            lResult[1] = "-";

            if (lCallingMethod != null)
            {
                // Type.Name is the short name without namespace, so a method of Garlario.Motor
                // reports just "Motor".
                lResult[0] = lCallingMethod.GetMethod().ReflectedType.Name;
                lResult[1] = lCallingMethod.GetMethod().Name;
            }
            return lResult;
        }

        private string GetMessageWithUser(string message)
        {
            return string.Format("User {0}: {1}", Log.UserName, message);
        }

        private string GetMessageAndException(string message, Exception ex)
        {
            // Example: message "Save failed" with an InvalidOperationException whose message is
            // "Bad state" gives "Save failed", then "System.InvalidOperationException: Bad
            // state.", then the stack trace. An exception that was never thrown has a null
            // StackTrace and gets "No stacktrace available"; ex must be non-null.
            return message + Environment.NewLine
                + ex.GetType() + ": " + ex.Message + "." + Environment.NewLine
                + ((ex.StackTrace == null) ? "No stacktrace available" : ex.StackTrace.ToString());
        }


        private string GetDebugMessage(string message)
        {
            string[] callingMethod = GetCallingMethodNameAndClass();

            // Example: "Loaded", with the walked frame in Motor.Start, gives "Loaded (Class:
            // Motor, Method: Start)".
            return string.Format("{0} (Class: {1}, Method: {2})",
                    message,
                    callingMethod[0],
                    callingMethod[1]);
        }

        private string GetDebugMessageWithException(string message, Exception ex)
        {
            // Same text as GetMessageAndException, passed to GetDebugMessage so that the caller's
            // class and method follow the stack trace.
            return GetDebugMessage(message + Environment.NewLine
                + ex.GetType() + ": " + ex.Message + "." + Environment.NewLine
                + ((ex.StackTrace == null) ? "No stacktrace available" : ex.StackTrace.ToString()));
        }

        #endregion
    }
}
