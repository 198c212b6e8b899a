/*
 * Tests of the stores under the cloud jobs, each on a container built by CloudHost. The first four
 * give a base directory under the host's temp Root, so their data stays out of the client's
 * folders. The package download passes null and so writes into the client's own store and download
 * folder, which the host sets aside. Read-back checks build a second container over the same base
 * directory, so they see what reached disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garlario.IoT.Client.CloudConnection.Tests
{
    /// <summary>
    /// Owner type of the zipped repository under test; its store folder is named after it.
    /// </summary>
    public class ArchiveOwner
    {
    }

    /// <summary>
    /// The stores the cloud jobs rest on: the encrypted connection settings, the zipped queues and
    /// the package download.
    /// </summary>
    public class CloudStoreTests
    {
        /// <summary>
        /// Assembly names handed to CreateContainer after its fixed client assemblies.
        /// </summary>
        private const string Common = "Garlario.IoT.Client.CloudConnection.Common";
        private const string RemoteDeployment = "Garlario.IoT.Client.CloudConnection.RemoteDeployment";
        private const string RestApiClient = "Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts";
        private const string RegistryWrapper = "Garlario.IoT.Client.Common.RegistryWrapper";

        [Fact]
        public void ConnectionSettings_RoundTripWithEncryptedProperties()
        {
            using (var host = new CloudHost())
            {
                var baseDirectory = Path.Combine(host.Root, "DataStore");
                var settings = host.CreateContainer(baseDirectory, Common).Resolve<IConnectionSettingsRepository>();
                settings.Data.HostName = "digital.lab.example";
                settings.Data.ProxyPassword = "proxy-secret";
                settings.Data.OrgManagementInstrumentConnectionString = "HostName=h;DeviceId=d;SharedAccessKey=k";
                settings.Data.ConnectionTimeoutInSeconds = "30";
                // The save must report success before the file on disk is inspected.
                Assert.True(settings.TrySaveChanges(1));

                // Layout under the base directory: IoT-Client, then the contract's folder, then
                // the entry name as both folder and file.
                var raw = File.ReadAllText(Path.Combine(baseDirectory, "IoT-Client", "IoT.Client.CloudConnection.Contracts", "IConnectionSettings", "IConnectionSettings"));
                // Host name and proxy password must not appear as plain text, while the timeout is
                // stored readable, indented with a space after the colon.
                Assert.DoesNotContain("digital.lab.example", raw);
                Assert.DoesNotContain("proxy-secret", raw);
                Assert.Contains("\"ConnectionTimeoutInSeconds\": \"30\"", raw);

                // A second container over the same base directory reads the file back and decrypts
                // the values.
                var reread = host.CreateContainer(baseDirectory, Common).Resolve<IConnectionSettingsRepository>().Data;
                Assert.Equal("digital.lab.example", reread.HostName);
                Assert.Equal("proxy-secret", reread.ProxyPassword);
                Assert.Equal("HostName=h;DeviceId=d;SharedAccessKey=k", reread.OrgManagementInstrumentConnectionString);
                // ServiceScheme was never set, so the reread value is its default, https.
                Assert.Equal("https", reread.ServiceScheme);
            }
        }

        [Fact]
        public void ConnectionSettings_AnEmptyStoredEntryGivesTheDefaults()
        {
            using (var host = new CloudHost())
            {
                var baseDirectory = Path.Combine(host.Root, "DataStore");
                var folder = Directory.CreateDirectory(Path.Combine(baseDirectory, "IoT-Client", "IoT.Client.CloudConnection.Contracts", "IConnectionSettings")).FullName;
                // An empty file, not a missing one.
                File.WriteAllText(Path.Combine(folder, "IConnectionSettings"), "");

                var settings = host.CreateContainer(baseDirectory, Common).Resolve<IConnectionSettingsRepository>();
                // The empty entry still yields a timeout of "15", the default, where the
                // round-trip test saved "30".
                Assert.Equal("15", settings.Data.ConnectionTimeoutInSeconds);
            }
        }

        [Fact]
        public void ZipFileUtility_ExtractsAnArchiveWithAFolderEntry()
        {
            using (var host = new CloudHost())
            {
                var zipFileUtility = host.CreateContainer(Path.Combine(host.Root, "DataStore"), Common).Resolve<IZipFileUtility>();
                var archivePath = Path.Combine(host.Root, "RuleSets.zip");
                using (var archive = new ZipArchive(File.Create(archivePath), ZipArchiveMode.Create))
                {
                    // An explicit zero-length folder entry comes before the file inside it.
                    archive.CreateEntry("RuleSets/");
                    using (var writer = new StreamWriter(archive.CreateEntry("RuleSets/rules.xml").Open()))
                        writer.Write("<rules />");
                }

                var destination = Path.Combine(host.Root, "Extracted");
                // The extraction must report success and recreate the folder path below the
                // destination.
                Assert.True(zipFileUtility.ExtractSafely(archivePath, destination, 100, 100));
                Assert.Equal("<rules />", File.ReadAllText(Path.Combine(destination, "RuleSets", "rules.xml")));
            }
        }

        [Fact]
        public void ZippedRepository_ArchivesAt500AndReadsTheArchiveBack()
        {
            using (var host = new CloudHost())
            {
                var baseDirectory = Path.Combine(host.Root, "DataStore");
                var container = host.CreateContainer(baseDirectory, Common);
                // The repository works on the data store's own folder of its owner type.
                var root = Path.Combine(baseDirectory, "IoT-Client", "IoT.Client.CloudConnection.Tests", nameof(ArchiveOwner));
                // The root is the data store's folder for ArchiveOwner, so a restarted container
                // finds the same files.
                var repository = container.Resolve<IZippedRepositoryFactory>().CreateZippedRepository<ArchiveOwner>(root, 157, 1000);

                // 501 saves: entries 0 to 499 are archived into one zip once the queue reaches
                // 500, leaving "message 500" as the only current entry.
                for (var i = 0; i < 501; i++)
                {
                    repository.EnqueueSave("message " + i);
                }

                Assert.Single(Directory.GetFiles(root, "*.zip"));
                Assert.Equal(new[] { "message 500" }, repository.Data.ToArray());

                // Reading the next archive returns its 500 entries in order and removes the zip
                // file.
                var archive = repository.GetNextArchiveData();
                Assert.Equal(500, archive.Count);
                Assert.Equal("message 0", archive.First());
                Assert.Empty(Directory.GetFiles(root, "*.zip"));

                // Archived entries leave before the current ones, and a restart keeps what is left.
                repository.DequeueSave();
                // After one DequeueSave a fresh repository over the same root shows the archive
                // entries leaving first: 499 left, starting at "message 1", while "message 500" is
                // still current.
                var restarted = host.CreateContainer(baseDirectory, Common).Resolve<IZippedRepositoryFactory>()
                    .CreateZippedRepository<ArchiveOwner>(root, 157, 1000);
                Assert.Equal(499, restarted.ArchiveData.Count);
                Assert.Equal("message 1", restarted.ArchiveData.First());
                Assert.Equal(new[] { "message 500" }, restarted.Data.ToArray());
            }
        }

        [Fact]
        public void PackageDownload_UsesTheTokenAndReportsARefusedTokenAsExpired()
        {
            using (var host = new CloudHost())
            {
                var cloud = host.StartCloud();
                var container = host.CreateContainer(null, Common, RemoteDeployment, RestApiClient, RegistryWrapper);
                // A package of two download chunks.
                var content = new byte[5 * 1024 * 1024];
                // A fixed seed makes the bytes repeatable; random data stored without compression
                // keeps the package at over 5 MiB, enough for two chunks.
                new Random(1).NextBytes(content);
                string published;
                using (var zip = new MemoryStream())
                {
                    using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    using (var entry = archive.CreateEntry("tool.bin", CompressionLevel.NoCompression).Open())
                    {
                        entry.Write(content, 0, content.Length);
                    }

                    using (var client = new HttpClient())
                    {
                        published = client.PostAsync($"http://{cloud}/packages?deviceId={CloudHost.DeviceId}&name=Tool&productGroup=D300",
                            new ByteArrayContent(zip.ToArray())).Result.Content.ReadAsStringAsync().Result;
                    }
                }

                var payload = (JObject)JObject.Parse(published)["Payload"];
                payload["UniqueClassName"] = "InternalMessageRemoteDeploymentPayload";
                // The token expires an hour ahead, so a later TokenExpired result comes from the
                // cloud refusing the token, not from the time.
                var message = JsonConvert.DeserializeObject<InternalMessage>(JsonConvert.SerializeObject(new
                {
                    MessageType = "RemoteDeployment",
                    Payload = payload,
                    TokenExpireTime = DateTime.UtcNow.AddHours(1)
                }));
                var downloader = container.Resolve<IDownloader>();

                Assert.Equal(DownloadDigitalContentResult.Success, downloader.DownloadDigitalContentOfMessage(message));
                Assert.Equal(2, message.CountOfDownloadedChunks);
                // The downloaded .ddp in the client's Remote Deployment folder must equal the
                // cloud's copy under the hub root byte for byte.
                var downloaded = Path.Combine(CloudHost.ClientFolder, "Remote Deployment", message.Payload.ResourceId + ".ddp");
                Assert.Equal(File.ReadAllBytes(Path.Combine(host.HubRoot, "packages", message.Payload.ResourceId + ".ddp")), File.ReadAllBytes(downloaded));
                // A second call on the same message downloads nothing and reports
                // ChunkAlreadyExist.
                Assert.Equal(DownloadDigitalContentResult.ChunkAlreadyExist, downloader.DownloadDigitalContentOfMessage(message));

                // Resetting the chunk count forces a new download, and the altered token is
                // refused by the cloud.
                message.CountOfDownloadedChunks = 0;
                message.Payload.AccessToken += "x";
                Assert.Equal(DownloadDigitalContentResult.TokenExpired, downloader.DownloadDigitalContentOfMessage(message));
                // Besides the result, the message itself is marked TokenExpired.
                Assert.Equal(InternalMessageStatus.TokenExpired, message.MessageStatus);
            }
        }
    }
}
