namespace Garlario.IoT.Client.ConfigurationManagement.D300.Properties
{
    using Garlario.IoT.Client.ConfigurationManagement.Contracts;
    using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;
    using Garlario.MAP.Contracts.Services.DependencyInjection;

    /// <summary>
    /// Dependency injection module for configuration management.
    /// </summary>
    // ReSharper disable once UnusedType.Global - this class is used via reflection in the autofac wrapper
    internal class DiModule : IModule
    {
        /// <inheritdoc />
        public void Register(ITypeRegistry registry)
        {
            // Each sender is registered as a singleton, so every consumer shares one instance for
            // the lifetime of the container.
            registry.RegisterSingleton<IConfigurationHardwareSender, HardwareSender>();
            // A single shared instance means paths set by one consumer are seen by all others.
            registry.RegisterSingleton<IQcDataPaths, QcDataPaths>();
            registry.RegisterSingleton<IConfigurationSoftwareSender, SoftwareSender>();
        }
    }
}
