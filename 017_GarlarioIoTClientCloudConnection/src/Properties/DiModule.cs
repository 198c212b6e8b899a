/*
 * Registers CloudToDeviceMessageHandler as the singleton implementation of
 * ICloudToDeviceMessageHandler in the given type registry.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.MessageHandlers.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ICloudToDeviceMessageHandler, CloudToDeviceMessageHandler>();
        }
    }
}
