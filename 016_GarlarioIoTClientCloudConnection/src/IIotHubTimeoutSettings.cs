/*
 * Integer timeout and increment values that DI hands to IoTHub and DeviceClientFactory. Units are
 * set by the implementing class.
 */
namespace Garlario.IoT.Client.CloudConnection.IoTHub
{
    /// <summary>
    /// Timeout prerequisites for IoT Hub communication 
    /// </summary>
    interface IIotHubTimeoutSettings
    {
        int TimeOutIoTHub { get; }
        int TimeOutIoTHubInitial { get; }
        int CloudCommunicationTaskDispose { get; }
        int CommunicationWithCloudTimeout { get; }
        int CloudConnectionTimeoutIncrement { get; }
        int CloudToDeviceTimeout { get; }
    }
}
