using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Update.Tests
{
    public class ParserParametersUpdaterTests
    {
        private static readonly string RuleSetFolder = Path.Combine(UpdateTestHost.DataStore, "IoT.Client.Parser.GenericParser", "RuleSet");

        /// <summary>
        /// A rule-set package whose definition lists the right hash but is not signed with the
        /// maker's key fails the integrity check: the rule sets stay as they were and the cloud
        /// gets UPDATE_FAILED.
        /// </summary>
        [Fact]
        public void Rule_sets_not_signed_with_the_makers_key_are_refused()
        {
            // The update is sent through the simulated cloud. Update is then called directly,
            // without starting the module.
            using (var host = new CloudUpdateHost())
            {
                Directory.CreateDirectory(RuleSetFolder);
                // An existing rule set that has to survive the refused update byte for byte.
                File.WriteAllText(Path.Combine(RuleSetFolder, "RuleSetOld.xml"), "<RuleSet Name=\"Old\" />");
                const string ruleSet = "<RuleSet Name=\"A\" />";
                // The hash matches the rule set's UTF-8 bytes, so only the signature can make the
                // integrity check fail.
                var definition = new XElement("Definition", new XAttribute("Signature", Convert.ToBase64String(new byte[128])),
                    new XElement("File", new XAttribute("Path", "RuleSetA.xml"),
                        new XAttribute("Hash", Convert.ToBase64String(SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(ruleSet))))));
                // The id of the cloud message. Every status sent back must carry it.
                var id = host.SendUpdate("UPDATE_CONFIGURATION", "RuleSets-5.zip", UpdateTestHost.Zip(new Dictionary<string, string>
                {
                    ["RuleSetA.xml"] = ruleSet,
                    ["ParserParametersDefinition.xml"] = definition.ToString()
                }));

                host.Container.Resolve<IParserParametersUpdater>().Update();

                UpdateTestHost.WaitFor(() => host.SentStatuses().Any(s => (string)s["Status"] == "UPDATE_FAILED"));
                var statuses = host.SentStatuses();
                Assert.Equal(new[] { "Downloaded", "UPDATE_FAILED" }, statuses.Select(s => (string)s["Status"]));
                Assert.Equal("Integrity check failed", (string)statuses.Last()["Message"]);
                Assert.All(statuses, s => Assert.Equal(id, (string)s["Id"]));
                // Nothing from the package may be copied into the rule set folder before the
                // check, not even temporarily left behind.
                Assert.Equal(new[] { "RuleSetOld.xml" }, Directory.GetFiles(RuleSetFolder).Select(Path.GetFileName));
                Assert.Equal("<RuleSet Name=\"Old\" />", File.ReadAllText(Path.Combine(RuleSetFolder, "RuleSetOld.xml")));
                Assert.False(File.Exists(Path.Combine(UpdateTestHost.IoTClient, "Configurations", "ParserParametersDefinition.xml")));
                // The stored message is dropped as well, so the refused package is not fetched
                // again.
                Assert.Null(host.Container.Resolve<INotificationMessagingService>().GetLastMessage("UPDATE_CONFIGURATION"));
            }
        }
    }
}
