extern alias updater;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using updater::Garlario.IoT.Client.Updater;
using Garlario.IoT.Client.Updater.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garlario.IoT.Client.Update.Tests
{
    public class UpdaterProgramTests
    {
        private static readonly string Updates = Path.Combine(UpdateTestHost.IoTClient, "Updates");

        private static readonly string QcDataFolder = Path.Combine(UpdateTestHost.DataStore,
            "IoT.Client.ConfigurationManagement.Contracts", "IConfigurationManagementRepository");

        private static readonly string UpdaterLog = Path.Combine(UpdateTestHost.DataStore, "Logs", "Garlario.IoT.Client.Updater.log");

        /// <summary>
        /// FixForVersion of each version fix, as the fixes declare it.
        /// </summary>
        private static readonly Dictionary<string, System.Version> FixVersions = new Dictionary<string, System.Version>
        {
            ["QcDataPathFix"] = new System.Version(2, 0), ["FluentHardwarePathFix"] = new System.Version(2, 0),
            ["VersionFixFrom24"] = new System.Version(2, 1, 2), ["VersionFixObfuscationSettingsRemovedByInstaller"] = new System.Version(2, 1, 3),
            ["CustomSslCertificateDefaultValueFix"] = new System.Version(2, 5, 1), ["CloudMessageOutBoxRepositoryFix"] = new System.Version(2, 5, 1),
            ["InvalidDefaultLogPathFix"] = new System.Version(2, 6), ["Sha512DefinitionFileFix"] = new System.Version(2, 6, 2),
            ["InstrumentRegistrationViaOrgManagementFix"] = new System.Version(2, 7, 5)
        };

        private static readonly string Configurations = Path.Combine(UpdateTestHost.IoTClient, "Configurations");

        private static string WriteFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static void WritePendingUpdate(params Package[] packages)
        {
            WriteFile(UpdateTestHost.PendingUpdatesFile,
                JsonConvert.SerializeObject(new UpdateInfo { Name = "IoT Client", Version = "2.8.0", Packages = packages }));
            WriteFile(Path.Combine(UpdateTestHost.DataStore, "IoT.Client.ConfigurationManagement", "NotificationMessageRepository", "NotificationMessages.json"),
                "[{\"Id\":\"msg-7\",\"Type\":\"UPDATE_SOFTWARE\",\"Payload\":{\"URL\":\"https://cloud.example/updates/IoTClient-2.8.0.zip\"}}]");
        }

        private static Package ProgramDataPackage(string name)
        {
            return new Package { Name = name, InstallPath = new[] { "Garlario", "IoT Client", name }, TargetPathType = TargetPathType.ProgramData };
        }

        /// <summary>
        /// Two version fixes that only move files: QcDataPathFix (2.0) moves the QC data paths aside,
        /// Sha512DefinitionFileFix (2.6.2) makes the SHA512 package definition the default one.
        /// (The fixes that set NTFS permissions fail under Mono and are undone.)
        /// </summary>
        private static void PrepareVersionFixes(string sha512DefinitionFolder)
        {
            // a registered client has its sign-in options; the org-management fix logs their domain
            WriteFile(Path.Combine(UpdateTestHost.DataStore, "IoT.Client.Common.Auth0", "IAuth0Options", "IAuth0Options"),
                "{\"Scheme\":\"https\",\"Domain\":\"login.example\",\"ClientId\":\"client\"}");
            WriteFile(Path.Combine(QcDataFolder, "QcDataRepository"), "qc paths");
            WriteFile(Path.Combine(sha512DefinitionFolder, "PackageDefinition_SHA512.xml"), "<PackageDefinition Hash=\"SHA512\" />");
        }

        private static void AssertStarted(string startedMarker, bool wasRunning, string output)
        {
            UpdateTestHost.WaitFor(() => File.Exists(startedMarker) || wasRunning, 5000);
            Assert.True(File.Exists(startedMarker) || wasRunning, output);
        }

        private static List<string> StatusMessages()
        {
            return JArray.Parse(File.ReadAllText(UpdateTestHost.StatusMessagesFile))
                .Select(m => (string)m["status"] + "|" + (string)m["id"]).ToList();
        }

        [Fact]
        public void Updater_applies_the_prepared_update_and_restarts_the_apps()
        {
            using (UpdateTestHost.SetPathsAside())
            using (var workingDirectory = new UpdaterWorkingDirectory())
            {
                var target = Path.Combine(UpdateTestHost.IoTClient, "ClientApp");
                WriteFile(Path.Combine(target, "Garlario.IoT.Client.EntryPoint.exe"), "version 2.7.0");
                WriteFile(Path.Combine(target, "Removed.dll"), "version 2.7.0");
                WriteFile(Path.Combine(Updates, "ClientApp", "Garlario.IoT.Client.EntryPoint.exe"), "version 2.8.0");
                WriteFile(Path.Combine(Updates, "Updater", "Garlario.IoT.Client.Updater.exe"), "updater 2.8.0");
                WriteFile(Path.Combine(Configurations, "PackageDefinition.xml"), "<old />");
                WritePendingUpdate(ProgramDataPackage("ClientApp"),
                    new Package { Name = "Updater", InstallPath = new[] { "Garlario", "IoT Client", "Updater" }, TargetPathType = TargetPathType.ProgramFiles });
                PrepareVersionFixes(Updates);
                var entryPointStarted = UpdateTestHost.CreateStartableApp(Path.Combine(workingDirectory.Folder, "Garlario", "IoT Client", "ClientApp"), "Garlario.IoT.Client.EntryPoint");
                var trayAgentStarted = UpdateTestHost.CreateStartableApp(Path.Combine(workingDirectory.Folder, "Garlario", "IoT Client", "TrayAgent"), "Garlario.IoT.Client.TrayAgent");
                var entryPointRunning = UpdateTestHost.IsRunning("Garlario.IoT.Client.EntryPoint");
                var trayAgentRunning = UpdateTestHost.IsRunning("Garlario.IoT.Client.TrayAgent");

                var (exitCode, output) = UpdateTestHost.RunUpdater(workingDirectory.Folder);

                Assert.True(exitCode == 0, output);
                Assert.Equal("version 2.8.0", File.ReadAllText(Path.Combine(target, "Garlario.IoT.Client.EntryPoint.exe")));
                Assert.False(File.Exists(Path.Combine(target, "Removed.dll")));
                var backups = Path.Combine(UpdateTestHost.IoTClient, "Backups");
                Assert.Equal("version 2.7.0", File.ReadAllText(Path.Combine(backups, "ClientApp", "Removed.dll")));
                Assert.True(File.Exists(Path.Combine(backups, "Configurations.zip")));
                // the new definition was moved to the configurations before the version fixes made it the default
                Assert.Equal("<PackageDefinition Hash=\"SHA512\" />", File.ReadAllText(Path.Combine(Configurations, "PackageDefinition.xml")));
                Assert.True(File.Exists(Path.Combine(QcDataFolder, "Backup_QcDataRepository")));
                Assert.Equal("msg-7", File.ReadAllText(Path.Combine(Updates, "Updater_ReadyForUpdate.txt")));
                Assert.Equal(new[] { "Backup Successfully|msg-7", "Completed|msg-7" }, StatusMessages());
                // the updater package is still to be applied, silently
                Assert.False(JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(UpdateTestHost.PendingUpdatesFile)).ShowNotification);
                Assert.False(Directory.Exists(Path.Combine(Updates, "ClientApp")));
                Assert.True(Directory.Exists(Path.Combine(Updates, "Updater")));
                AssertStarted(entryPointStarted, entryPointRunning, output);
                AssertStarted(trayAgentStarted, trayAgentRunning, output);
            }
        }

        /// <summary>
        /// A package whose files are missing from the updates folder fails the update after the
        /// packages before it were replaced; the backup brings those back. The program then shows
        /// the WPF failure dialog, which does not load under Mono, so the steps are run as
        /// Program.RunUpdates runs them, up to that point.
        /// </summary>
        [Fact]
        public void Failed_update_restores_the_backup()
        {
            using (UpdateTestHost.SetPathsAside())
            using (var dataStore = new TempDataStoreConfiguration())
            using (var container = UpdateTestHost.CreateContainer(dataStore, "Garlario.IoT.Client.CloudConnection.Common"))
            {
                var clientApp = WriteFile(Path.Combine(UpdateTestHost.IoTClient, "ClientApp", "Garlario.IoT.Client.EntryPoint.exe"), "version 2.7.0");
                var trayAgent = WriteFile(Path.Combine(UpdateTestHost.IoTClient, "TrayAgent", "Garlario.IoT.Client.TrayAgent.exe"), "version 2.7.0");
                WriteFile(Path.Combine(Updates, "ClientApp", "Garlario.IoT.Client.EntryPoint.exe"), "version 2.8.0");
                var definition = WriteFile(Path.Combine(Configurations, "PackageDefinition.xml"), "<old />");
                WriteFile(UpdateTestHost.PendingUpdatesFile,
                    JsonConvert.SerializeObject(new UpdateInfo { Packages = new[] { ProgramDataPackage("ClientApp"), ProgramDataPackage("TrayAgent") } }));
                var loggingChannelFactory = container.Resolve<ILoggingChannelFactory>();
                var updateManager = new UpdateManager(loggingChannelFactory, container.Resolve<IZipFileUtility>(), new FileProcessor(loggingChannelFactory));

                Assert.True(updateManager.AreTherePendingUpdates());
                Assert.True(updateManager.IsReadyForUpdate());
                Assert.True(updateManager.Backup());
                Assert.False(updateManager.ApplyUpdate());

                Assert.Equal("version 2.7.0", File.ReadAllText(clientApp));
                Assert.Equal("version 2.7.0", File.ReadAllText(trayAgent));
                Assert.Equal("<old />", File.ReadAllText(definition));
                Assert.Equal("Previous version restored", updateManager.StatusMessages.Last().Message);
            }
        }

        [Fact]
        public void Versionfix_argument_runs_the_matching_version_fixes_in_version_order()
        {
            using (UpdateTestHost.SetPathsAside())
            using (var workingDirectory = new UpdaterWorkingDirectory())
            {
                PrepareVersionFixes(Configurations);
                Directory.CreateDirectory(Path.Combine(UpdateTestHost.Garlario, "IoT Client_Backup"));

                var (exitCode, output) = UpdateTestHost.RunUpdater(workingDirectory.Folder, "versionfix");

                Assert.True(exitCode == 0, output);
                var executed = output.Split('\n').Where(l => l.StartsWith("Executing the version fix"))
                    .Select(l => l.Trim().Split('.').Last()).ToList();
                Assert.Contains("QcDataPathFix", executed);
                Assert.Contains("Sha512DefinitionFileFix", executed);
                Assert.Equal(executed.OrderBy(f => FixVersions[f]), executed);
                // every version fix of the Updater was found in its container
                var fixCount = typeof(UpdateManager).Assembly.GetTypes()
                    .Count(t => !t.IsAbstract && typeof(updater::Garlario.IoT.Client.Updater.Versions.IVersionFix).IsAssignableFrom(t));
                Assert.Contains($"There are {fixCount} version fixes", File.ReadAllLines(UpdaterLog).Last(l => l.Contains("version fixes")));
                Assert.Equal("qc paths", File.ReadAllText(Path.Combine(QcDataFolder, "Backup_QcDataRepository")));
                Assert.False(File.Exists(Path.Combine(QcDataFolder, "QcDataRepository")));
                Assert.Equal("<PackageDefinition Hash=\"SHA512\" />", File.ReadAllText(Path.Combine(Configurations, "PackageDefinition.xml")));
                Assert.Equal("Successful", File.ReadAllText(Path.Combine(UpdateTestHost.Garlario, "IoT Client_Backup", "VersionFixed.txt")));
            }
        }

        [Fact]
        public void Versionfix_argument_does_not_report_success_when_a_fix_fails()
        {
            using (UpdateTestHost.SetPathsAside())
            using (var workingDirectory = new UpdaterWorkingDirectory())
            {
                PrepareVersionFixes(Configurations);
                // a folder where QcDataPathFix copies its backup file makes that fix return false
                // (Mono copies into a folder by the file's name, so that name is a folder too)
                Directory.CreateDirectory(Path.Combine(QcDataFolder, "Backup_QcDataRepository", "QcDataRepository"));
                Directory.CreateDirectory(Path.Combine(UpdateTestHost.Garlario, "IoT Client_Backup"));

                var (exitCode, output) = UpdateTestHost.RunUpdater(workingDirectory.Folder, "versionfix");

                Assert.True(exitCode == 0, output);
                Assert.Equal("qc paths", File.ReadAllText(Path.Combine(QcDataFolder, "QcDataRepository")));
                Assert.False(File.Exists(Path.Combine(UpdateTestHost.Garlario, "IoT Client_Backup", "VersionFixed.txt")), output);
            }
        }

        [Fact]
        public void Versionfix_argument_undoes_the_obfuscation_fix_around_settings_already_in_place()
        {
            using (UpdateTestHost.SetPathsAside())
            using (var workingDirectory = new UpdaterWorkingDirectory())
            {
                // the fix keeps the settings in place; setting their permissions fails under Mono,
                // so the fix is undone
                WriteFile(Path.Combine(UpdateTestHost.Garlario, "DataStore_Backup", "IoT-Client", "IoT.Client.Parser.Contracts", "IObfuscationConfiguration", "IObfuscationConfiguration"), "backup");
                var settings = WriteFile(Path.Combine(UpdateTestHost.DataStore, "IoT.Client.Parser.Contracts", "IObfuscationConfiguration", "IObfuscationConfiguration"), "current");
                Directory.CreateDirectory(Path.Combine(UpdateTestHost.Garlario, "IoT Client_Backup"));

                var (exitCode, output) = UpdateTestHost.RunUpdater(workingDirectory.Folder, "versionfix");

                Assert.True(exitCode == 0, output);
                Assert.Equal("current", File.ReadAllText(settings));
                Assert.DoesNotContain("Cannot undo failed fix", File.ReadAllText(UpdaterLog));
            }
        }

        [Fact]
        public void Updateupdaterappfolder_argument_replaces_the_updater_and_marks_it_completed()
        {
            using (UpdateTestHost.SetPathsAside())
            using (var workingDirectory = new UpdaterWorkingDirectory())
            {
                // Program Files is empty under Mono, so the installed updater folder is the relative
                // Windows path below the working directory (Mono maps it when the folder exists)
                var installed = Directory.CreateDirectory(Path.Combine(workingDirectory.Folder, "Garlario", "IoT Client", "Updater")).FullName;
                WriteFile(Path.Combine(Updates, "Updater", "Garlario.IoT.Client.Updater.exe"), "updater 2.8.0");
                WriteFile(Path.Combine(Updates, "Updater_ReadyForUpdate.txt"), "msg-9");
                WritePendingUpdate(new Package { Name = "Updater", InstallPath = new[] { "Garlario", "IoT Client", "Updater" }, TargetPathType = TargetPathType.ProgramFiles });
                var entryPointStarted = UpdateTestHost.CreateStartableApp(Path.Combine(workingDirectory.Folder, "Garlario", "IoT Client", "ClientApp"), "Garlario.IoT.Client.EntryPoint");
                var trayAgentStarted = UpdateTestHost.CreateStartableApp(Path.Combine(workingDirectory.Folder, "Garlario", "IoT Client", "TrayAgent"), "Garlario.IoT.Client.TrayAgent");
                var entryPointRunning = UpdateTestHost.IsRunning("Garlario.IoT.Client.EntryPoint");
                var trayAgentRunning = UpdateTestHost.IsRunning("Garlario.IoT.Client.TrayAgent");

                var (exitCode, output) = UpdateTestHost.RunUpdater(workingDirectory.Folder, "updateupdaterappfolder");

                Assert.True(exitCode == 0, output);
                Assert.Equal("updater 2.8.0", File.ReadAllText(Path.Combine(installed, "Garlario.IoT.Client.Updater.exe")));
                Assert.False(File.Exists(Path.Combine(Updates, "Updater_ReadyForUpdate.txt")));
                Assert.Equal("msg-9", File.ReadAllText(Path.Combine(Updates, "Updater_UpdateCompleted.txt")));
                Assert.False(File.Exists(UpdateTestHost.PendingUpdatesFile));
                Assert.Equal("Completed|msg-9", StatusMessages().Last());
                AssertStarted(entryPointStarted, entryPointRunning, output);
                AssertStarted(trayAgentStarted, trayAgentRunning, output);
            }
        }
    }
}
