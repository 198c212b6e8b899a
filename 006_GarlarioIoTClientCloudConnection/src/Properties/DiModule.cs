/*
 * Registers RestApiClient with the dependency-injection registry as the single shared
 * implementation of IRestApiClient.
 */
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.RestApiClient.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IRestApiClient, RestApiClient>();
        }
    }
}
