using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.LiveData.Core.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // LiveDataModule is registered as the one shared IClientModule instance.
            registry.RegisterSingleton<IClientModule, LiveDataModule>();
        }
    }
}
