/*
 * Sends log messages through the named-pipe client, one call to Logger.Log per entry, with the
 * channel, a fixed message type, a severity and a text prefixed by Log.UserName. Every public
 * method takes a per-instance lock before building and sending, and that lock also guards the
 * stored stack-frame offset. Debug entries also name the calling class and method, found by
 * walking a set number of frames up the stack. Overloads taking a stackFrameOffset swap that
 * number in for one call and then put the old value back. Channels come from the ChannelConfig
 * argument, or else from Log.ChannelName.
 */
using System;
using System.Security.Principal;
using System.Diagnostics;

namespace Garlario.LoggerWrapper
{
    class NamedPipeLogRelay : ILogRelay
    {
        /// <summary>
        /// Instance-level lock that serializes calls on the same relay object, so one call's
        /// temporary offset is never seen by another call on that object.
        /// </summary>
        private readonly object _padLockLog = new object();
        /// <summary>
        /// Message type sent with every entry; only channel, severity and text vary.
        /// </summary>
        private const String MESSAGE_TYPE = "GeneralMessage";
        /// <summary>
        /// Depth of the reported caller, counted so that 2 is the code that called Log (the lookup
        /// adds 2 for this relay's LogDebug and Log's LogDebug).
        /// </summary>
        private uint _stackFrameOffset = 2;

        /// <summary>
        /// Plain debug entries carry the caller's class and method found with the currently stored
        /// offset.
        /// </summary>
        public void LogDebug(string message)
        {
            lock (_padLockLog)
            {
                // Logger.Log runs while the lock is held, so any wait inside it also holds back
                // other calls on this instance.
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetDebugMessage(message));
            }
        }

