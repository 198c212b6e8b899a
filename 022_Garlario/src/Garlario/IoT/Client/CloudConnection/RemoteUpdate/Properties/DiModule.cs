/*
 * Registers RemoteUpdateModule in the type registry as the single shared instance supplied for
 * ICloudModule, created through its constructor dependencies.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.RemoteUpdate.Properties
{
    internal class DiModule: IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ICloudModule, RemoteUpdateModule>();
        }
    }
}
