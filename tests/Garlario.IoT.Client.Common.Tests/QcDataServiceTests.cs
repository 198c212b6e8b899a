using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.QcData;
using Xunit;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.Common.Tests
{
    public class QcDataServiceTests
    {
        private static IQcDataService CreateService(TestHost host, string archive, params string[] sources)
        {
            host.WriteEntry("QcDataRepository", typeof(IConfigurationManagementRepository),
                new JObject { ["sourcePaths"] = new JArray(sources), ["archivePath"] = archive }.ToString());
            return host.CreateContainer("Garlario.IoT.Client.ConfigurationManagement", "Garlario.IoT.Client.ConfigurationManagement.D300")
                .Resolve<IQcDataService>();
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
                File.WriteAllText(Path.Combine(source, "Notes.xml"), "not QC data");
                File.WriteAllText(Path.Combine(archive, "StatisticInfo_1.xml"), "archived before");

                CreateService(host, archive, source).Send();

                Assert.All(host.Hub.Messages, m => Assert.Equal(MessageType.QcData, m.Key));
                Assert.Equal(new object[] { "one", "two" }, host.Hub.Messages.Select(m => m.Value).OrderBy(v => v));
                Assert.Equal(new[] { "Notes.xml" }, Directory.GetFiles(source).Select(Path.GetFileName));
                Assert.Equal("archived before", File.ReadAllText(Path.Combine(archive, "StatisticInfo_1.xml")));
                Assert.Equal("two", File.ReadAllText(Path.Combine(archive, "StatisticInfo_2.xml")));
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

                CreateService(host, archive, missing, source).Send();

                Assert.Equal("one", Assert.Single(host.Hub.Messages).Value);
                Assert.True(File.Exists(Path.Combine(archive, "StatisticInfo_1.xml")));
            }
        }
    }
}
