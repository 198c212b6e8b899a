/*
 * Registers this component's services with the DI registry, each as a singleton, so every
 * resolution of an interface gets the same shared instance. Most implementations are left for the
 * container to construct. OperatingSystemDataSender has an internal constructor, so it is
 * registered with a factory lambda whose Argument.Of calls name its three constructor
 * dependencies.
 */
using Newtonsoft.Json;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.QcData;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;


namespace Garlario.IoT.Client.ConfigurationManagement.Properties
{
    internal class DiModule : IModule
    {
        /// <summary>
        /// Called once by the host with the registry; it only records mappings and creates no
        /// instances itself.
        /// </summary>
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IUpdateManager, UpdateManager>();
            registry.RegisterSingleton<IStatusMessagingService, StatusMessagingService>();
            registry.RegisterSingleton<IStatusMessageRepository, StatusMessageRepository>();
            // QcDataService takes IQcDataRepository in its constructor, and that is registered on
            // the next line as QcDataRepository.
            registry.RegisterSingleton<IQcDataService, QcDataService>();
            registry.RegisterSingleton<IQcDataRepository, QcDataRepository>();
            registry.RegisterSingleton<INotificationMessagingService, NotificationMessagingService>();
            registry.RegisterSingleton<INotificationMessageRepository, NotificationMessageRepository>();
            registry.RegisterSingleton<IIpService, IpService>();
            registry.RegisterSingleton<IDriverManager, DriverManager>();
            registry.RegisterSingleton<ISoftwareFinder, SoftwareFinder>();
            registry.RegisterSingleton<IConfigurationManagementRepository, ConfigurationManagementRepository>();
            registry.RegisterSingleton< IClientModule, ConfigurationManagementModule>();
            // The Argument.Of calls must follow the constructor's parameter order: IIoTHub,
            // ILoggingChannelFactory, IRegistryWrapper.
            registry.RegisterSingleton<IOperatingSystemDataSender, OperatingSystemDataSender>(() => new OperatingSystemDataSender(Argument.Of<IIoTHub>(), Argument.Of<ILoggingChannelFactory>(), Argument.Of<IRegistryWrapper>()));
        }
    }
}
