/*
 * Groups the four stores the IoT Hub needs: configuration, connection settings, remaining messages
 * and live data.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

internal interface IIoTHubRepositories
{
    /// <summary>
    /// The configuration repository supplies the instrument identity.
    /// </summary>
    IConfigurationManagementRepository ConfigurationManagementRepository { get; }
    IConnectionSettingsRepository ConnectionSettingsRepository { get; }
    IRemainingCloudMessageRepository RemainingCloudMessageRepository { get; }
    ILiveDataCloudMessageRepository LiveDataCloudMessageRepository { get; }
}
