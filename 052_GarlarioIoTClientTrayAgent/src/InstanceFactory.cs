/*
 * Builds the tray agent's dependency container. A private constructor creates a MEF registry and
 * container, adds the shared modules and this assembly's exports, then registers concrete
 * data-store, crypto and logging configuration instances. Program reaches the result through the
 * static Instance() call.
 */
using Garlario.IoT.Client.Common.Configuration;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Cryptography;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.Logging;

// ReSharper disable once CheckNamespace
namespace Garlario.IoT.Client.TrayAgent
{
    internal  class InstanceFactory : InstanceFactoryBase<InstanceFactory>
    {
        private InstanceFactory()
        {
            Registry = new MefRegistry();
            Container = Registry.CreateContainer();
            RegisterSharedModules();

            Registry.RegisterAssembly(typeof(InstanceFactory).Assembly);

            Registry.RegisterInstance<IDataStoreConfiguration>(
                new IoTClientDataStoreConfiguration());

            Registry.RegisterInstance<ICryptoConfiguration>(
                new IoTClientCryptoConfiguration());

            // Registered by its own concrete type at Informational severity, while the two
            // configurations above are registered under their interfaces.
            Registry.RegisterInstance(
                new LoggingConfiguration(Severity.Informational));
        }
    }
}
