using Garlario.IoT.Client.Common.Auth0.Repositories;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Common.Auth0.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IAuth0OptionsRepository, Auth0OptionsRepository>();
            registry.RegisterSingleton<IAuth0Service, Auth0Service>();
        }
    }
}
