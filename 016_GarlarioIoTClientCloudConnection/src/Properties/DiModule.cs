/*
 * Registers the IoT Hub client's services as singletons, so each interface resolves to one shared
 * instance. Plain registrations let the container pick the constructor. The others supply a lambda
 * that builds the object, resolving each argument through Argument.Of.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.IoTHub.CloudMessageRepositories;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.PipeService;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.IoTHub.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // Because this is a singleton, this one device client is the instance
            // DeviceClientFactory receives below.
            registry.RegisterSingleton<IDeviceClient, IoTHubDeviceClient>();
            // The outbox repository is registered here but is not one of the four stores bundled
            // in IIoTHubRepositories.
            registry.RegisterSingleton<ICloudMessageOutBoxRepository, CloudMessageOutBoxRepository>();
            registry.RegisterSingleton<ILiveDataCloudMessageRepository, LiveDataCloudMessageRepository>();
            registry.RegisterSingleton<IRemainingCloudMessageRepository, RemainingCloudMessageRepository>();
            registry.RegisterSingleton<IIoTHubTransportSettingsProvider, IoTHubTransportSettingsProvider>();
            // The argument order follows the constructor: configuration, connection settings,
            // remaining messages, then live data.
            registry.RegisterSingleton<IIoTHubRepositories, IoTHubRepositories>(() =>
                new IoTHubRepositories(Argument.Of<IConfigurationManagementRepository>(),
                                       Argument.Of<IConnectionSettingsRepository>(),
                                       Argument.Of<IRemainingCloudMessageRepository>(),
                                       Argument.Of<ILiveDataCloudMessageRepository>()));
            // IoTHub depends on the file uploader, the timeout settings and the device client
            // factory, all registered after it in this method.
            registry.RegisterSingleton<IIoTHub, IoTHub>(() =>
                new IoTHub(
                    Argument.Of<IDeviceClientFactory>(),
                    Argument.Of<IIoTHubRepositories>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>(),
                    Argument.Of<INamedPipeService>(),
                    Argument.Of<ICloudToDeviceMessageHandler>(),
                    Argument.Of<IFileUploader>(),
                    Argument.Of<IIotHubTimeoutSettings>()));
            // FileUploader reaches blob storage through the internal ICloudBlockBlobWrapper
            // registered at the end.
            registry.RegisterSingleton<IFileUploader, FileUploader>(() => new FileUploader(
                Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>(),
                Argument.Of<IConnectionSettingsRepository>(),
                Argument.Of<ICloudBlockBlobWrapper>()
                ));
            registry.RegisterSingleton<IIotHubTimeoutSettings, IotHubTimeoutSettings>();
            // Shares the single timeout settings instance with IoTHub, and gets the shared device
            // client and connection settings.
            registry.RegisterSingleton<IDeviceClientFactory, DeviceClientFactory>(() =>
                new DeviceClientFactory(
                    Argument.Of<IConfigurationManagementRepository>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>(),
                    Argument.Of<INamedPipeService>(),
                    Argument.Of<IIotHubTimeoutSettings>(),
                    Argument.Of<IDeviceClient>(),
                    Argument.Of<IConnectionSettingsRepository>()));
            registry.RegisterSingleton<ICloudBlockBlobWrapper, CloudBlockBlobWrapper>();
        }
    }
}
