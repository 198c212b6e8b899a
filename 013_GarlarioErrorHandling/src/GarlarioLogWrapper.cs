/*
 * Forwards log messages to the external logger on one fixed channel, created once through a lazily
 * built singleton. The static Log method maps each of the four error-handling levels to the
 * matching logger call. A level outside those four falls through the switch and is not written.
 */
using Garlario.LoggerWrapper;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Passes the error handling's log messages to the Garlario logger on the channel
    /// "Garlario/ErrorHandling".
    /// </summary>
    internal class GarlarioLogWrapper
    {
        private static GarlarioLogWrapper _instance;
        private static readonly object _padLock = new object();

        private readonly ChannelConfig _channel;

        private GarlarioLogWrapper()
        {
            // One channel object is shared by every log call.
            _channel = new ChannelConfig();
            _channel.ChannelName = "Garlario/ErrorHandling";
        }

        public static GarlarioLogWrapper GetInstance()
        {
            // The lock lets several threads make the first call at the same time and still get one
            // instance.
            lock (_padLock)
            {
                if (_instance == null)
                {
                    _instance = new GarlarioLogWrapper();
                }
                return _instance;
            }
        }

        public static void Log(string message, Garlario.ErrorHandling.Log.LogLevel level)
        {
            ChannelConfig channel = GetInstance()._channel;
            // There is no default branch, so a level other than these four writes nothing.
            switch (level)
            {
                case Garlario.ErrorHandling.Log.LogLevel.DEBUG:
                    Garlario.LoggerWrapper.Log.LogDebug(message, channel);
                    break;
                case Garlario.ErrorHandling.Log.LogLevel.INFO:
                    Garlario.LoggerWrapper.Log.LogInfo(message, channel);
                    break;
                case Garlario.ErrorHandling.Log.LogLevel.WARNING:
                    Garlario.LoggerWrapper.Log.LogWarn(message, channel);
                    break;
                case Garlario.ErrorHandling.Log.LogLevel.ERROR:
                    Garlario.LoggerWrapper.Log.LogError(message, channel);
                    break;
            }
        }
    }
}
