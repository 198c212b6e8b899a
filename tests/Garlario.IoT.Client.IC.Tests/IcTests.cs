/*
 * Integration tests that compose the remote deployment client and the IC manager from their
 * assemblies in a MEF container and check the events the client raises against a locally started
 * test server. Each test writes the server address into a temporary data store before resolving
 * the client, because the client reads it from there. Client() routes all four client events into
 * one blocking queue. Next<T> takes them in arrival order, so every assertion also checks that no
 * other event came first. Dispose disposes the container and then the data store.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.IC.Manager;
using Garlario.IoT.Client.IC.RemoteDeployment;
using Garlario.MAP.Contracts.Application.Deployment;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Garlario.MAP.Tests;
using InterProcessCommunicator.Common;
using Xunit;
using DownloadMode = Garlario.MAP.Contracts.Application.Deployment.DownloadMode;
using RemoteDeploymentPackage = InterProcessCommunicator.Common.RemoteDeploymentPackage;

namespace Garlario.IoT.Client.IC.Tests
{
    public class IcTests : IDisposable
    {
        /// <summary>
        /// Bounds each Next call, so a missing event fails the test after 20 s instead of blocking
        /// it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        /// <summary>
        /// One queue for all four event kinds keeps their relative order; handlers add to it and
        /// TryTake blocks until an item arrives or the wait ends.
        /// </summary>
        private readonly BlockingCollection<EventArgs> _events = new BlockingCollection<EventArgs>();
        private readonly IContainer _container;
        /// <summary>
        /// The tests own this configuration, so they decide what the client finds in the data
        /// store; it is disposed with the test.
        /// </summary>
        private readonly TempDataStoreConfiguration _dataStore = new TempDataStoreConfiguration();

        /// <summary>
        /// 035 and 036 composed from their DiModules, as the client host does.
        /// </summary>
        public IcTests()
        {
            var registry = new MefRegistry();
            // Registers the test's own configuration object, so the container is built with it.
            registry.RegisterInstance<IDataStoreConfiguration>(_dataStore);
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            // Each assembly is scanned for exports: logging, the client configuration with the IC
            // manager, and the client contract's implementation.
            registry.RegisterAssembly(typeof(LoggingConfiguration).Assembly);
            registry.RegisterAssembly(typeof(RemoteDeploymentClientConfiguration).Assembly);
            registry.RegisterAssembly(typeof(IRemoteDeploymentClientForIoT).Assembly);
            _container = registry.CreateContainer();
        }

        public void Dispose()
        {
            // The container goes first, while the data store it was composed with still exists.
            _container.Dispose();
            _dataStore.Dispose();
        }

        /// <summary>
        /// Stores the address where the client reads it: the RemoteDeploymentClientConfiguration entry.
        /// </summary>
        private void ConfigureServerAddress(Uri address)
        {
            var dataStore = _container.Resolve<IDataStore>();
            // The entry is keyed by the configuration type's name, so it must be written before
            // Client() resolves the client.
            using (var writer = new StreamWriter(dataStore.OpenToWrite(nameof(RemoteDeploymentClientConfiguration), typeof(RemoteDeploymentClientConfiguration))))
            {
                // The doubled braces are literal braces, so the entry is a one-field JSON object
                // whose ServerAddress is the Uri's text.
                writer.Write($"{{ \"ServerAddress\": \"{address}\" }}");
            }
        }

        private IRemoteDeploymentClientForIoT Client()
        {
            // Each call adds another set of handlers to the resolved client, which would duplicate
            // events in the queue; tests call it once.
            var client = _container.Resolve<IRemoteDeploymentClientForIoT>();
            client.ServerConnectionChanged += (s, e) => _events.Add(e);
            client.DownloadSettingsChanged += (s, e) => _events.Add(e);
            client.PackageInstallTriggered += (s, e) => _events.Add(e);
            client.RemoteDeploymentFeatureToggled += (s, e) => _events.Add(e);
            return client;
        }

        private T Next<T>() where T : EventArgs
        {
            // Fails with the expected type's name when nothing arrives within Wait.
            Assert.True(_events.TryTake(out var e, Wait), $"No {typeof(T).Name} within {Wait}");
            // IsType needs the exact type, so an event of another kind arriving first fails here.
            return Assert.IsType<T>(e);
        }

        private static RemoteDeploymentPackage Package(string id, PackageStatus status)
        {
            // The status may be null; the first test uses that to check that such a package is not
            // sent.
            return new RemoteDeploymentPackage { PackageId = id, Name = "Package " + id, PackageVersion = "1.2.3", PackageStatus = status };
        }

        [Fact]
        public void ClientReportsServerAvailableRaisesEachEventAndSendsPackageStatuses()
        {
            using (var server = IcServer.Start(IcServer.FreeLoopbackAddress()))
            {
                ConfigureServerAddress(server.Address);
                var client = Client();
                // The first event after connecting must be Available, before any pushed message.
                Assert.Equal(ServerState.Available, Next<ServerStateEventArgs>().CurrentServerState);

                // The tester path makes the server push download settings; retentionTime 01:30:00
                // arrives as 90 minutes.
                server.Stream("/tester/download-settings?mode=AfterNotification&retentionTime=01:30:00");
                var settings = Next<ChangeDownloadSettingsEventArgs>();
                Assert.Equal(DownloadMode.AfterNotification, settings.Mode);
                Assert.Equal(TimeSpan.FromMinutes(90), settings.RetentionTime);

                // Disabling and then enabling checks that each value arrives as its own event, in
                // order.
                server.Stream("/tester/feature?enable=false");
                Assert.False(Next<ToggleRemoteDeploymentFeatureEventArgs>().FeatureEnabled);
                server.Stream("/tester/feature?enable=true");
                Assert.True(Next<ToggleRemoteDeploymentFeatureEventArgs>().FeatureEnabled);

                server.Stream("/tester/package-install?packageId=res-17&version=2.0.0");
                var package = Next<TriggerPackageInstallEventArgs>().Package;
                Assert.Equal("res-17", package.PackageId);
                Assert.Equal("2.0.0", package.PackageVersion);

                // A package without a status is not sent.
                client.SendPackageStatusChanged(Package("no-status", null));
                // A downloading status with 250 of 1000 bytes transferred.
                client.SendPackageStatusChanged(Package("res-17", new PackageStatus
                {
                    Name = StatusType.Downloading,
                    DownloadingStatus = new DownloadingStatus { Name = StatusType.Downloading, TotalBytes = 1000, TransferredBytes = 250 }
                }));
                // The server's record of what it received is checked as text: the status is sent
                // with camel-case fields and the byte count as a quoted string.
                var received = server.PackageStatuses();
                Assert.Contains("\"packageId\": \"res-17\"", received);
                Assert.Contains("\"transferredBytes\": \"250\"", received);
                Assert.DoesNotContain("no-status", received);
            }
        }

        [Fact]
        public void ClientReportsNotAvailableWhenServerStopsAndListensAgainWhenItIsBack()
        {
            using (var server = IcServer.Start(IcServer.FreeLoopbackAddress()))
            {
                ConfigureServerAddress(server.Address);
                Client();
                Assert.Equal(ServerState.Available, Next<ServerStateEventArgs>().CurrentServerState);

                // Stopping the server must raise NotAvailable.
                server.Stop();
                Assert.Equal(ServerState.NotAvailable, Next<ServerStateEventArgs>().CurrentServerState);

                // Restarting at the same address must bring back Available, and the pushed toggle
                // then shows that the client receives messages again.
                server.Start();
                Assert.Equal(ServerState.Available, Next<ServerStateEventArgs>().CurrentServerState);
                server.Stream("/tester/feature?enable=true");
                Assert.True(Next<ToggleRemoteDeploymentFeatureEventArgs>().FeatureEnabled);
            }
        }

        [Fact]
        public void IcManagerStartsTheServerAtTheConfiguredAddressAndStopsItOnDispose()
        {
            // The server folder is under %ProgramFiles(x86)%, which Mono gives as "" (the current folder).
            Assert.Equal("", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
            // Builds a fake program files tree under the data store's directory and links the
            // built server's output into the folder layout under Garlario/IoT Client.
            var installRoot = Path.Combine(_dataStore.BaseDirectory, "ProgramFilesX86");
            Directory.CreateDirectory(Path.Combine(installRoot, "Garlario", "IoT Client"));
            Process.Start("ln", $"-s \"{IcServer.OutputDirectory}\" \"{Path.Combine(installRoot, "Garlario", "IoT Client", "InterprocessCommunicationServer")}\"").WaitForExit();
            ConfigureServerAddress(IcServer.FreeLoopbackAddress());

            var previousDirectory = Environment.CurrentDirectory;
            // The module is resolved with installRoot as the current directory, so a path built on
            // the empty ProgramFilesX86 folder lands in installRoot; the previous directory is
            // restored even if resolving throws.
            Environment.CurrentDirectory = installRoot;
            IClientModule manager;
            try
            {
                // Single also asserts that exactly one client module is exported.
                manager = _container.ResolveAll<IClientModule>().Single();
            }
            finally
            {
                Environment.CurrentDirectory = previousDirectory;
            }

            Client();
            // Available can only come if resolving the manager started the server at the
            // configured address.
            Assert.Equal(ServerState.Available, Next<ServerStateEventArgs>().CurrentServerState);
            manager.Dispose();
            // Disposing the manager must stop the server, which the client reports as
            // NotAvailable.
            Assert.Equal(ServerState.NotAvailable, Next<ServerStateEventArgs>().CurrentServerState);
        }
    }
}
