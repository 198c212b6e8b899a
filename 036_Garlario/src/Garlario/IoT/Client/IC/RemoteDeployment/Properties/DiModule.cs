/*
 * Registers the gRPC wrapper and the remote deployment client as singletons. The client is built
 * by a factory lambda, so resolving it calls the constructor, which at once starts its heartbeat
 * loop.
 */
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

// ReSharper disable once CheckNamespace
namespace Garlario.IoT.Client.IC.RemoteDeployment.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IGrpcIoTClientClientWrapper, GrpcIoTClientClientWrapper>();
            // The constructor receives the wrapper and the logging channel factory through
            // Argument.Of.
            registry.RegisterSingleton<IRemoteDeploymentClientForIoT, GrpcClientForIoTClient>(() =>
               new GrpcClientForIoTClient(Argument.Of<IGrpcIoTClientClientWrapper>(), Argument.Of<ILoggingChannelFactory>()));
        }
    }
}
