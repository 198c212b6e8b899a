/*
 * End-to-end tests of the cloud jobs, each inside a CloudHost that sets the client's ProgramData
 * paths aside and restores them and its temp Root on dispose. Each test first puts in place what
 * its job needs: the cloud server, the stored remote deployment settings and the IC server. Only
 * then does it build a container from the listed cloud assemblies and resolve IIoTHub. Results
 * appear asynchronously, so every check polls through CloudHost.WaitFor. It watches from outside:
 * the hub's sent messages, the IC server's package statuses and files on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using InterProcessCommunicator.Common;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garlario.IoT.Client.CloudConnection.Tests
{
    /// <summary>
    /// The cloud jobs, each through the container as the client builds it, against the hub
    /// stand-in folder and the cloud stand-in server.
    /// </summary>
    public class CloudJobTests
    {
        /// <summary>
        /// Assembly names for CreateContainer, which loads them with Assembly.Load after its five
        /// fixed client assemblies; each test passes only the modules its job needs.
        /// </summary>
        private const string Common = "Garlario.IoT.Client.CloudConnection.Common";
        private const string IoTHub = "Garlario.IoT.Client.CloudConnection.IoTHub";
        private const string MessageHandlers = "Garlario.IoT.Client.CloudConnection.MessageHandlers";
        private const string PropertyUpdater = "Garlario.IoT.Client.CloudConnection.PropertyUpdater";
        private const string RemoteDeployment = "Garlario.IoT.Client.CloudConnection.RemoteDeployment";
        private const string RemoteUpdate = "Garlario.IoT.Client.CloudConnection.RemoteUpdate";
        private const string RestApiClient = "Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts";
        private const string Register = "Garlario.IoT.Client.CloudConnection.Register";
        private const string RegistryWrapper = "Garlario.IoT.Client.Common.RegistryWrapper";

        [Fact]
        public void EnqueuedMessage_ArrivesInTheHubFolder()
        {
            // Dispose of the host disposes every container it built, then the IC server, the cloud
            // server and the hub, then puts the set-aside paths back and deletes Root.
            using (var host = new CloudHost())
            {
                // A null base directory makes the data store write into the client's real
                // ProgramData folders, which is why the host sets those folders aside first.
                var container = host.CreateContainer(null, Common, IoTHub, MessageHandlers);
                // Connect runs before IIoTHub is resolved; its return value is not needed here.
                HubStandIn.Connect(container);
                var hub = container.Resolve<IIoTHub>();

                hub.EnqueueMessageToSend(new { Name = "Volume", Value = "42" }, MessageType.HistoricalData);

                // Matching the quoted "HistoricalData" matches the JSON string value; WaitFor
                // polls every 100 ms for up to 30 seconds, then checks once more.
                Assert.True(CloudHost.WaitFor(() => host.SentMessages().Any(m => m.Contains("\"HistoricalData\""))));
                var sent = host.SentMessages().Select(JObject.Parse).ToList();
                // An ApplicationToHost message goes out before the enqueued one, so it is always
                // first in the sent list.
                Assert.Equal("ApplicationToHost", (string)sent.First()["MessageType"]);
                // Single also fails the test if the enqueued message was sent twice.
                var message = sent.Single(m => (string)m["MessageType"] == "HistoricalData");
                Assert.Equal("42", (string)message["Payload"]["Value"]);
                Assert.Equal(CloudHost.DeviceId, (string)message["InstrumentId"]);
                // Sent messages leave the queue.
                Assert.True(CloudHost.WaitFor(() => !container.Resolve<IRemainingCloudMessageRepository>().Data.Any()));
            }
        }
    
        /// <summary>
        /// Builds the JSON envelope of a cloud-to-device message, stamped now in UTC, version 1,
        /// addressed to the host's DeviceId, for DropIntoInbox.
        /// </summary>
        private static string CloudMessage(string messageType, object payload)
        {
            return JsonConvert.SerializeObject(new
            {
                MessageType = messageType,
                SendTime = DateTime.UtcNow,
                Version = 1,
                InstrumentId = CloudHost.DeviceId,
                Payload = payload
            });
        }

        /// <summary>
        /// Returns the bytes of an in-memory zip with one entry holding the given text.
        /// </summary>
        private static byte[] Zip(string name, string content)
        {
            using (var stream = new MemoryStream())
            {
                // leaveOpen is true so the MemoryStream outlives the archive; the archive must be
                // disposed first so its central directory is written before ToArray reads the
                // bytes.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                {
                    writer.Write(content);
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Posts a zipped install.sh to the cloud server for this device and returns the response
        /// body, which callers parse as a message with Payload.ResourceId; .Result blocks until the
        /// call ends.
        /// </summary>
        private static string PublishPackage(string cloudAddress, string query)
        {
            using (var client = new HttpClient())
            {
                var response = client.PostAsync($"http://{cloudAddress}/packages?deviceId={CloudHost.DeviceId}&{query}",
                    new ByteArrayContent(Zip("install.sh", "#!/bin/sh\nexit 0\n"))).Result;
                // A non-success status throws HttpRequestException here, so a failed publish fails
                // the test at once rather than at parsing.
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        private static void WriteRemoteDeploymentSettings(string cloudAddress)
        {
            // The stored settings of the remote deployment module: active, key from the cloud stand-in.
            var folder = Path.Combine(CloudHost.DataStoreFolder, "IoT.Client.CloudConnection.RemoteDeployment.Repositories", "ICloudModuleSettingsRepository");
            Directory.CreateDirectory(folder);
            // The entry file sits in a folder of the same name, the data store layout also used
            // for IConnectionSettings. SerializeObject writes compact JSON with no space after the
            // colon.
            File.WriteAllText(Path.Combine(folder, "ICloudModuleSettingsRepository"), JsonConvert.SerializeObject(new
            {
                RemoteDeploymentModuleIsActive = true,
                TokenRefreshTimeout = 1000,
                PublicKeyAddress = $"http://{cloudAddress}/iotclient-public-key/key.json",
                PingIntervalTimeout = 60000
            }));
        }

        [Fact]
        public void CloudToDeviceMessages_ReachTheirModules()
        {
            using (var host = new CloudHost())
            {
                // The cloud starts first because its address goes into the stored settings, and
                // both settings and IC server must exist before the container is built.
                var cloud = host.StartCloud();
                WriteRemoteDeploymentSettings(cloud);
                host.StartIcServer();
                var container = host.CreateContainer(null, Common, IoTHub, MessageHandlers, PropertyUpdater, RemoteDeployment, RemoteUpdate, RestApiClient, RegistryWrapper);
                var settings = HubStandIn.Connect(container);
                // The hub is resolved but not kept; the test then only watches what it sets going.
                container.Resolve<IIoTHub>();

                // Property update: the PropertyUpdater module keeps it and its handler sets the alias.
                host.DropIntoInbox("1-property.json", CloudMessage("PropertyUpdate",
                    new { ResourceId = "pu-1", Type = "Alias", Value = "Robot 7", LastUpdatedOn = DateTime.UtcNow }));
                // Remote update: the RemoteUpdate module keeps it.
                host.DropIntoInbox("2-update.json", CloudMessage("RemoteUpdate",
                    new { ResourceId = "ru-1", Type = "Notification", Value = "Update available", LastUpdatedOn = DateTime.UtcNow }));
                // Remote deployment: the cloud publishes a signed package and sends its message.
                var deployment = JObject.Parse(PublishPackage(cloud, "name=Tool&productGroup=D300"));
                // The resource id from the publish response identifies the deployment message in
                // the store.
                var resourceId = (string)deployment["Payload"]["ResourceId"];

                // The second argument is the message shown when the wait runs out.
                Assert.True(CloudHost.WaitFor(() => settings.Data.Alias == "Robot 7"), "property update not applied");
                var dataStore = container.Resolve<ICloudMessageDataStore>();
                Assert.True(CloudHost.WaitFor(() => dataStore.GetMessagesFromDataStore(typeof(ICloudModule)).Any(m => m.Payload.ResourceId == "ru-1")), "remote update not kept");
                // The deployment must be kept with a token that is not marked expired, not just
                // kept.
                Assert.True(CloudHost.WaitFor(() => dataStore.GetMessagesFromDataStore(typeof(ICloudModule)).Any(m => m.Payload.ResourceId == resourceId && !m.IsTokenExpired)), "remote deployment not kept");
            }
        }

        [Fact]
        public void IcServerRequests_RunTheInstallAndToggleTheModule()
        {
            using (var host = new CloudHost())
            {
                var cloud = host.StartCloud();
                WriteRemoteDeploymentSettings(cloud);
                var ic = host.StartIcServer();
                var container = host.CreateContainer(null, Common, IoTHub, MessageHandlers, RemoteDeployment, RestApiClient, RegistryWrapper);
                HubStandIn.Connect(container);
                container.Resolve<IIoTHub>();
                // entryPoint names install.sh as the installer, unlike the package published in
                // the previous test.
                var resourceId = (string)JObject.Parse(PublishPackage(cloud, "name=Tool&productGroup=D300&entryPoint=install.sh"))["Payload"]["ResourceId"];
                // PackageStatuses filters the IC server's received packages by id, so this waits
                // until any status for this package has arrived.
                Assert.True(CloudHost.WaitFor(() => host.PackageStatuses(resourceId).Any()), "package not offered to the IC server");

                // Calls the IC server's tester route for a package install with this resource id.
                ic.Stream($"/tester/package-install?packageId={resourceId}");

                // The package is downloaded, unpacked and checked against its manifest; the
                // installer then runs (here it cannot: the entry point is no Windows executable)
                // and its outcome goes to the IC server and to the cloud.
                Assert.True(CloudHost.WaitFor(() => host.PackageStatuses(resourceId).Contains(StatusType.Error)), "install not run");
                // The full status sequence, in arrival order; an extra, missing or reordered
                // status fails the test.
                Assert.Equal(new[] { StatusType.Available, StatusType.Downloading, StatusType.Installing, StatusType.Error }, host.PackageStatuses(resourceId));
                // Exactly two status exchange messages are expected: a third one would also fail
                // the wait.
                Assert.True(CloudHost.WaitFor(() => host.SentMessages().Count(m => m.Contains("RemoteDeploymentStatusExchange")) == 2));
                var states = host.SentMessages().Where(m => m.Contains("RemoteDeploymentStatusExchange")).Select(JObject.Parse).ToList();
                // The cloud hears Downloaded, then Failed, matching the Error the IC server
                // received.
                Assert.Equal(new[] { "Downloaded", "Failed" }, states.Select(m => (string)m["Payload"]["State"]).ToArray());
                Assert.All(states, m => Assert.Equal(CloudHost.DeviceId, (string)m["InstrumentId"]));

                // Calls the IC server's tester route that switches the feature off.
                ic.Stream("/tester/feature?enable=false");

                // The same file WriteRemoteDeploymentSettings wrote with compact JSON.
                var settings = Path.Combine(CloudHost.DataStoreFolder, "IoT.Client.CloudConnection.RemoteDeployment.Repositories", "ICloudModuleSettingsRepository", "ICloudModuleSettingsRepository");
                // The module saves the setting (delete, then write) and stops its loop.
                Assert.True(CloudHost.WaitFor(() =>
                {
                    try
                    {
                        // The pattern has a space after the colon, which the compact JSON written
                        // by the test never has, so only the module's own rewrite of the file can
                        // match.
                        return File.ReadAllText(settings).Contains("\"RemoteDeploymentModuleIsActive\": false");
                    }
                    catch (IOException)
                    {
                        // The file may be missing or locked between the module's delete and write;
                        // false keeps WaitFor polling.
                        return false;
                    }
                }), "feature not switched off");
            }
        }

        [Fact]
        public void ExpiredToken_IsRenewedByTheCloudAndTheDownloadGoesOn()
        {
            using (var host = new CloudHost())
            {
                var cloud = host.StartCloud();
                WriteRemoteDeploymentSettings(cloud);
                var ic = host.StartIcServer();
                var container = host.CreateContainer(null, Common, IoTHub, MessageHandlers, RemoteDeployment, RestApiClient, RegistryWrapper);
                HubStandIn.Connect(container);
                container.Resolve<IIoTHub>();
                // validSeconds=-60 publishes the package with a token that is already past its
                // validity, so the install cannot download with it.
                var resourceId = (string)JObject.Parse(PublishPackage(cloud, "name=Tool&productGroup=D300&entryPoint=install.sh&validSeconds=-60"))["Payload"]["ResourceId"];
                Assert.True(CloudHost.WaitFor(() => host.PackageStatuses(resourceId).Any()));

                ic.Stream($"/tester/package-install?packageId={resourceId}");

                // The token request must carry this package's resource id, not just be any token
                // request.
                Assert.True(CloudHost.WaitFor(() => host.SentMessages().Any(m => m.Contains("\"RemoteDeploymentTokenRequest\"") && m.Contains(resourceId))), "no token request");
                using (var client = new HttpClient())
                {
                    // Calls the cloud server's token route for this package with an empty body;
                    // the renewed token then reaches the device.
                    client.PostAsync($"http://{cloud}/packages/{resourceId}/token", new StringContent(string.Empty)).Result.EnsureSuccessStatusCode();
                }

                // Sent messages are compact JSON, hence no space after the colon; Downloaded shows
                // the download went on.
                Assert.True(CloudHost.WaitFor(() => host.SentMessages().Any(m => m.Contains("\"State\":\"Downloaded\""))), "download did not go on with the new token");
            }
        }

        [Fact]
        public void EnqueuedFile_IsUploadedThroughTheHub()
        {
            using (var host = new CloudHost())
            {
                var cloud = host.StartCloud();
                var container = host.CreateContainer(null, Common, IoTHub, MessageHandlers);
                var settings = HubStandIn.Connect(container);
                settings.Data.FileUploadHostName = cloud;
                // The file lives under Root, so the host deletes it on dispose.
                var file = Path.Combine(host.Root, "run-report.csv");
                File.WriteAllText(file, "step;volume\n1;42\n");

                container.Resolve<IIoTHub>().EnqueueFileToUpload(file);

                var notifications = Path.Combine(host.DeviceFolder, "uploads", "notifications.txt");
                // Both conditions are polled together because the notifications file can exist
                // before the Success line is written.
                Assert.True(CloudHost.WaitFor(() => File.Exists(notifications) && File.ReadAllText(notifications).Contains("Success")));
                // The uploaded copy must match byte for byte, including the \n line endings.
                Assert.Equal("step;volume\n1;42\n", File.ReadAllText(Path.Combine(host.DeviceFolder, "uploads", "run-report.csv")));
            }
        }

        [Fact]
        public void Registration_StoresTheConnectionSettings()
        {
            using (var host = new CloudHost())
            {
                var cloud = host.StartCloud();
                // AlternateSettings.json in the client folder points the hostname at the cloud
                // server.
                host.WriteAlternateSettings(new Dictionary<string, string> { { "AlternateHostname", cloud } });
                var container = host.CreateContainer(null, Common, RestApiClient, Register);
                var settings = container.Resolve<IConnectionSettingsRepository>();
                // The cloud server speaks plain HTTP; without this the stored default scheme is
                // https.
                settings.Data.ServiceScheme = "http";
                // Set beforehand so the later Null assertion shows registration clears it.
                settings.Data.AppKey = "old-key";

                var response = container.Resolve<IInstrumentRegistration>().RegisterAsync("user-token", new RegistrationRequestModel
                {
                    DeviceType = "D300", SerialNo = "1234", Size = 8, Alias = "Robot", Location = "Lab 2",
                    HistoricalLogPath = "/logs/history", ApplicationLogPath = "/logs/app"
                }).Result;

                // Only the prefix is fixed; the SharedAccessKey varies.
                Assert.StartsWith($"HostName={CloudHost.HubName};DeviceId={CloudHost.DeviceId};SharedAccessKey=", response.ConnectionString);

                // A client started afterwards reads the registration from the store.
                var restarted = host.CreateContainer(null, Common);
                // A fresh container reads the stores from disk, so these checks show what was
                // saved, not in-memory state.
                Assert.Equal("D300", restarted.Resolve<IConfigurationManagementRepository>().InstrumentId.Type);
                Assert.Equal("/logs/history", restarted.Resolve<IParserSettingsRepository>().Data.HistoricalLogPath);
                var stored = restarted.Resolve<IConnectionSettingsRepository>().Data;
                Assert.Equal(response.ConnectionString, stored.OrgManagementInstrumentConnectionString);
                Assert.Null(stored.AppKey);
                Assert.Equal("Robot", stored.Alias);
                var raw = File.ReadAllText(Path.Combine(CloudHost.DataStoreFolder, "IoT.Client.CloudConnection.Contracts", "IConnectionSettings", "IConnectionSettings"));
                // What 034's IsRegistered reads in this file: AppKey null, the connection string set.
                Assert.Contains("\"AppKey\": null", raw);
                Assert.Contains("\"OrgManagementInstrumentConnectionString\": \"", raw);
                // The file holds the connection string, but never as plain text.
                Assert.DoesNotContain(response.ConnectionString, raw);
            }
        }

        [Fact]
        public void Registration_RefusedByTheCloud_SavesNothing()
        {
            using (var host = new CloudHost())
            {
                var cloud = host.StartCloud();
                host.WriteAlternateSettings(new Dictionary<string, string> { { "AlternateHostname", cloud } });
                var container = host.CreateContainer(null, Common, RestApiClient, Register);
                // Plain HTTP is needed here too, so the refusal comes from the cloud and not from
                // a failed connection.
                container.Resolve<IConnectionSettingsRepository>().Data.ServiceScheme = "http";

                // .Result wraps the failure of the task in an AggregateException.
                var exception = Assert.Throws<AggregateException>(() => container.Resolve<IInstrumentRegistration>()
                    .RegisterAsync("user-token", new RegistrationRequestModel { DeviceType = "D300", Size = 8 }).Result);

                // The cloud's applicationErrorCode reaches the inner exception's message.
                Assert.IsType<HttpRequestException>(exception.InnerException);
                Assert.Contains("applicationErrorCode", exception.InnerException.Message);
                // Read back through a fresh container: neither the instrument type nor the
                // connection string was stored.
                var restarted = host.CreateContainer(null, Common);
                Assert.Null(restarted.Resolve<IConfigurationManagementRepository>().InstrumentId.Type);
                Assert.Null(restarted.Resolve<IConnectionSettingsRepository>().Data.OrgManagementInstrumentConnectionString);
            }
        }
    }
}
