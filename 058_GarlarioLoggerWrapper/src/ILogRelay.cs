/*
 * Declares the calls the static Log wrapper makes on whichever relay its static constructor
 * picked. There are eight debug overloads and four for each other severity, each combining a
 * message with an optional exception and ChannelConfig. Only debug accepts a stack frame offset,
 * which a relay uses to pick the reported calling method.
 */
using System;

namespace Garlario.LoggerWrapper
{
    internal interface ILogRelay
    {
        void LogDebug(string message, Exception t);
        /// <summary>
        /// ChannelConfig overloads let the relay take the channel name from the config instead of
        /// from the global Log.ChannelName.
        /// </summary>
        void LogDebug(string message, uint stackFrameOffset, ChannelConfig pChannelConfig);
        void LogDebug(string message, uint stackFrameOffset, Exception t, ChannelConfig pChannelConfig);
        void LogDebug(string message, Exception t, ChannelConfig pChannelConfig);
        void LogDebug(string message);
        void LogDebug(string message, uint stackFrameOffset, Exception t);
        void LogDebug(string message, uint stackFrameOffset);
        void LogDebug(string message, ChannelConfig pChannelConfig);

        void LogError(string message, Exception t, ChannelConfig pChannelConfig);
        void LogError(string message, Exception t);
        void LogError(string message, ChannelConfig pChannelConfig);
        void LogError(string message);

        void LogFatal(string message, Exception t, ChannelConfig pChannelConfig);
        void LogFatal(string message, Exception t);
        void LogFatal(string message);
        void LogFatal(string message, ChannelConfig pChannelConfig);

        void LogInfo(string message, Exception t);
        void LogInfo(string message, ChannelConfig pChannelConfig);
        void LogInfo(string message);
        void LogInfo(string message, Exception t, ChannelConfig pChannelConfig);

        void LogWarn(string message, Exception t);
        void LogWarn(string message, Exception t, ChannelConfig pChannelConfig);
        void LogWarn(string message);
        void LogWarn(string message, ChannelConfig pChannelConfig);
    }
}
