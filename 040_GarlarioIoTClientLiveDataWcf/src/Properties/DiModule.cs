/*
 * Registers WcfModule with the registry as a singleton IClientModule, so resolutions share one
 * instance.
 */
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.LiveData.Wcf.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IClientModule, WcfModule>();
        }
    }
}
