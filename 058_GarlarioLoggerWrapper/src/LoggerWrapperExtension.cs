/*
 * Extension methods that let a ChannelConfig log through the static Log class, plus a helper that
 * names the channel after a type.
 */
using System;

namespace Garlario.LoggerWrapper
{
	public static class LoggerWrapperExtension
    {
        public static void SetChannelToFullClassName(this ChannelConfig c, Type type)
        {
            // Uses the full type name with dots turned into slashes, e.g.
            // Garlario.LoggerWrapper.Foo becomes Garlario/LoggerWrapper/Foo. A nested type keeps
            // its '+' separator, and a null type throws.
            c.ChannelName = type.FullName.Replace('.','/');
        }

        /// <summary>
        /// Each method hands the config itself to the matching Log overload, leaving the choice of
        /// relay to Log.
        /// </summary>
        public static void LogInfo(this ChannelConfig c, string text)
        {
            Log.LogInfo(text, c);
        }

        public static void LogInfo(this ChannelConfig c, string text, Exception exception)
        {
            Log.LogInfo(text, exception, c);
        }

        public static void LogError(this ChannelConfig c, string text)
        {
            Log.LogError(text, c);
        }

        public static void LogError(this ChannelConfig c, string text, Exception exception)
        {
            Log.LogError(text, exception, c);
        }

        public static void LogDebug(this ChannelConfig c, string text)
        {
            Log.LogDebug(text, c);
        }

        public static void LogDebug(this ChannelConfig c, string text, Exception exception)
        {
            Log.LogDebug(text, exception, c);
        }

        /// <summary>
        /// Named LogWarning here but forwards to Log.LogWarn.
        /// </summary>
        public static void LogWarning(this ChannelConfig c, string text)
        {
            Log.LogWarn(text, c);
        }

        public static void LogWarning(this ChannelConfig c, string text, Exception exception)
        {
            Log.LogWarn(text, exception, c);
        }

        public static void LogFatal(this ChannelConfig c, string text)
        {
            Log.LogFatal(text, c);
        }

        public static void LogFatal(this ChannelConfig c, string text, Exception exception)
        {
            Log.LogFatal(text, exception, c);
        }
    }
}
