/*
 * Derives the hub send timeouts from one connection setting; the remaining timeouts are fixed
 * constants.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.IoTHub
{
    /// <summary>
    /// All values in milliseconds. The send timeouts come from the connection setting
    /// ConnectionTimeoutInSeconds.
    /// </summary>
    internal class IotHubTimeoutSettings : IIotHubTimeoutSettings
    {
        private const int DEFAULT_CONNECTION_TIMEOUT_IN_SECONDS = 15;

        public IotHubTimeoutSettings(IConnectionSettingsRepository connectionSettingsRepository)
        {
            // Text that does not parse, zero, and negatives fall back to 15 s; "30" gives 30000
            // ms, "abc" or "0" gives 15000 ms.
            if (!int.TryParse(connectionSettingsRepository.Data.ConnectionTimeoutInSeconds, out var timeoutInSeconds) || timeoutInSeconds <= 0)
            {
                timeoutInSeconds = DEFAULT_CONNECTION_TIMEOUT_IN_SECONDS;
            }

            // Both timeouts get the same value.
            TimeOutIoTHub = timeoutInSeconds * 1000;
            TimeOutIoTHubInitial = timeoutInSeconds * 1000;
        }

        public int TimeOutIoTHub { get; }
        public int TimeOutIoTHubInitial { get; }
        public int CloudCommunicationTaskDispose { get; } = 5000;
        public int CommunicationWithCloudTimeout { get; } = 1000;
        public int CloudConnectionTimeoutIncrement { get; } = 5000;
        public int CloudToDeviceTimeout { get; } = 5000;
    }
}
