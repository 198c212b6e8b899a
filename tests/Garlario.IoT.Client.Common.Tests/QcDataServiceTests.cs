using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.QcData;
using Xunit;

namespace Garlario.IoT.Client.Common.Tests
{
    public class QcDataServiceTests
    {
        private static List<JObject> Send(TestHost host, string archive, params string[] sources)
        {
            // The entry is a JSON object such as {"sourcePaths":[...],"archivePath":"..."}. It is
            // written before the client is created and Send is called.
            host.WriteEntry("QcDataRepository", typeof(IConfigurationManagementRepository),
                new JObject { ["sourcePaths"] = new JArray(sources), ["archivePath"] = archive }.ToString());
            host.CreateClient("Garlario.IoT.Client.ConfigurationManagement", "Garlario.IoT.Client.ConfigurationManagement.D300")
                .Resolve<IQcDataService>().Send();
            return host.Sent();
        }

        [Fact]
        public void Send_enqueues_each_StatisticInfo_xml_and_moves_it_to_the_archive_renaming_on_a_clash()
        {
            using (var host = new TestHost())
            {
                var source = Directory.CreateDirectory(Path.Combine(host.Root, "QC")).FullName;
                var archive = Directory.CreateDirectory(Path.Combine(host.Root, "Archive")).FullName;
                File.WriteAllText(Path.Combine(source, "StatisticInfo_1.xml"), "one");
                File.WriteAllText(Path.Combine(source, "StatisticInfo_2.xml"), "two");
                // Notes.xml does not follow the StatisticInfo_*.xml name, so it stays in the
                // source folder and is not sent.
                File.WriteAllText(Path.Combine(source, "Notes.xml"), "not QC data");
                // An archived file with the same name forces a clash for StatisticInfo_1.xml.
                File.WriteAllText(Path.Combine(archive, "StatisticInfo_1.xml"), "archived before");

                var sent = Send(host, archive, source);

                Assert.All(sent, m => Assert.Equal("QcData", (string)m["MessageType"]));
                // The payloads are sorted before comparing, so the order in which the two files
                // are sent is not part of the check.
                Assert.Equal(new[] { "one", "two" }, sent.Select(m => (string)m["Payload"]).OrderBy(v => v));
                Assert.Equal(new[] { "Notes.xml" }, Directory.GetFiles(source).Select(Path.GetFileName));
                Assert.Equal("archived before", File.ReadAllText(Path.Combine(archive, "StatisticInfo_1.xml")));
                Assert.Equal("two", File.ReadAllText(Path.Combine(archive, "StatisticInfo_2.xml")));
                // The pattern's five ? marks match exactly five characters, so the clashing file
                // is archived under a name such as xxxxx-StatisticInfo_1.xml. The earlier archived
                // file is kept untouched.
                var renamed = Assert.Single(Directory.GetFiles(archive, "?????-StatisticInfo_1.xml"));
                Assert.Equal("one", File.ReadAllText(renamed));
            }
        }

        [Fact]
        public void Send_skips_a_missing_source_folder_and_still_sends_the_others()
        {
            using (var host = new TestHost())
            {
                var missing = Path.Combine(host.Root, "Missing");
                var source = Directory.CreateDirectory(Path.Combine(host.Root, "QC")).FullName;
                var archive = Path.Combine(host.Root, "Archive");
                File.WriteAllText(Path.Combine(source, "StatisticInfo_1.xml"), "one");

                // The missing folder comes first in the list, yet the file from the second folder
                // is still sent and archived into a folder that did not exist before.
                Assert.Equal("one", (string)Assert.Single(Send(host, archive, missing, source))["Payload"]);
                Assert.True(File.Exists(Path.Combine(archive, "StatisticInfo_1.xml")));
            }
        }
    }
}
