using Garlario.IoT.Client.ShutdownCaller;
using Xunit;
using static Garlario.IoT.Client.TrayAgent.Tests.TestEnvironment;

namespace Garlario.IoT.Client.TrayAgent.Tests
{
    public class ShutdownTests
    {
        [Fact]
        public void RunningClientShutsDownCleanlyWhenTheShutdownRequestArrives()
        {
            var clientHost = StartClientHost();
            try
            {
                new CleanupCallerClient(new RecordingLoggingChannelFactory()).ShutdownIoTClient();

                Assert.True(clientHost.WaitForExit(10000));
                Assert.Equal(0, clientHost.ExitCode);
                // the host's exit handler disposed the modules
                Assert.Equal("stopped 1 modules", clientHost.StandardOutput.ReadLine());
            }
            finally
            {
                Stop(clientHost);
            }
        }
    }
}
