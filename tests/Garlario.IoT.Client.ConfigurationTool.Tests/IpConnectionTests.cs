using System;
using System.Net;
using System.Net.Sockets;
using Garlario.IoT.Client.CloudConnection.Contracts;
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
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                var container = host.CreateContainer();
                var connection = container.Resolve<IConnectionSettingsRepository>().Data;
                connection.ServiceScheme = "http";
                connection.HostName = $"127.0.0.1:{closedPort}";
                var tool = new ToolParts(container);

                Assert.False(tool.MainModel.CheckIpConnection());

                connection.HostName = new Uri(host.StartServer("CloudStandIn")).Authority;
                Assert.True(tool.MainModel.CheckIpConnection());
            }
        }
    }
}