        /// <summary>
        /// The channel comes from the config, so a null config throws when ChannelName is read
        /// inside the lock.
        /// </summary>
        public void LogDebug(string message, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug, GetDebugMessage(message));
            }

        }

        public void LogDebug(string message, uint stackFrameOffset)
        {
            lock (_padLockLog)
            {
                // The current offset is saved, replaced for this one lookup and restored
                // afterwards. All three steps happen inside the lock, so another call on this
                // instance cannot read the temporary value.
                uint lastSaved = _stackFrameOffset;
                SetStackFrame(stackFrameOffset);
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetDebugMessage(message));
                SetStackFrame(lastSaved);
            }
        }

        public void LogDebug(string message, uint stackFrameOffset, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                uint lastSaved = _stackFrameOffset;
                SetStackFrame(stackFrameOffset);
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug, GetDebugMessage(message));
                SetStackFrame(lastSaved);
            }
        }
        
        /// <summary>
        /// With an exception, the text includes the exception type, message and stack trace before
        /// the caller suffix.
        /// </summary>
        public void LogDebug(string message, Exception t)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetDebugMessageWithException(message, t));
            }
        }

        public void LogDebug(string message, Exception t, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetDebugMessageWithException(message, t));
            }
        }

        public void LogDebug(string message, uint stackFrameOffset, Exception t)
        {
            lock (_padLockLog)
            {
                uint lastSaved = _stackFrameOffset;
                SetStackFrame(stackFrameOffset);
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetDebugMessageWithException(message, t));
                SetStackFrame(lastSaved);
            }
        }

        public void LogDebug(string message, uint stackFrameOffset, Exception t, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                uint lastSaved = _stackFrameOffset;
                // If stackFrameOffset is 0 or 1, SetStackFrame stores 2, so the lookup is the same
                // as with the default.
                SetStackFrame(stackFrameOffset);
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetDebugMessageWithException(message, t));
                SetStackFrame(lastSaved);
            }
        }

        #region Private functions

        private uint SetStackFrame(uint newValuetoUse)
        {
            // Values below 2 would report this relay or Log as the caller, so 0 and 1 are raised
            // to 2.
            _stackFrameOffset = newValuetoUse < 2 ? 2 : newValuetoUse;
            return _stackFrameOffset;
        }

        /// <summary>
        /// Returns two strings, the class name first and the method name second.
        /// </summary>
        private String[] GetCallingMethodNameAndClass()
        {
            // StackFrame skips this many frames, counting this method as frame 0 and its caller
            // (GetDebugMessage or GetDebugMessageWithException) as frame 1. With the default
            // offset 2 the skip is 4, two frames above the relay's LogDebug, and an offset of 3
            // reaches one frame further up.
            StackFrame frame = new StackFrame((int)_stackFrameOffset + 2);
            String[] strings = new[] { "-", "-" };
            if (null != frame)
            {
                // ReflectedType.Name gives the class name without its namespace, and Name gives
                // the bare method name.
                strings[0] = frame.GetMethod().ReflectedType.Name;
                strings[1] = frame.GetMethod().Name;
            }
            return strings;
        }

        private String GetMessageWithUser(String message)
        {
            // Example: with Log.UserName "svc" and message "Saved", the text is "User svc: Saved".
            return String.Format("User {0}: {1}", Log.UserName, message);
        }

        private String GetMessageWithUserAndException(String message, Exception ex)
        {
            // The exception must not be null, since its StackTrace is read at once. StackTrace is
            // null for an exception that was never thrown, which yields the placeholder text.
            string stackTrace = (null != ex.StackTrace) ? ex.StackTrace.ToString() : "No stacktrace available";

            // Layout: the user line, then on the next line the exception type, ": ", its message
            // and a period, then the stack trace on the following lines.
            return GetMessageWithUser(message) + Environment.NewLine + ex.GetType() + ": " + ex.Message + "." + Environment.NewLine + stackTrace;
        }

        private String GetDebugMessage(String message)
        {
            String[] strings = GetCallingMethodNameAndClass();
            // Example: "User svc: Saved (Class: OrderService, Method: Save)".
            return String.Format("{0} (Class: {1}, Method: {2})", GetMessageWithUser(message), strings[0], strings[1]);
        }

        private String GetDebugMessageWithException(String message, Exception ex)
        {
            string stackTrace = (null != ex.StackTrace) ? ex.StackTrace.ToString() : "No stacktrace available";
            // The caller is looked up directly here rather than through GetDebugMessage. This
            // keeps the stack depth the same as the plain debug path, so the same offset finds the
            // same caller.
            String[] strings = GetCallingMethodNameAndClass();
            // The exception text sits inside the user prefix and before the class suffix. The
            // entry reads "User svc: Saved", then the exception line and stack trace, and ends
            // with " (Class: ..., Method: ...)".
            return String.Format("{0} (Class: {1}, Method: {2})", GetMessageWithUser(message + Environment.NewLine + ex.GetType() + ": " + ex.Message + "." + Environment.NewLine + stackTrace), strings[0], strings[1]);
        }

        #endregion

        #region ILogRelay Members

        /// <summary>
        /// Info without an exception is sent at Information severity, Warn uses Critical, and Error
        /// and Fatal both use Exception.
        /// </summary>
        public void LogInfo(string message)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Information, GetMessageWithUser(message));
            }
        }

        /// <summary>
        /// Info entries carry no caller class or method; only the debug overloads look up the
        /// stack.
        /// </summary>
        public void LogInfo(string message, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Information, GetMessageWithUser(message));
            }
        }

        public void LogInfo(string message, Exception t)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetMessageWithUserAndException(message, t));
            }
        }

        public void LogInfo(string message, Exception t, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Debug,
                                                      GetMessageWithUserAndException(message, t));
            }
        }

        public void LogWarn(string message)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Critical,
                                                      GetMessageWithUser(message));
            }
        }

        public void LogWarn(string message, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Critical, GetMessageWithUser(message));
            }
        }

        /// <summary>
        /// Warn overloads with an exception need a non-null exception, since
        /// GetMessageWithUserAndException reads it directly.
        /// </summary>
        public void LogWarn(string message, Exception t)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Critical,
                                                      GetMessageWithUserAndException(message, t));
            }
        }

        public void LogWarn(string message, Exception t, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Critical,
                                                      GetMessageWithUserAndException(message, t));
            }
        }

        public void LogError(string message)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUser(message));
            }
        }

        public void LogError(string message, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUser(message));
            }
        }

        /// <summary>
        /// Same text layout as the Warn versions with an exception; only the severity differs.
        /// </summary>
        public void LogError(string message, Exception t)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUserAndException(message, t));
            }
        }

        public void LogError(string message, Exception t, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUserAndException(message, t));
            }
        }

        /// <summary>
        /// Fatal sends the same severity and text as the matching Error overload, so the two cannot
        /// be told apart in the output.
        /// </summary>
        public void LogFatal(string message)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUser(message));
            }
        }

        public void LogFatal(string message, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUser(message));
            }
        }

        public void LogFatal(string message, Exception t)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(Log.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUserAndException(message, t));
            }
        }

        public void LogFatal(string message, Exception t, ChannelConfig pChannelConfig)
        {
            lock (_padLockLog)
            {
                Garlario.Logging.NamedPipe.Client.Net.Logger.Log(pChannelConfig.ChannelName, MESSAGE_TYPE, Garlario.Logging.NamedPipe.Client.Net.MsgSeverity.Exception, GetMessageWithUserAndException(message, t));
            }
        }

        #endregion
    }
}
