using System;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.Setup.Tests;
using Xunit;

namespace Garlario.IoT.Client.ConfigurationTool.Tests
{
    public class IpConnectionTests
    {
        /// <summary>
        /// Saving checks the connection before registering: the cloud service address answers only
        /// while the cloud stand-in listens there.
        /// </summary>
        [Fact]
        public void IpConnection_IsCheckedAtTheCloudServiceAddress()
        {
            using (var host = new ToolHost())
            {
                var container = host.CreateContainer();
                // The Data object is changed after the model is resolved and the change still
                // takes effect, which shows the model reads the settings when it checks.
                var connection = container.Resolve<IConnectionSettingsRepository>().Data;
                connection.ServiceScheme = "http";
                // No server is started on this port, so the check below is expected to fail.
                connection.HostName = $"127.0.0.1:{StandInServer.FreeLoopbackPort()}";
                var model = container.Resolve<IMainModel>();

                Assert.False(model.CheckIpConnection());

                connection.HostName = new Uri(host.StartServer("CloudStandIn")).Authority;
                Assert.True(model.CheckIpConnection());
            }
        }
    }
}
