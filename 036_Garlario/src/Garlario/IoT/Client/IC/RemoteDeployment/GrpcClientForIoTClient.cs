/*
 * Keeps a connection to a gRPC remote deployment server and turns its server streams into .NET
 * events. The constructor starts a heartbeat loop that keeps reopening the IsAlive stream: each
 * message marks the server Available, and an RpcException marks it NotAvailable. When the state
 * changes to Available, three receive loops start for download settings, install triggers and
 * feature toggles, and all three share one cancellation source. When it changes to NotAvailable,
 * that source is cancelled, so the loops stop until the server is Available again. Dispose cancels
 * both sources and waits briefly for the tasks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Garlario.MAP.Contracts.Application.Deployment;
using RemoteDeploymentPackage = InterProcessCommunicator.Common.RemoteDeploymentPackage;
using Garlario.MAP.Contracts.Services.Logging;
using InterProcessCommunicator.Common;

namespace Garlario.IoT.Client.IC.RemoteDeployment
{
    public class GrpcClientForIoTClient : IRemoteDeploymentClientForIoT
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IGrpcIoTClientClientWrapper _grpcIoTClientClientWrapper;
        /// <summary>
        /// Shared by the three receive loops and replaced on each SetupTriggers; the instance made
        /// in the constructor matters only if the server never becomes Available.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Kept apart from the trigger source so that losing the server does not stop the
        /// heartbeat; only Dispose cancels it.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSourceForIsAlive;
        /// <summary>
        /// These three stay null until the first Available state, which is why Dispose uses ?. on
        /// them.
        /// </summary>
        private Task<Task> _receiveDownloadSettingsChangedTask;
        private Task<Task> _receiveToggleRemoteDeploymentFeatureTask;
        private Task<Task> _receiveTriggerPackageInstallTask;
        private readonly Task<Task> _isAliveTask;
        internal bool AlreadyDisposed { get; private set; }
        /// <summary>
        /// Starts as NotAvailable, so the first heartbeat message counts as a change and starts the
        /// receive loops.
        /// </summary>
        private ServerState _currentServerState = ServerState.NotAvailable;
        private readonly object _lockServerState = new object();

        internal GrpcClientForIoTClient(
            IGrpcIoTClientClientWrapper grpcIoTClientClientWrapper,
            ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(GrpcClientForIoTClient));
            _grpcIoTClientClientWrapper = grpcIoTClientClientWrapper;
            _cancellationTokenSourceForIsAlive = new CancellationTokenSource();
            _cancellationTokenSource = new CancellationTokenSource();

            // The heartbeat starts as soon as the object is built, so construction already begins
            // contacting the server.
            _isAliveTask = new TaskFactory().StartNew(IsAliveForIoTClient);
        }

        public event EventHandler<ChangeDownloadSettingsEventArgs>? DownloadSettingsChanged;

        public event EventHandler<TriggerPackageInstallEventArgs>? PackageInstallTriggered;

        public event EventHandler<ToggleRemoteDeploymentFeatureEventArgs>? RemoteDeploymentFeatureToggled;

        public event EventHandler<ServerStateEventArgs>? ServerConnectionChanged;

        private void SetupTriggers()
        {
            // A new source is needed because a NotAvailable change may already have cancelled the
            // previous one.
            _cancellationTokenSource = new CancellationTokenSource();
            var taskFactory = new TaskFactory();

            _receiveDownloadSettingsChangedTask = taskFactory.StartNew(ReceiveDownloadSettingsChanged);
            _receiveToggleRemoteDeploymentFeatureTask = taskFactory.StartNew(ReceiveToggleRemoteDeploymentFeature);
            _receiveTriggerPackageInstallTask = taskFactory.StartNew(ReceiveTriggerPackageInstall);
        }

        public async Task ReceiveDownloadSettingsChanged()
        {
            using var call = _grpcIoTClientClientWrapper.DownloadSettingsChanged(new Empty());
            // The loop ends when the source is cancelled or the server completes the stream; the
            // using then disposes the call.
            while (!_cancellationTokenSource.IsCancellationRequested &&
                   await call.ResponseStream.MoveNext(_cancellationTokenSource.Token))
            {
                var settingsMessage = call.ResponseStream.Current;
                // Converted by numeric value, so the protobuf value 1 (AfterNotification) becomes
                // the contracts member whose value is 1.
                var mode = (Garlario.MAP.Contracts.Application.Deployment.DownloadMode)settingsMessage.Mode;
                // A string such as "1.02:00:00" parses to one day and two hours; a string
                // TimeSpan.Parse cannot read throws and ends this loop.
                var retentionTime = TimeSpan.Parse(settingsMessage.RetentionTime);
                // Handlers run on this background task's thread, not on the caller's.
                DownloadSettingsChanged?.Invoke(this, new ChangeDownloadSettingsEventArgs(mode, retentionTime));
            }
        }

        public async Task ReceiveTriggerPackageInstall()
        {
            using var call = _grpcIoTClientClientWrapper.PackageInstallTriggered(new Empty());
            while (!_cancellationTokenSource.IsCancellationRequested &&
                   await call.ResponseStream.MoveNext(_cancellationTokenSource.Token))
            {
                var package = call.ResponseStream.Current;
                PackageInstallTriggered?.Invoke(this, new TriggerPackageInstallEventArgs(package));
            }
        }

        public void Dispose()
        {
            if (AlreadyDisposed)
            {
                return;
            }
            // Cancelling both sources ends the heartbeat loop and any running receive loops.
            _cancellationTokenSourceForIsAlive?.Cancel();
            _cancellationTokenSource?.Cancel();

            // Each wait is capped at one second, so Dispose can block for about four seconds in
            // total.
            _isAliveTask?.Wait(1000);
            _receiveDownloadSettingsChangedTask?.Wait(1000);
            _receiveToggleRemoteDeploymentFeatureTask?.Wait(1000);
            _receiveTriggerPackageInstallTask?.Wait(1000);
            AlreadyDisposed = true;
        }

        public async Task ReceiveToggleRemoteDeploymentFeature()
        {
            using var call = _grpcIoTClientClientWrapper.RemoteDeploymentFeatureToggeled(new Empty());
            while (!_cancellationTokenSource.IsCancellationRequested &&
                   await call.ResponseStream.MoveNext(_cancellationTokenSource.Token))
            {
                var toggleMessage = call.ResponseStream.Current;
                RemoteDeploymentFeatureToggled?.Invoke(this, new ToggleRemoteDeploymentFeatureEventArgs(toggleMessage.Enable));
            }
        }

        public void SendPackageStatusChanged(RemoteDeploymentPackage package)
        {
            if (package is null)
            {
                // A null package or a null status is only logged, and nothing is sent.
                _loggingChannel.Log(() => "SendPackageStatusChanged called but package is Null.", Severity.Warning);
                return;
            }

            if (package.PackageStatus is null)
            {
                _loggingChannel.Log(() => "SendPackageStatusChanged called but PackageStatus is Null.", Severity.Warning);
                return;
            }

            // The wrapper makes a blocking unary call, and an RpcException from it is not caught
            // here.
            _grpcIoTClientClientWrapper.TriggerPackageStatusChanged(package);
        }

        public async Task IsAliveForIoTClient()
        {
            // This outer loop reopens the heartbeat stream after each failure or completion until
            // Dispose cancels it.
            while (!_cancellationTokenSourceForIsAlive.Token.IsCancellationRequested)
            {
                try
                {
                    using var call = _grpcIoTClientClientWrapper.IsAliveForIoTClient(new Empty());
                    while (!_cancellationTokenSourceForIsAlive.IsCancellationRequested &&
                           await call.ResponseStream.MoveNext(_cancellationTokenSourceForIsAlive.Token))
                    {
                        // Called for every heartbeat message, but the setter acts only when the
                        // state actually changes.
                        CurrentServerState = ServerState.Available;
                    }
                }
                catch (RpcException)
                {
                    CurrentServerState = ServerState.NotAvailable;
                }

                // Pauses 500 ms before reconnecting, both after an error and after the stream ends
                // normally.
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Write-only; every state change goes through this setter, under a lock.
        /// </summary>
        public ServerState CurrentServerState
        {
            set
            {
                lock (_lockServerState)
                {
                    // For example, going from NotAvailable to Available raises the event and
                    // starts the loops, while a second Available does nothing.
                    if (_currentServerState != value)
                    {
                        _currentServerState = value;
                        // Subscribers are called while the lock is held.
                        ServerConnectionChanged?.Invoke(this, new ServerStateEventArgs(_currentServerState));

                        if (value == ServerState.NotAvailable)
                        {
                            _cancellationTokenSource.Cancel();
                        }
                        else
                        {
                            SetupTriggers();
                        }
                    }
                }
            }
        }
    }
}
