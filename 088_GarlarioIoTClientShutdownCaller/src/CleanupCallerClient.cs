using System;
using System.IO;
using System.IO.Pipes;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ShutdownCaller
{
    /// <summary>
    /// Sends the shutdown request over the named pipe that the IoT client's ShutdownListener serves.
    /// </summary>
    public class CleanupCallerClient : ICleanupCallerClient
    {
        internal const string PIPE_NAME = "shutdownPipe";
        internal const string SHUTDOWN_ACCEPTED = "SHUTDOWN";
        private static readonly TimeSpan AnswerTimeout = TimeSpan.FromSeconds(10);

        private readonly ILoggingChannel _loggingChannel;

        public CleanupCallerClient(ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CleanupCallerClient));
        }

        public void ShutdownIoTClient()
        {
            using (var pipeClient = new NamedPipeClientStream(".", PIPE_NAME, PipeDirection.In, PipeOptions.Asynchronous))
            {
                // Throws TimeoutException when no IoT client listens within the timeout.
                pipeClient.Connect((int)AnswerTimeout.TotalMilliseconds);

                using (var reader = new StreamReader(pipeClient))
                {
                    var answer = reader.ReadLineAsync();
                    if (!answer.Wait(AnswerTimeout) || answer.Result != SHUTDOWN_ACCEPTED)
                    {
                        throw new TimeoutException("The IoT client did not answer the shutdown request.");
                    }
                }
            }

            _loggingChannel.Log(() => "IoT client accepted the shutdown request.");
        }
    }
}
