using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using FileProcessor = Garlario.IoT.Client.Updater.FileProcessor;
using Garlario.IoT.Client.UpdateModule;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Newtonsoft.Json;
using Xunit;
using IDownloader = Garlario.IoT.Client.UpdateModule.IDownloader;
using MessageType = Garlario.IoT.Client.ConfigurationManagement.Contracts.MessageType;

namespace Garlario.IoT.Client.Update.Tests
{
    public class ParserParametersUpdaterTests
    {
        private static readonly string[] Modules =
        {
            "Garlario.IoT.Client.CloudConnection.Common", "Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts",
            "Garlario.IoT.Client.CloudConnection.RemoteUpdate", "Garlario.IoT.Client.ConfigurationManagement",
            "Garlario.IoT.Client.UpdateModule"
        };

        /// <summary>
        /// A rule-set package as the cloud signs it: the rule sets and a definition listing their
        /// SHA512 hashes, signed with the key's private half.
        /// </summary>
        private static byte[] SignedPackage(RSA key, Dictionary<string, string> ruleSets)
        {
            var entries = ruleSets.Select(r => new
            {
                Path = r.Key,
                Hash = Convert.ToBase64String(SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(r.Value)))
            }).ToList();
            var signature = key.SignData(Encoding.UTF8.GetBytes(string.Join("\n", entries.Select(e => e.Path + "|" + e.Hash))),
                HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);
            var definition = new XElement("Definition", new XAttribute("Signature", Convert.ToBase64String(signature)),
                entries.Select(e => new XElement("File", new XAttribute("Path", e.Path), new XAttribute("Hash", e.Hash))));

            return UpdateTestHost.Zip(new Dictionary<string, string>(ruleSets) { ["ParserParametersDefinition.xml"] = definition.ToString() });
        }

        /// <summary>
        /// With the cloud's key the package replaces the rule sets and the definition file; signed
        /// with any other key (the shipped public key's private half is the maker's), the integrity
        /// check fails and the rule sets in the data store stay as they were.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Update_replaces_the_rule_sets_only_when_the_package_signature_verifies(bool signedWithTrustedKey)
        {
            using (var scope = new ProgramDataScope())
            using (var server = new LocalFileServer())
            using (var container = UpdateTestHost.CreateContainer(Path.Combine(scope.Temp, "DataStore"), Modules))
            using (var key = new RSACryptoServiceProvider(1024))
            {
                var dataStore = new FileDataStore(new TestDataStoreConfiguration { BaseDirectory = Path.Combine(scope.Temp, "DataStore") });
                using (var writer = new StreamWriter(dataStore.OpenToWrite("NotificationMessages.json", typeof(NotificationMessageRepository))))
                {
                    writer.Write(JsonConvert.SerializeObject(new[]
                    {
                        new NotificationMessage
                        {
                            Id = "cfg-3", Type = "UPDATE_CONFIGURATION",
                            Payload = new Dictionary<string, string> { ["URL"] = $"http://{server.Host}/configurations/RuleSets-5.zip" }
                        }
                    }));
                }

                Directory.CreateDirectory(ProgramDataScope.IoTClient);
                File.WriteAllText(Path.Combine(ProgramDataScope.IoTClient, "AlternateSettings.json"), "{\"AlternateHostname\":\"" + server.Host + "\"}");
                var settings = container.Resolve<IConnectionSettingsRepository>().Data;
                settings.ServiceScheme = "http";
                settings.HostName = server.Host;
                server.Put("/configurations/RuleSets-5.zip", SignedPackage(key, new Dictionary<string, string>
                {
                    ["RuleSetA.xml"] = "<RuleSet Name=\"A\" />",
                    ["RuleSetB.xml"] = "<RuleSet Name=\"B\" />"
                }));

                var rootFolder = Path.Combine(scope.Temp, "DataStore", "IoT-Client", "IoT.Client.Parser.GenericParser");
                Directory.CreateDirectory(Path.Combine(rootFolder, "RuleSet"));
                File.WriteAllText(Path.Combine(rootFolder, "RuleSet", "RuleSetOld.xml"), "<RuleSet Name=\"Old\" />");
                var loggingChannelFactory = container.Resolve<ILoggingChannelFactory>();
                var notifications = container.Resolve<INotificationMessagingService>();
                var status = new RecordingStatusMessagingService();
                var updater = new ParserParametersUpdater(loggingChannelFactory, container.Resolve<IDownloader>(), notifications, status,
                    new FileProcessor(loggingChannelFactory), container.Resolve<IZipFileUtility>())
                {
                    RootFolder = rootFolder,
                    ConfigurationFolder = Path.Combine(scope.Temp, "Configurations")
                };
                if (signedWithTrustedKey)
                {
                    updater.PublicKey = key.ToXmlString(false);
                }

                updater.Update();
                UpdateTestHost.WaitFor(() => notifications.GetLastMessage("UPDATE_CONFIGURATION") == null);

                var report = string.Join("\n", status.Messages.Select(m => m.Status + " " + m.Message + " " + m.ErrorDetails));
                Assert.True(notifications.GetLastMessage("UPDATE_CONFIGURATION") == null, report);
                Assert.All(status.Messages, m => Assert.Equal(MessageType.UPDATE_FEEDBACK, m.MessageType));
                var ruleSets = Directory.GetFiles(Path.Combine(rootFolder, "RuleSet")).Select(Path.GetFileName).OrderBy(f => f);
                var definition = Path.Combine(scope.Temp, "Configurations", "ParserParametersDefinition.xml");
                if (signedWithTrustedKey)
                {
                    Assert.True(new[] { "RuleSetA.xml", "RuleSetB.xml" }.SequenceEqual(ruleSets), report);
                    Assert.True(File.Exists(definition));
                    Assert.Equal("UPDATE_COMPLETED", status.Statuses().Last());
                    Assert.False(File.Exists(Path.Combine(rootFolder, "Backup.zip")));
                }
                else
                {
                    Assert.Equal(new[] { "RuleSetOld.xml" }, ruleSets);
                    Assert.Equal("<RuleSet Name=\"Old\" />", File.ReadAllText(Path.Combine(rootFolder, "RuleSet", "RuleSetOld.xml")));
                    Assert.False(File.Exists(definition));
                    Assert.True(status.Messages.Last().Message == "Integrity check failed", report);
                    Assert.Equal("UPDATE_FAILED", status.Statuses().Last());
                }
            }
        }
    }
}
