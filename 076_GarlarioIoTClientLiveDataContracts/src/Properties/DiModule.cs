using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.LiveData.Contracts.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // Internal is enough here, because the module registry also creates non-public
            // modules.
            registry.RegisterSingleton<ILiveDataSettings, LiveDataSettings>();
        }
    }
}
