/*
 * Registers the server path, the deployment configuration and IcManager as singletons, so
 * resolving IClientModule builds one IcManager from the other two and starts the server process.
 */
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Application.Deployment;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.IC.Manager.Properties
{
    class DiModule: IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IGrpcServerPath, GrpcServerPath>();
            registry.RegisterSingleton<IRemoteDeploymentClientConfiguration, RemoteDeploymentClientConfiguration>();
            registry.RegisterSingleton<IClientModule, IcManager>();
        }
    }
}
