using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Updater.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Newtonsoft.Json;
using Xunit;
using IDownloader = Garlario.IoT.Client.UpdateModule.IDownloader;
using IUpdateNotificator = Garlario.IoT.Client.UpdateModule.IUpdateNotificator;
using MessageType = Garlario.IoT.Client.ConfigurationManagement.Contracts.MessageType;

namespace Garlario.IoT.Client.Update.Tests
{
    public class UpdateModuleTests
    {
        private static readonly string UpdatesFolder = Path.Combine(ProgramDataScope.IoTClient, "Updates");

        private static readonly string[] Modules =
        {
            "Garlario.IoT.Client.CloudConnection.Common", "Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts",
            "Garlario.IoT.Client.CloudConnection.RemoteUpdate", "Garlario.IoT.Client.ConfigurationManagement",
            "Garlario.IoT.Client.UpdateModule"
        };

        private static string UpdateInfo(params string[] packages)
        {
            return JsonConvert.SerializeObject(new UpdateInfo
            {
                Name = "IoT Client",
                Version = "2.8.0",
                Packages = packages.Select(p => new Package
                {
                    Name = p,
                    InstallPath = new[] { "Garlario", "IoT Client", p },
                    TargetPathType = TargetPathType.ProgramData
                }).ToList()
            });
        }

        /// <summary>
        /// Builds the module from the container's services, with the URL of an UPDATE_SOFTWARE
        /// cloud message in the notification store and the cloud host pointing at the local server.
        /// </summary>
        private static Garlario.IoT.Client.UpdateModule.UpdateModule StartModule(IContainer container, ProgramDataScope scope,
            LocalFileServer server, RecordingStatusMessagingService status)
        {
            var dataStore = new FileDataStore(new TestDataStoreConfiguration { BaseDirectory = Path.Combine(scope.Temp, "DataStore") });
            using (var writer = new StreamWriter(dataStore.OpenToWrite("NotificationMessages.json", typeof(NotificationMessageRepository))))
            {
                writer.Write(JsonConvert.SerializeObject(new[]
                {
                    new NotificationMessage
                    {
                        Id = "msg-1", Type = "UPDATE_SOFTWARE",
                        Payload = new Dictionary<string, string> { ["URL"] = $"http://{server.Host}/updates/IoTClient-2.8.0.zip" }
                    }
                }));
            }

            Directory.CreateDirectory(ProgramDataScope.IoTClient);
            // the cloud host comes from the local override file (else the stored host), the scheme from the stored settings
            File.WriteAllText(Path.Combine(ProgramDataScope.IoTClient, "AlternateSettings.json"), "{\"AlternateHostname\":\"" + server.Host + "\"}");
            var settings = container.Resolve<IConnectionSettingsRepository>().Data;
            settings.ServiceScheme = "http";
            settings.HostName = server.Host;

            return new Garlario.IoT.Client.UpdateModule.UpdateModule(container.Resolve<ILoggingChannelFactory>(),
                container.Resolve<INotificationMessagingService>(), status, container.Resolve<IDownloader>(),
                container.Resolve<IUpdateNotificator>(), container.Resolve<IZipFileUtility>());
        }

        [Fact]
        public void Start_sends_pending_status_messages_and_downloads_the_announced_update_into_the_updates_folder()
        {
            using (var scope = new ProgramDataScope())
            using (var server = new LocalFileServer())
            using (var container = UpdateTestHost.CreateContainer(Path.Combine(scope.Temp, "DataStore"), Modules))
            {
                File.Delete(ProgramDataScope.PendingUpdatesFile);
                server.Put("/updates/IoTClient-2.8.0.zip", UpdateTestHost.Zip(new Dictionary<string, string>
                {
                    ["UpdateInfo.json"] = UpdateInfo("ClientApp"),
                    ["ClientApp/Garlario.IoT.Client.EntryPoint.exe"] = "version 2.8.0",
                    ["PackageDefinition.xml"] = "<PackageDefinition />"
                }));
                var status = new RecordingStatusMessagingService();

                using (StartModule(container, scope, server, status))
                {
                    Assert.Equal(1, status.PendingSends);
                    UpdateTestHost.WaitFor(() => status.Statuses().Contains(nameof(UpdateStatus.ReadyForUpdate)));

                    Assert.Equal(new[] { "Downloaded", "Extracted", "ReadyForUpdate" }, status.Statuses());
                    Assert.All(status.Messages, m => Assert.Equal(MessageType.UPDATE_SOFTWARE, m.MessageType));
                    Assert.Equal("version 2.8.0", File.ReadAllText(Path.Combine(UpdatesFolder, "ClientApp", "Garlario.IoT.Client.EntryPoint.exe")));
                    Assert.True(File.Exists(Path.Combine(UpdatesFolder, "PackageDefinition.xml")));
                    Assert.False(File.Exists(Path.Combine(UpdatesFolder, "IoTClient-2.8.0.zip")));
                    var pending = JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(ProgramDataScope.PendingUpdatesFile));
                    Assert.Equal("2.8.0", pending.Version);
                    Assert.Equal(TargetPathType.ProgramData, pending.Packages.Single().TargetPathType);
                }
            }
        }

        /// <summary>
        /// A download that fails, or a package lacking a package its update info lists, leaves no
        /// pending update, removes what was downloaded and drops the message, so the next check
        /// does not fetch the same package again.
        /// </summary>
        [Theory]
        [InlineData(false, "DownloadFailed")]
        [InlineData(true, "PackagesValidationFailed")]
        public void Failed_update_download_is_removed_with_its_message(bool served, string failure)
        {
            using (var scope = new ProgramDataScope())
            using (var server = new LocalFileServer())
            using (var container = UpdateTestHost.CreateContainer(Path.Combine(scope.Temp, "DataStore"), Modules))
            {
                File.Delete(ProgramDataScope.PendingUpdatesFile);
                if (served)
                {
                    server.Put("/updates/IoTClient-2.8.0.zip", UpdateTestHost.Zip(new Dictionary<string, string>
                    {
                        ["UpdateInfo.json"] = UpdateInfo("ClientApp", "TrayAgent"),
                        ["ClientApp/Garlario.IoT.Client.EntryPoint.exe"] = "version 2.8.0"
                    }));
                }

                var status = new RecordingStatusMessagingService();
                using (StartModule(container, scope, server, status))
                {
                    var notifications = container.Resolve<INotificationMessagingService>();
                    UpdateTestHost.WaitFor(() => notifications.GetLastMessage("UPDATE_SOFTWARE") == null);

                    Assert.Null(notifications.GetLastMessage("UPDATE_SOFTWARE"));
                    Assert.Contains(failure, status.Statuses());
                    Assert.False(File.Exists(ProgramDataScope.PendingUpdatesFile));
                    Assert.False(Directory.Exists(UpdatesFolder));
                }
            }
        }
    }
}
