/*
 * Tests the client's entry point and host from the outside. The private static methods of the
 * entry-point Program type are reached through reflection by CallProgram. Each test wraps its work
 * in ClientFolders, so the client's data store and client folder are set aside for its span. The
 * static constructor points Mono's file registry at a temp folder before any test reads it. One
 * test runs the example executable in a pseudo-terminal, together with an IC server that the
 * client launches and a folder-based hub, and stops it with Ctrl+C. Another test builds a MEF
 * container from a modules folder copied out of the build output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.Common.IntegrityCheckService;
using Garlario.IoT.Client.IC.Manager;
using Garlario.IoT.Client.IC.Tests;
using Garlario.IoT.Client.Common.Configuration;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Microsoft.Win32;
using Xunit;

namespace Garlario.IoT.Client.Host.Tests
{
    using Bootstrapper = Garlario.IoT.Client.Bootstrapper.Bootstrapper;

    public class HostTests
    {
        /// <summary>
        /// Passing true makes a missing entry-point type throw while the class is initialised,
        /// instead of leaving Program null for every later reflection call.
        /// </summary>
        private static readonly Type Program = Type.GetType("Garlario.IoT.Client.EntryPoint.Program, Garlario.IoT.Client.EntryPoint", true);

        /// <summary>
        /// 034 reads HKLM for the UAC setting; Mono's file registry is pointed at a temp folder before
        /// anything in this process reads it.
        /// </summary>
        private static readonly string RegistryFolder = Path.Combine(Path.GetTempPath(), "HostTests-registry-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once, before the first test of the class. Registry is first used inside tests, so
        /// setting the variable here comes before any registry read in this process.
        /// </summary>
        static HostTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
        }

        private static object CallProgram(string method)
        {
            try
            {
                // Only parameterless static methods can be called this way, because Invoke
                // receives null for both the target and the arguments.
                return Program.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever the invoked method throws in
                // TargetInvocationException. Rethrowing the inner exception lets callers and
                // Assert.Throws see Program's own exception type.
                throw e.InnerException;
            }
        }

        [Fact]
        public void IsRegisteredReadsTheConnectionSettingsTheRepositoryStores()
        {
            using (new ClientFolders())
            {
                // The folders have just been set aside, so no connection settings are stored yet
                // and the client must not count as registered.
                Assert.False((bool)CallProgram("IsRegistered"));

                // Changes go through the repository resolved from the client's factory, and
                // TrySaveChanges writes them out before IsRegistered is asked.
                var settings = InstanceFactory.Instance().Get<IConnectionSettingsRepository>();
                settings.Data.AppKey = null;
                settings.Data.OrgManagementInstrumentConnectionString = null;
                Assert.True(settings.TrySaveChanges());
                Assert.False((bool)CallProgram("IsRegistered"));

                // A connection string with no app key is enough to count as registered.
                settings.Data.OrgManagementInstrumentConnectionString = "HostName=hub;DeviceId=D300-1234.8;SharedAccessKey=a2V5";
                Assert.True(settings.TrySaveChanges());
                Assert.True((bool)CallProgram("IsRegistered"));

                settings.Data.OrgManagementInstrumentConnectionString = null;
                // The reverse case: an app key with no connection string also counts as
                // registered. Only both being null reads as unregistered.
                settings.Data.AppKey = "app-key";
                Assert.True(settings.TrySaveChanges());
                Assert.True((bool)CallProgram("IsRegistered"));
            }
        }

        [Fact]
        public void PlatformSetupRefusesADefinitionNotSignedByTheMakerAndRunsEverySetupService()
        {
            using (new ClientFolders())
            using (var key = new RSACryptoServiceProvider(2048))
            using (var console = new StringWriter())
            {
                // ModuleTemp holds a valid new RuleSet and Active holds a corrupt one. If setup
                // copied the files across, the Active file would change, so its unchanged content
                // is what proves the copy was refused.
                var active = Path.Combine(ClientFolders.ClientFolder, "Modules", "Active");
                var moduleTemp = Path.Combine(ClientFolders.ClientFolder, "Modules", "ModuleTemp");
                Directory.CreateDirectory(moduleTemp);
                Directory.CreateDirectory(active);
                File.WriteAllText(Path.Combine(moduleTemp, "RuleSet.xml"), "<RuleSet version=\"2\" />");
                File.WriteAllText(Path.Combine(active, "RuleSet.xml"), "<RuleSet version=\"corrupt");
                // The hashes are those of ModuleTemp; only the signature is not the maker's.
                Definition.Write(Path.Combine(ClientFolders.ClientFolder, "Configurations", "PackageDefinition.xml"), key, moduleTemp, "RuleSet.xml");
                // Under Mono this key is written into the temp registry folder chosen in the
                // static constructor, not into a machine-wide registry.
                using (var system = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System"))
                {
                    // UAC disabled: the setup path goes on instead of relaunching through explorer.exe.
                    system.SetValue("EnableLUA", 0);
                }

                // SetupPlatform reads Program's static _bootstrapper, so the test injects its own
                // instance. The finally block resets the field to null so later tests do not
                // inherit it.
                var bootstrapper = new Bootstrapper();
                Program.GetField("_bootstrapper", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, bootstrapper);
                // The console is captured so the "not valid" message can be asserted. The original
                // writer is kept so the finally block can restore it even if an assertion fails.
                var standardOutput = Console.Out;
                Console.SetOut(console);
                try
                {
                    CallProgram("SetupPlatform");

                    // The Active file is unchanged and no second file was added, so nothing from
                    // ModuleTemp was copied.
                    Assert.Equal("<RuleSet version=\"corrupt", File.ReadAllText(Path.Combine(active, "RuleSet.xml")));
                    Assert.Single(Directory.GetFiles(active));
                    Assert.Contains("PackageDefinition.xml is not valid", console.ToString());
                    // The failed check is also written to the log files under the data store's
                    // Logs folder. All log files are read and joined, so the message may be in any
                    // of them.
                    Assert.Contains("Integrity check for the platform setup failed", string.Concat(Directory.GetFiles(Path.Combine(ClientFolders.DataStoreFolder, "Logs")).Select(File.ReadAllText)));
                    // Both setup services ran even though FailingSetupService throws. Sorting by
                    // name makes the check independent of resolution order. Runs is static and
                    // never cleared, so this assumes no other test in the process records runs.
                    Assert.Equal(new[] { typeof(FailingSetupService), typeof(RecordingSetupService) }, SetupRuns.Runs.OrderBy(t => t.Name));
                    // Removing ModuleTemp ends the setup; the next start runs normally.
                    Assert.False(Directory.Exists(moduleTemp));

                    // A process that exits after the setup disposes a bootstrapper that never started.
                    bootstrapper.Dispose();
                }
                finally
                {
                    // Cleanup undoes every global change: the console writer, the injected
                    // bootstrapper, the registry key and the registry folder.
                    Console.SetOut(standardOutput);
                    Program.GetField("_bootstrapper", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    Registry.LocalMachine.DeleteSubKeyTree("Software");
                    if (Directory.Exists(RegistryFolder))
                    {
                        Directory.Delete(RegistryFolder, true);
                    }
                }
            }
        }

        [Fact]
        public void IntegrityCheckFailsForAlteredUnlistedAndUnsignedFiles()
        {
            using (var folders = new ClientFolders())
            using (var key = new RSACryptoServiceProvider(2048))
            {
                var pending = Path.Combine(folders.Temp, "Pending");
                Directory.CreateDirectory(pending);
                var definition = Path.Combine(pending, "ParserParametersDefinition.xml");
                File.WriteAllText(Path.Combine(pending, "a.xml"), "a");
                File.WriteAllText(Path.Combine(pending, "b.xml"), "b");
                // The definition lists a.xml and b.xml, signed with a fresh key. The first check
                // below passes because every listed hash matches and no extra file is present.
                Definition.Write(definition, key, pending, "a.xml", "b.xml");

                // The definition file itself lies in the checked folder, as in 053's call.
                IntegrityChecker.CheckIntegrity(definition, key.ToXmlString(false), pending, new[] { pending });

                // Here b.xml is altered and c.xml is added without being listed. The failure names
                // exactly these two, so neither a.xml nor the definition file in the same folder
                // is reported.
                File.WriteAllText(Path.Combine(pending, "b.xml"), "B");
                File.WriteAllText(Path.Combine(pending, "c.xml"), "c");
                var failed = Assert.Throws<IntegrityCheckFailedException>(() =>
                    IntegrityChecker.CheckIntegrity(definition, key.ToXmlString(false), pending, new[] { pending }));
                Assert.Equal(new[] { "b.xml", "c.xml" }, failed.Files.OrderBy(f => f));

                // The rewritten definition has no Signature attribute. The check fails without
                // naming any file, which keeps a signature failure apart from a file mismatch.
                File.WriteAllText(definition, "<Definition><File Path=\"a.xml\" Hash=\"\" /></Definition>");
                failed = Assert.Throws<IntegrityCheckFailedException>(() =>
                    IntegrityChecker.CheckIntegrity(definition, key.ToXmlString(false), pending, new[] { pending }));
                Assert.Empty(failed.Files);
            }
        }

        [Fact]
        public void ExampleStartsTheClientModulesAndCtrlCStopsThem()
        {
            using (var folders = new ClientFolders())
            {
                // Registered against the hub stand-in (a folder per hub and device).
                var hubRoot = Path.Combine(folders.Temp, "hub");
                // The host name and device id of this connection string name the folders under
                // hubRoot where sent messages appear (deviceFolder). The serial number 4711
                // matches the suffix of the pipe name the test opens later.
                var settings = InstanceFactory.Instance().Get<IConnectionSettingsRepository>();
                settings.Data.OrgManagementInstrumentConnectionString = "HostName=test-hub.example;DeviceId=D300-4711.8;SharedAccessKey=c3WfihRoqH8sn6F0";
                settings.Data.SerialNumber = "4711";
                Assert.True(settings.TrySaveChanges());
                var deviceFolder = Path.Combine(hubRoot, "test-hub.example", "D300-4711.8");

                // The IC server stand-in: IcManager starts "%ProgramFiles(x86)%\...\Garlario.IoT.Client.IC.Server.exe",
                // and Mono gives %ProgramFiles(x86)% as "" (the working folder).
                var icAddress = IcServer.FreeLoopbackAddress();
                using (var writer = new StreamWriter(InstanceFactory.Instance().Get<IDataStore>().OpenToWrite(nameof(RemoteDeploymentClientConfiguration), typeof(RemoteDeploymentClientConfiguration))))
                {
                    writer.Write($"{{ \"ServerAddress\": \"{icAddress}\" }}");
                }

                // installRoot becomes the example's working folder. Because the install path
                // resolves relative to it, the InterprocessCommunicationServer symlink makes
                // IcManager find the built IC server output. WaitForExit ensures the link exists
                // before the example starts.
                var installRoot = Path.Combine(folders.Temp, "ProgramFilesX86");
                Directory.CreateDirectory(Path.Combine(installRoot, "Garlario", "IoT Client"));
                Process.Start("ln", $"-s \"{IcServer.OutputDirectory}\" \"{Path.Combine(installRoot, "Garlario", "IoT Client", "InterprocessCommunicationServer")}\"").WaitForExit();

                // Mono handles Ctrl+C only on a terminal: script gives the example one.
                var startInfo = new ProcessStartInfo("script", $"-qfc \"mono '{ExampleExe}'\" /dev/null")
                {
                    UseShellExecute = false,
                    WorkingDirectory = installRoot,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                // MONO_IOMAP=all lets Mono resolve Windows-style paths, such as backslashes and
                // differing case, on this file system.
                startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
                startInfo.EnvironmentVariables["GARLARIO_IOTHUB_ROOT"] = hubRoot;
                // Removing the variable means the example does not use this test process's temp
                // registry folder.
                startInfo.EnvironmentVariables.Remove("MONO_REGISTRY_PATH");
                // The output and error handlers run on other threads, so every access to the
                // builder takes its lock.
                var output = new StringBuilder();
                var log = Path.Combine(ClientFolders.DataStoreFolder, "Logs", "Garlario.IoT.Client.Host.Example.log");
                using (var example = Process.Start(startInfo))
                {
                    example.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
                    example.ErrorDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
                    example.BeginOutputReadLine();
                    example.BeginErrorReadLine();
                    try
                    {
                        // If startup times out, the failure message carries whether the process
                        // exited, everything it printed, and the log file if one exists.
                        Assert.True(ClientFolders.WaitFor(() => { lock (output) { return output.ToString().Contains("IoT Client started"); } }), example.HasExited + " " + output + (File.Exists(log) ? File.ReadAllText(log) : ""));
                        var started = File.ReadAllText(log);
                        Assert.True(started.Contains("ConfigurationManagement.ConfigurationManagementModule started"), started);
                        Assert.True(started.Contains("UpdateModule.UpdateModule started"), started);
                        Assert.True(started.Contains("LiveData.Core.LiveDataModule started"), started);
                        Assert.True(started.Contains("IC.Manager.IcManager started"), started);
                        Assert.True(started.Contains("Parser.ParserModule started"), started);
                        // WcfModule cannot start its proxy here; the other modules start regardless.
                        Assert.True(started.Contains("LiveData.Wcf.WcfModule"), started);

                        // Configuration data reaches the hub.
                        Assert.True(ClientFolders.WaitFor(() => SentMessages(deviceFolder).Any(m => m.Contains("\"Software\""))));

                        // The pipe reader listens on the instrument's pipe and the line ends on the hub.
                        using (var pipe = new NamedPipeServerStream("TELDARA_4711", PipeDirection.Out))
                        {
                            // Blocks until the client's pipe reader connects as a client of this
                            // pipe. The using block closes the pipe once the line is written.
                            pipe.WaitForConnection();
                            var line = Encoding.UTF8.GetBytes("Alias:Bench 3b");
                            pipe.Write(line, 0, line.Length);
                        }

                        Assert.True(ClientFolders.WaitFor(() => SentMessages(deviceFolder).Any(m => m.Contains("Bench 3b"))));

                        // The IC client has its streams open on the IC server that IcManager started.
                        Assert.True(ClientFolders.WaitFor(() => OpenStreams(icAddress) > 0));

                        // Character 0x03 is Ctrl+C. Written to the pseudo-terminal's input, it is
                        // turned into an interrupt signal for the foreground process, which is how
                        // Mono sees it.
                        example.StandardInput.Write("\u0003");
                        example.StandardInput.Flush();
                        Assert.True(example.WaitForExit(60000));
                    }
                    finally
                    {
                        // If the example is still running, for instance because an assertion
                        // failed, its whole process tree is killed. That way script, the example
                        // and the IC server do not outlive the test.
                        if (!example.HasExited)
                        {
                            KillTree(example.Id);
                            example.WaitForExit(10000);
                        }
                    }
                }

                // The log is read only after the process has ended, so the stop entries written
                // during shutdown are included.
                var stopped = File.ReadAllText(log);
                Assert.Contains("IoT Client stopped.", output.ToString());
                foreach (var module in new[] { "ConfigurationManagementModule", "UpdateModule", "LiveDataModule", "IcManager", "ParserModule" })
                {
                    Assert.Contains($".{module} stopped", stopped);
                }

                // IcManager's Dispose ends the IC server.
                Assert.True(ClientFolders.WaitFor(() => OpenStreams(icAddress) < 0, 20));
            }
        }

        [Fact]
        public void ModulesFolderWithThePipeReaderLeavesTheWcfReaderAndPipeWriterOut()
        {
            using (var folders = new ClientFolders())
            {
                var modules = Path.Combine(folders.Temp, "Active");
                Directory.CreateDirectory(modules);
                // Each entry is "folder pattern|assembly file". The pattern must match exactly one
                // folder under the repository root, and the newest build of the file anywhere
                // under that folder's bin is copied.
                foreach (var module in new[] { "038_*|Garlario.IoT.Client.LiveData.FeedHandler.dll", "039_*|Garlario.IoT.Client.LiveData.PipeReader.dll", "043_*|Garlario.IoT.Client.LiveData.WcfReader.dll", "061_*|Garlario.MAP.LiveData.dll" })
                {
                    var parts = module.Split('|');
                    var bin = Path.Combine(Directory.GetDirectories(ClientFolders.RepositoryRoot, parts[0]).Single(), "bin");
                    var file = Directory.GetFiles(bin, parts[1], SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
                    File.Copy(file, Path.Combine(modules, parts[1]));
                }

                // The container is created before the registrations. The later asserts show that
                // registrations made afterwards still resolve through it.
                var registry = new MefRegistry();
                using (var container = registry.CreateContainer())
                {
                    registry.RegisterAssembly(typeof(LoggingConfiguration).Assembly);
                    registry.RegisterInstance<IDataStoreConfiguration>(new IoTClientDataStoreConfiguration());
                    registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
                    // The feed handlers send through 016's IoTHub, joined as the client joins it.
                    foreach (var assembly in new[] { "CloudConnection.Common", "CloudConnection.IoTHub", "CloudConnection.MessageHandlers", "ConfigurationManagement", "PipeService" })
                    {
                        registry.RegisterAssembly(Assembly.Load("Garlario.IoT.Client." + assembly));
                    }

                    // The modules folder scan of the client's InstanceFactory (026, aggregated).
                    ModuleRegistryExtensions.RegisterDirectory(registry, modules, "Garlario.*.dll");

                    // Exactly one feed reader is registered, and it is the PipeReader, so the
                    // copied WcfReader assembly registers none.
                    Assert.Equal("PipeReader", container.ResolveAll<IFeedReader>().Single().GetType().Name);
                    Assert.Equal("SystemStatusFeedHandler", container.ResolveAll<ISystemStatusFeed>().Single().GetType().Name);
                    // The copied MAP.LiveData assembly is never loaded into this AppDomain by the
                    // scan.
                    Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "Garlario.MAP.LiveData");
                }
            }
        }

        /// <summary>
        /// Ends a process started here with its children (script, the example, the IC server).
        /// </summary>
        private static void KillTree(int id)
        {
            // "ps -o pid= --ppid" prints the ids of direct children with no header line. Children
            // are killed before their parent: once the parent is gone they would be re-parented
            // and no longer found by --ppid.
            var ps = Process.Start(new ProcessStartInfo("ps", $"-o pid= --ppid {id}") { UseShellExecute = false, RedirectStandardOutput = true });
            var children = ps.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            ps.WaitForExit();
            foreach (var child in children)
            {
                KillTree(int.Parse(child.Trim()));
            }

            try
            {
                // The process may already have ended between listing and killing, and
                // GetProcessById or Kill then throws. That exception is ignored.
                Process.GetProcessById(id).Kill();
            }
            catch (Exception)
            {
                // already ended
            }
        }

        /// <summary>
        /// Picks the newest build of the example executable under bin, across every configuration
        /// folder. First throws if it has not been built.
        /// </summary>
        private static string ExampleExe => Directory.GetFiles(Path.Combine(ClientFolders.RepositoryRoot, "examples", "Garlario.IoT.Client.Host.Example", "bin"), "Garlario.IoT.Client.Host.Example.exe", SearchOption.AllDirectories)
            .OrderByDescending(File.GetLastWriteTimeUtc).First();

        private static string[] SentMessages(string deviceFolder)
        {
            var sent = Path.Combine(deviceFolder, "sent");
            // Returns an empty array until the hub folder has received its first message, so
            // WaitFor simply keeps polling.
            return Directory.Exists(sent) ? Directory.GetFiles(sent, "*.json").Select(File.ReadAllText).ToArray() : new string[0];
        }

        /// <summary>
        /// Client streams open on the IC server stand-in (its tester endpoint), -1 when it does not answer.
        /// </summary>
        private static int OpenStreams(Uri icAddress)
        {
            try
            {
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {
                    // The tester endpoint replies with a count as plain text. A refused
                    // connection, a timeout or an unparsable body all end in the catch and give
                    // -1.
                    var response = http.PostAsync(new Uri(icAddress, "/tester/feature?enable=true"), new StringContent("")).Result;
                    return int.Parse(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
