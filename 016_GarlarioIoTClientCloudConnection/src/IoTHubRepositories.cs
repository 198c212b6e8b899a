/*
 * Bundles the configuration, connection settings, and both cloud message repositories into one
 * object. IoTHub reads the instrument id from the configuration repository and routes messages
 * between the live-data and remaining repositories. The constructor only stores its four
 * arguments, so each property returns exactly the instance injected.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

internal class IoTHubRepositories : IIoTHubRepositories
{
    public IoTHubRepositories(IConfigurationManagementRepository configurationManagementRepository,
        IConnectionSettingsRepository connectionSettingsRepository,
        IRemainingCloudMessageRepository remainingCloudMessageRepository,
        ILiveDataCloudMessageRepository liveDataCloudMessageRepository)
    {
        ConfigurationManagementRepository = configurationManagementRepository;
        ConnectionSettingsRepository = connectionSettingsRepository;
        RemainingCloudMessageRepository = remainingCloudMessageRepository;
        LiveDataCloudMessageRepository = liveDataCloudMessageRepository;
    }

    public IConfigurationManagementRepository ConfigurationManagementRepository { get; }
    public IConnectionSettingsRepository ConnectionSettingsRepository { get; }
    public IRemainingCloudMessageRepository RemainingCloudMessageRepository { get; }
    public ILiveDataCloudMessageRepository LiveDataCloudMessageRepository { get; }
}
