/*
 * Describes the gRPC calls GrpcClientForIoTClient needs, so that it depends on this interface
 * rather than on the generated client. One unary status call and four server-streaming calls are
 * declared. Headers, deadline and token are optional, and the callers shown pass only the request.
 */
using InterProcessCommunicator.Common;
using System;
using System.Threading;
using Grpc.Core;

namespace Garlario.IoT.Client.IC.RemoteDeployment
{
    public interface IGrpcIoTClientClientWrapper
    {
        void TriggerPackageStatusChanged(RemoteDeploymentPackage request);
        AsyncServerStreamingCall<DownloadSettingsMessage> DownloadSettingsChanged(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The heartbeat stream, which carries no data.
        /// </summary>
        AsyncServerStreamingCall<Empty> IsAliveForIoTClient(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken));
        AsyncServerStreamingCall<ToggleFeatureMessage> RemoteDeploymentFeatureToggeled(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken));
        AsyncServerStreamingCall<RemoteDeploymentPackage> PackageInstallTriggered(Empty request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
