// Stand-in for Garlario.IoT.Client.IC.Server: the IoTClient service the IoT client (036) calls.
using System;
using System.Threading.Tasks;
using Grpc.Core;
using InterProcessCommunicator.Common;

namespace Garlario.IoT.Client.IC.Server
{
    public class IoTClientService : IoTClient.IoTClientBase
    {
        private static readonly TimeSpan IsAliveInterval = TimeSpan.FromSeconds(1);
        private readonly IoTClientTester _tester;

        public IoTClientService(IoTClientTester tester)
        {
            _tester = tester;
        }

        public override Task<Empty> TriggerPackageStatusChanged(RemoteDeploymentPackage request, ServerCallContext context)
        {
            _tester.Record(request);
            return Task.FromResult(new Empty());
        }

        public override Task DownloadSettingsChanged(Empty request, IServerStreamWriter<DownloadSettingsMessage> responseStream, ServerCallContext context)
        {
            return _tester.DownloadSettings.Stream(responseStream, context.CancellationToken);
        }

        public override Task RemoteDeploymentFeatureToggeled(Empty request, IServerStreamWriter<ToggleFeatureMessage> responseStream, ServerCallContext context)
        {
            return _tester.FeatureToggles.Stream(responseStream, context.CancellationToken);
        }

        public override Task PackageInstallTriggered(Empty request, IServerStreamWriter<RemoteDeploymentPackage> responseStream, ServerCallContext context)
        {
            return _tester.PackageInstalls.Stream(responseStream, context.CancellationToken);
        }

        public override async Task IsAliveForIoTClient(Empty request, IServerStreamWriter<Empty> responseStream, ServerCallContext context)
        {
            try
            {
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    await responseStream.WriteAsync(new Empty());
                    await Task.Delay(IsAliveInterval, context.CancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
