using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Common.Tests
{
    /// <summary>
    /// Points Mono's file-based registry (HKLM) at a temp folder for this process; it must be set
    /// before the registry is first touched.
    /// </summary>
    public sealed class TempRegistryFixture : IDisposable
    {
        public TempRegistryFixture()
        {
            // A fresh GUID per fixture keeps registry folders from different runs apart.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CommonTests-Registry-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            try
            {
                // An IOException is swallowed so that a folder still in use does not fail
                // disposal; the folder is then left behind.
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The tests that read the registry; they run one after the other.
    /// </summary>
    public class ConfigurationManagementModuleTests : IClassFixture<TempRegistryFixture>
    {
        private const string CURRENT_VERSION = @"Software\Microsoft\Windows NT\CurrentVersion";
        /// <summary>
        /// The trailing backslash lets a key name be appended directly, as in UNINSTALL +
        /// "OtherTool".
        /// </summary>
        private const string UNINSTALL = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";

        [Fact]
        public void Module_started_by_the_container_sends_software_qc_and_os_data_through_the_hub()
        {
            // These three values come back in the OS data below: 10 and "Enterprise" become
            // "Windows 10 Enterprise", and "22H2" becomes BuildVersion.
            using (var key = Registry.LocalMachine.CreateSubKey(CURRENT_VERSION))
            {
                key.SetValue("CurrentMajorVersionNumber", 10, RegistryValueKind.DWord);
                key.SetValue("CompositionEditionID", "Enterprise");
                key.SetValue("DisplayVersion", "22H2");
            }
            using (var key = Registry.LocalMachine.CreateSubKey(UNINSTALL + "{6A1F0C2E-5B7D-4C3A-9E8F-0123456789AB}"))
            {
                key.SetValue("DisplayName", "D300e Control");
                key.SetValue("DisplayVersion", "2.8.1");
                key.SetValue("InstallDate", "20240131");
            }
            // An uninstall entry with only a DisplayName. The Assert.Single on the packages below
            // shows it is not among the reported software.
            using (var key = Registry.LocalMachine.CreateSubKey(UNINSTALL + "OtherTool"))
            {
                key.SetValue("DisplayName", "Other Tool");
            }

            using (var host = new TestHost())
            {
                var source = Directory.CreateDirectory(Path.Combine(host.Root, "QC")).FullName;
                var archive = Path.Combine(host.Root, "Archive");
                File.WriteAllText(Path.Combine(source, "StatisticInfo_1.xml"), "<Statistic>1</Statistic>");
                // The archive folder is not created here; the File.Exists check below shows that
                // sending creates it.
                host.WriteEntry("QcDataRepository", typeof(IConfigurationManagementRepository),
                    new JObject { ["sourcePaths"] = new JArray(source), ["archivePath"] = archive }.ToString());

                var container = host.CreateClient(
                    "Garlario.IoT.Client.Common.RegistryWrapper",
                    "Garlario.IoT.Client.ConfigurationManagement",
                    "Garlario.IoT.Client.ConfigurationManagement.D300");

                // Of all the loaded assemblies, exactly one IClientModule is found, and it is
                // ConfigurationManagementModule.
                Assert.IsType<ConfigurationManagementModule>(Assert.Single(container.ResolveAll<IClientModule>()));

                var sent = host.Sent();
                // Sent drops the connection notice and everything from its own end marker onwards.
                // What remains is exactly the module's three messages, in this order.
                Assert.Equal(new[] { "Software", "QcData", "OsData" }, sent.Select(m => (string)m["MessageType"]));

                var package = Assert.Single(sent[0]["Payload"]["SoftwarePackages"]);
                Assert.Equal("D300e Control", (string)package["Name"]);
                Assert.Equal("2.8.1", (string)package["Version"]);
                // Mono's file-based registry gives key names back in lower case.
                Assert.Equal("{6A1F0C2E-5B7D-4C3A-9E8F-0123456789AB}", (string)package["ProductCode"], ignoreCase: true);
                // Besides sending it, the software list is also kept in the data store under the
                // name SoftwareInfo.
                Assert.True(host.DataStore.DoesNameExist("SoftwareInfo", typeof(IConfigurationManagementRepository)));

                // The QC file's text is sent unchanged as the payload, and the file ends up in the
                // archive.
                Assert.Equal("<Statistic>1</Statistic>", (string)sent[1]["Payload"]);
                Assert.True(File.Exists(Path.Combine(archive, "StatisticInfo_1.xml")));

                Assert.Equal("Windows 10 Enterprise", (string)sent[2]["Payload"]["OsData"]);
                Assert.Equal("22H2", (string)sent[2]["Payload"]["BuildVersion"]);
            }
        }

        [Fact]
        public void Os_data_sender_enqueues_nothing_when_the_registry_key_is_missing()
        {
            // Passing false means a missing key does not throw, so this works whether or not the
            // other test created the key.
            Registry.LocalMachine.DeleteSubKeyTree(CURRENT_VERSION, false);

            using (var host = new TestHost())
            {
                var container = host.CreateClient("Garlario.IoT.Client.Common.RegistryWrapper", "Garlario.IoT.Client.ConfigurationManagement");

                container.Resolve<IOperatingSystemDataSender>().SendOsDataToIoTHub();

                Assert.Empty(host.Sent());
            }
        }
    }
}
