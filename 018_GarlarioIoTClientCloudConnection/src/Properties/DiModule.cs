/*
 * Registers the property updater cloud module and its message handler, each as a singleton.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.PropertyUpdater.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ICloudModule, PropertyUpdaterModule>();
            registry.RegisterSingleton<IPropertyUpdateMessageHandler, PropertyUpdateMessageHandler>();
        }
    }
}
