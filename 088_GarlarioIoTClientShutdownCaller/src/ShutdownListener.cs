using System;
using System.IO;
using System.IO.Pipes;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ShutdownCaller
{
    /// <summary>
    /// The IoT client's side of the shutdown request: a client module that answers a
    /// CleanupCallerClient and then ends the process, so the host's exit handling disposes the
    /// modules.
    /// </summary>
    public class ShutdownListener : IClientModule
    {
        private readonly NamedPipeServerStream _pipeServer;
        private readonly ILoggingChannel _loggingChannel;
        private bool _alreadyDisposed;

        public ShutdownListener(ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ShutdownListener));
            // Byte mode: Mono on Unix has no Message mode.
            _pipeServer = new NamedPipeServerStream(CleanupCallerClient.PIPE_NAME, PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _pipeServer.BeginWaitForConnection(OnShutdownRequested, null);
            _loggingChannel.Log(() => "Waiting for shutdown requests.");
        }

        private void OnShutdownRequested(IAsyncResult result)
        {
            // The pending wait also ends when the listener is disposed.
            if (_alreadyDisposed)
            {
                return;
            }

            try
            {
                _pipeServer.EndWaitForConnection(result);
                var writer = new StreamWriter(_pipeServer);
                writer.WriteLine(CleanupCallerClient.SHUTDOWN_ACCEPTED);
                writer.Flush();
                // Windows only: Mono on Unix does not support it, and a closed socket keeps its sent data.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT) _pipeServer.WaitForPipeDrain();
            }
            catch (IOException ioException)
            {
                _loggingChannel.LogException(() => "Could not answer the shutdown request.", ioException);
            }

            _loggingChannel.Log(() => "Shutdown requested, IoT client is shutting down.");
            // Ends the process as a console close does: the host's ProcessExit handler disposes the
            // bootstrapper and with it every module.
            Environment.Exit(0);
        }

        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;
            _pipeServer.Dispose();
        }
    }
}
