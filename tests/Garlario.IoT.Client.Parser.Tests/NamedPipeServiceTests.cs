/*
 * Checks the single line answered on notificationPipe: OK only while the hub is connected and the
 * run has not failed.
 */
using System.IO;
using System.IO.Pipes;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.PipeService;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    public class NamedPipeServiceTests
    {
        [Fact]
        public void PipeAnswersOkOnlyWhenHubIsConnectedAndRunDidNotFail()
        {
            using (new ParserHost())
            {
                var pipe = InstanceFactory.Instance().Get<INamedPipeService>();

                // Before the hub is marked connected the answer is FAILED.
                Assert.Equal("FAILED", Ask());
                pipe.IoTHubIsConnected = true;
                Assert.Equal("OK", Ask());
                // A failed run turns the answer back to FAILED even with the hub connected.
                pipe.RunFailed = true;
                Assert.Equal("FAILED", Ask());
            }
        }

        /// <summary>
        /// As the tray agent asks: a new client per question, one line answered.
        /// </summary>
        private static string Ask()
        {
            using (var client = new NamedPipeClientStream(".", "notificationPipe", PipeDirection.In))
            {
                // Waits at most 10 s for the pipe server.
                client.Connect(10000);
                using (var reader = new StreamReader(client))
                {
                    return reader.ReadLine();
                }
            }
        }
    }
}
