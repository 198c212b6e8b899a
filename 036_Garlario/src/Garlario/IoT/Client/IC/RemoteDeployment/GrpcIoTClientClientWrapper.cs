/*
 * Wraps the generated IoTClient gRPC client and forwards each call to it unchanged. The
 * constructor sets the AppContext switch before building the channel. The channel sends calls as
 * gRPC-Web through an HttpClientHandler to the configured server address.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using InterProcessCommunicator.Common;
using static InterProcessCommunicator.Common.IoTClient;
using System;
using System.Net.Http;
using System.Threading;
using Garlario.MAP.Contracts.Application.Deployment;
using RemoteDeploymentPackage = InterProcessCommunicator.Common.RemoteDeploymentPackage;

namespace Garlario.IoT.Client.IC.RemoteDeployment
{
    public class GrpcIoTClientClientWrapper : IGrpcIoTClientClientWrapper
    {
        private readonly IoTClientClient _client;

        public GrpcIoTClientClientWrapper(IRemoteDeploymentClientConfiguration clientConfiguration)
        {
            // InterProcessCommuinicator project can create insecure Grpc-Channels (even targeting classic .Net Framework) but only when this switch is used..
            AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2UnencryptedSupport", true);

            // The address comes from IRemoteDeploymentClientConfiguration, and the GrpcWebHandler
            // wraps the plain HttpClientHandler so that requests go out in gRPC-Web framing.
            var channel = GrpcChannel.ForAddress(clientConfiguration.ServerAddress,
                new GrpcChannelOptions
                {
                    HttpHandler = new GrpcWebHandler(new HttpClientHandler()),
                });

            // All calls go through this one client and its channel.
            _client = new IoTClientClient(channel);
        }

        public void TriggerPackageStatusChanged(RemoteDeploymentPackage request)
        {
            // Uses the synchronous overload, which blocks until the server replies; the reply is
            // dropped.
            _client.TriggerPackageStatusChanged(request);
        }

        /// <summary>
        /// Returns the open streaming call, so the caller owns it and must dispose it, as
        /// GrpcClientForIoTClient does with using.
        /// </summary>
        public AsyncServerStreamingCall<DownloadSettingsMessage> DownloadSettingsChanged(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = new CancellationToken())
        {
            return _client.DownloadSettingsChanged(request, headers, deadline, cancellationToken);
        }

        public AsyncServerStreamingCall<ToggleFeatureMessage> RemoteDeploymentFeatureToggeled(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = new CancellationToken())
        {
            return _client.RemoteDeploymentFeatureToggeled(request, headers, deadline, cancellationToken);
        }

        public AsyncServerStreamingCall<RemoteDeploymentPackage> PackageInstallTriggered(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = new CancellationToken())
        {
            return _client.PackageInstallTriggered(request, headers, deadline, cancellationToken);
        }

        /// <summary>
        /// The server streams empty messages; only their arrival counts, as a heartbeat.
        /// </summary>
        public AsyncServerStreamingCall<Empty> IsAliveForIoTClient(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = new CancellationToken())
        {
            return _client.IsAliveForIoTClient(request, headers, deadline, cancellationToken);
        }
    }
}
