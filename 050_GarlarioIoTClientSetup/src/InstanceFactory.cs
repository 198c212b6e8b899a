using Garlario.IoT.Client.Common.Configuration;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Cryptography;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.Logging;

// ReSharper disable once CheckNamespace
namespace Garlario.IoT.Client.Setup
{
    /// <summary>
    /// Builds the MEF registry and container for the setup process from the shared modules.
    /// </summary>
    internal class InstanceFactory : InstanceFactoryBase<InstanceFactory>
    {
        private InstanceFactory()
        {
            Registry = new MefRegistry();
            Container = Registry.CreateContainer();
            // Setup holds no module of its own, so only the shared modules are registered.
            RegisterSharedModules();

            Registry.RegisterInstance<IDataStoreConfiguration>(
                new IoTClientDataStoreConfiguration());

            Registry.RegisterInstance<ICryptoConfiguration>(
                new IoTClientCryptoConfiguration());

            Registry.RegisterInstance(
                new LoggingConfiguration(Severity.Informational));
        }
    }
}
