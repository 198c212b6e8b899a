/*
 * Launches the gRPC interprocess server as a hidden child process when constructed, and stops it
 * when disposed. The constructor reads the server address from the deployment configuration and
 * passes it straight to StartServer, so creating the object starts the process. _serverProcess
 * holds that process for StopServer and Dispose. Both of them kill it and wait up to
 * PROCESS_KILL_TIMEOUT milliseconds for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;

using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Application.Deployment;

namespace Garlario.IoT.Client.IC.Manager
{
    class IcManager : IClientModule, IDisposable
    {
        private readonly IGrpcServerPath _grpcServerPath;
        private Process? _serverProcess;
        private bool _alreadyDisposed;

        /// <summary>
        /// Milliseconds to wait for the killed process to exit, so 5000 is five seconds.
        /// </summary>
        private const int PROCESS_KILL_TIMEOUT = 5000;

        public IcManager(IGrpcServerPath grpcServerPath, IRemoteDeploymentClientConfiguration remoteDeploymentClientConfiguration)
        {
            _grpcServerPath = grpcServerPath;
            // The address is put into the command line by interpolation, so a null address leaves
            // --urls with no value after it.
            StartServer(remoteDeploymentClientConfiguration.ServerAddress);
        }

        private void StartServer(Uri serverAddress)
        {
            _serverProcess = new Process();
            // The executable is found inside the configured folder, which is also set as the
            // working directory, and --urls tells the server which address to listen on.
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(_grpcServerPath.PathOfGrpcServerExe, "Garlario.IoT.Client.IC.Server.exe"),
                Arguments = $"--urls {serverAddress}",
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                WorkingDirectory = _grpcServerPath.PathOfGrpcServerExe
            };
            _serverProcess.StartInfo = startInfo;
            _serverProcess.Start();
        }

        /// <summary>
        /// Returns true as soon as any step throws, and false once countOfRetries passes finish
        /// without an exception; a zero or negative count returns false without touching the
        /// process.
        /// </summary>
        internal bool StopServer(int countOfRetries)
        {
            while (countOfRetries > 0)
            {
                try
                {
                    _serverProcess?.Kill();
                    if (_serverProcess != null && _serverProcess.WaitForExit(PROCESS_KILL_TIMEOUT))
                    {
                        _serverProcess.Dispose();
                        Process.GetProcessById(_serverProcess.Id);
                    }

                    countOfRetries--;
                }
                catch (Exception)
                {
                    return true;
                }
            }

            return false;
        }

        public void Dispose()
        {
            // The flag turns repeated Dispose calls into no-ops, so this path kills the process at
            // most once.
            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;

            // Any exception from kill, wait or dispose is ignored and skips the steps after it.
            try
            {
                _serverProcess?.Kill();
                _serverProcess?.WaitForExit(PROCESS_KILL_TIMEOUT);
                _serverProcess?.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
