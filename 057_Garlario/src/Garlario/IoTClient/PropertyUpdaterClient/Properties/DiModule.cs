/*
 * Binds the property updater client's configuration, wrapper and client as singletons.
 * PropertyUpdaterClient is exposed as IClientSettings, so settings consumers share that one client
 * instance.
 */
using Garlario.IoTClient.Contracts.Settings;
using Garlario.MAP.Contracts.Services.DependencyInjection;

// ReSharper disable once CheckNamespace
namespace Garlario.IoTClient.PropertyUpdaterClient.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IPropertyUpdaterClientConfiguration, PropertyUpdaterClientConfiguration>();
            registry.RegisterSingleton<IPropertyUpdaterClientWrapper, PropertyUpdaterClientWrapper>();
            registry.RegisterSingleton<IClientSettings, PropertyUpdaterClient>();
        }
    }
}
