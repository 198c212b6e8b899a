/*
 * Writes log messages to the Windows event log. Every ILogRelay overload forwards to
 * WriteToEventLog, passing the channel from the given ChannelConfig or, without one, from
 * Log.ChannelName. The level the caller picks does not change the entry. WriteToEventLog builds
 * one text from the message and any exception, uses an event source named after the channel,
 * registers that source when it is missing, and writes the entry. Failures along the way fall back
 * to the "Application" source, and a static flag shared by all instances records permission
 * trouble.
 */
using System;
using System.Diagnostics;

namespace Garlario.LoggerWrapper
{
    class EventLogRelay : ILogRelay
    {
        #region Security

        /// <summary>
        /// Set to true after a SecurityException while checking the source, or after a failed write
        /// whose retry succeeds. Once set, later writes skip resizing the log and changing its
        /// overflow policy. Being static, it applies to every instance, and nothing here sets it
        /// back to false.
        /// </summary>
        private static bool _security = false;

        #endregion
        #region Private functions

        /// <summary>
        /// Returns without writing anything when the message is null or empty and no exception is
        /// given. Exceptions from the steps inside are caught at the end and reported under the
        /// Application source.
        /// </summary>
        private static void WriteToEventLog(String pMessage, Exception pException, String pChannelName)
        {
            try
            {
                String message = "";

                if (null != pMessage && 0 != pMessage.Length)
                {
                    message = pMessage;
                }
                if (null != pException)
                {
                    // Two line breaks separate the caller's text from the exception block. For
                    // example, "Save failed" is followed by a blank line, then "Exception
                    // details:" with the exception's ToString, Source and TargetSite on their own
                    // lines. With no text, the block starts the entry.
                    if (0 != message.Length)
                        message = message + Environment.NewLine + Environment.NewLine;
                    message = message + "Exception details: " + Environment.NewLine +
                                    pException.ToString() + Environment.NewLine + "Source: " +
                                    pException.Source + Environment.NewLine +
                                    "TargetSite: " + pException.TargetSite + Environment.NewLine;
                }


                if (0 != message.Length)
                {

                    EventLog log = new EventLog();

                    /* first we determine and set the correct log name, either the default one or the channel name */
                    String logName;
                    logName = pChannelName;
                    // A null or empty channel falls back to a fixed default source name.
                    if (null == logName || 0 == logName.Length)
                        logName = "Garlario/LoggerWrapper";

                    /* check if the log already exists or not */
                    bool createAppFlag = true;
                    // When SourceExists throws a SecurityException, createAppFlag stays true, so
                    // creating the source is still attempted below.
                    try
                    {
                        if (EventLog.SourceExists(logName))
                            createAppFlag = false;
                    }
                    catch (System.Security.SecurityException sec)
                    { /* may happen thanks to external usage of the lib dll */
                        // here, we got catch an access exception
                        EventLog.WriteEntry("Application", sec.Message);
                        _security = true;
                    }

                    /* If it does not exist, create it */
                    if (createAppFlag)
                    {
                        try
                        {
                            // Registers the channel as a source of the "GarlarioLogger" log. If
                            // registration fails for any reason, the entry goes to the
                            // "Application" source instead.
                            EventLog.CreateEventSource(logName, "GarlarioLogger");
                        }
                        catch
                        {
                            logName = "Application";
                        }
                    }

                    /* now, set the source and write the entry */
                    try
                    {
                        log.Source = logName;
                        // Size and overflow settings are tried only while _security is false, so
                        // after one recorded problem later writes go straight to WriteEntry.
                        if (!_security)
                        {
                            log.MaximumKilobytes = 40960;
                            log.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, Int32.MaxValue);
                        }
                        log.WriteEntry(message);
                    }
                    catch (Exception ex)
                    { /* may happen thanks to external usage of the lib dll */
                        // On failure the error text is written under the chosen source and the
                        // entry is retried once. If either of these writes throws, _security is
                        // not set and the outer catch reports to Application.
                        EventLog.WriteEntry(logName, ex.Message);
                        // second in case of error...
                        log.WriteEntry(message);
                        _security = true;
                    }
                }

            }
            catch (Exception ex)
            { /* may happen thanks to external usage of the lib dll */
                // fatal error, we can't even write it in the event log, write it where we can :-)
                EventLog.WriteEntry("Application", ex.Message);
            }
        }

        #endregion
        #region ILogRelay Members

        /// <summary>
        /// Overloads without a ChannelConfig use the global Log.ChannelName, and those with one use
        /// its ChannelName. A null config therefore throws before WriteToEventLog is reached and
        /// outside its catch.
        /// </summary>
        public void LogDebug(string message, Exception t)
        {
            WriteToEventLog(message, t, Log.ChannelName);
        }

        public void LogDebug(string message, uint stackFrameOffset, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, null, pChannelConfig.ChannelName);
        }

        public void LogDebug(string message, uint stackFrameOffset, Exception t, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, t, pChannelConfig.ChannelName);
        }

        public void LogDebug(string message, Exception t, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, t, pChannelConfig.ChannelName);
        }

        public void LogDebug(string message)
        {
            WriteToEventLog(message, null, Log.ChannelName);
        }

        public void LogDebug(string message, uint stackFrameOffset, Exception t)
        {
            WriteToEventLog(message, t, Log.ChannelName);
        }

        public void LogDebug(string message, uint stackFrameOffset)
        {
            WriteToEventLog(message, null, Log.ChannelName);
        }

        public void LogDebug(string message, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, null, pChannelConfig.ChannelName);
        }

        public void LogError(string message, Exception t, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, t, pChannelConfig.ChannelName);
        }

        public void LogError(string message, Exception t)
        {
            WriteToEventLog(message, t, Log.ChannelName);
        }

        public void LogError(string message, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, null, pChannelConfig.ChannelName);
        }

        public void LogError(string message)
        {
            WriteToEventLog(message, null, Log.ChannelName);
        }

        public void LogFatal(string message, Exception t, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, t, pChannelConfig.ChannelName);
        }

        public void LogFatal(string message, Exception t)
        {
            WriteToEventLog(message, t, Log.ChannelName);
        }

        public void LogFatal(string message)
        {
            WriteToEventLog(message, null, Log.ChannelName);
        }

        public void LogFatal(string message, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, null, pChannelConfig.ChannelName);
        }

        public void LogInfo(string message, Exception t)
        {
            WriteToEventLog(message, t, Log.ChannelName);
        }

        public void LogInfo(string message, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, null, pChannelConfig.ChannelName);
        }

        public void LogInfo(string message)
        {
            WriteToEventLog(message, null, Log.ChannelName);
        }

        public void LogInfo(string message, Exception t, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, t, pChannelConfig.ChannelName);
        }

        public void LogWarn(string message, Exception t)
        {
            WriteToEventLog(message, t, Log.ChannelName);
        }

        public void LogWarn(string message, Exception t, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, t, pChannelConfig.ChannelName);
        }

        public void LogWarn(string message)
        {
            WriteToEventLog(message, null, Log.ChannelName);
        }

        public void LogWarn(string message, ChannelConfig pChannelConfig)
        {
            WriteToEventLog(message, null, pChannelConfig.ChannelName);
        }

        #endregion
    }
}
