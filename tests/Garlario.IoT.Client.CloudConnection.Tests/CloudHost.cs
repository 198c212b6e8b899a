using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Garlario.IoT.Client.IC.Tests;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Google.Protobuf;
using InterProcessCommunicator.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garlario.IoT.Client.CloudConnection.Tests
{
    internal class TestDataStoreConfiguration : IDataStoreConfiguration
    {
        public string ApplicationName => "IoT-Client";
        public string BaseDirectory { get; set; }
    }

    /// <summary>
    /// The client keeps its files under %ProgramData% (on Mono /usr/share) at fixed places: the data
    /// store entries of the cloud connection and the parts it uses, AlternateSettings.json and the
    /// download folder. The host moves those it uses aside and puts them back at the end. The hub
    /// stand-in and the cloud stand-in server keep their files in a temp folder.
    /// </summary>
    internal sealed class CloudHost : IDisposable
    {
        public const string HubName = "test-hub.example";
        public const string DeviceId = "D300-1234.8";

        private static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private readonly PathsSetAside _usedPaths = new PathsSetAside(UsedPaths);
        private readonly List<IContainer> _containers = new List<IContainer>();
        private Process _cloud;

        public CloudHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "CloudTests-" + Guid.NewGuid().ToString("N"));
            HubRoot = Path.Combine(Root, "hub");
            Directory.CreateDirectory(HubRoot);
            Environment.SetEnvironmentVariable("GARLARIO_IOTHUB_ROOT", HubRoot);
        }

        public static string DataStoreFolder => Path.Combine(ProgramData, "Garlario", "DataStore", "IoT-Client");

        public static string ClientFolder => Path.Combine(ProgramData, "Garlario", "IoT Client");

        private static IEnumerable<string> UsedPaths => new[]
        {
            Path.Combine(DataStoreFolder, "IoT.Client.CloudConnection.Contracts"),
            Path.Combine(DataStoreFolder, "IoT.Client.CloudConnection.MessageHandlers"),
            Path.Combine(DataStoreFolder, "IoT.Client.CloudConnection.RemoteDeployment.Repositories"),
            Path.Combine(DataStoreFolder, "IoT.Client.IC.Manager"),
            Path.Combine(DataStoreFolder, "IoT.Client.ConfigurationManagement.Contracts"),
            Path.Combine(DataStoreFolder, "IoT.Client.ConfigurationManagement.Contracts.Models"),
            Path.Combine(DataStoreFolder, "IoT.Client.Parser.Contracts"),
            Path.Combine(ClientFolder, "AlternateSettings.json"),
            Path.Combine(ClientFolder, "Remote Deployment"),
            Path.Combine(DataStoreFolder, "Logs", typeof(CloudHost).Assembly.GetName().Name + ".log")
        };

        public string Root { get; }

        public string HubRoot { get; }

        public string DeviceFolder => Path.Combine(HubRoot, HubName, DeviceId);

        public string CloudAddress { get; private set; }

        public IcServer IcServer { get; private set; }

        /// <summary>
        /// A container built as the host builds it: configuration instances, the parts the cloud
        /// modules take from other folders (configuration management, notification pipe, parser
        /// settings, the IC client), then the cloud assemblies given. A null base directory is the
        /// client's own data store location.
        /// </summary>
        public IContainer CreateContainer(string dataStoreBaseDirectory, params string[] assemblyNames)
        {
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(new TestDataStoreConfiguration { BaseDirectory = dataStoreBaseDirectory });
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterAssembly(typeof(FileDataStore).Assembly);
            foreach (var assemblyName in new[] { "Garlario.IoT.Client.ConfigurationManagement", "Garlario.IoT.Client.PipeService", "Garlario.IoT.Client.Parser", "Garlario.IoT.Client.IC.Manager", "Garlario.IoT.Client.IC.RemoteDeployment" }.Concat(assemblyNames))
            {
                registry.RegisterAssembly(Assembly.Load(assemblyName));
            }

            var container = registry.CreateContainer();
            _containers.Add(container);
            return container;
        }

        /// <summary>
        /// Starts the IC server stand-in at the address the IC client reads from 035's stored
        /// RemoteDeploymentClientConfiguration.
        /// </summary>
        public IcServer StartIcServer()
        {
            IcServer = IcServer.Start(IcServer.FreeLoopbackAddress());
            var folder = Path.Combine(DataStoreFolder, "IoT.Client.IC.Manager", "RemoteDeploymentClientConfiguration");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "RemoteDeploymentClientConfiguration"), JsonConvert.SerializeObject(new { ServerAddress = IcServer.Address }));
            return IcServer;
        }

        /// <summary>
        /// The statuses of a package that the IC server received, in order.
        /// </summary>
        public StatusType[] PackageStatuses(string packageId)
        {
            return JArray.Parse(IcServer.PackageStatuses()).Select(p => JsonParser.Default.Parse<RemoteDeploymentPackage>(p.ToString()))
                .Where(p => p.PackageId == packageId).Select(p => p.PackageStatus.Name).ToArray();
        }

        /// <summary>
        /// Starts the cloud stand-in server on a free loopback port; its root is the hub root.
        /// </summary>
        public string StartCloud()
        {
            var dll = FindCloudStandIn();
            var startInfo = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:0 --root \"{HubRoot}\" --hub {HubName}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            _cloud = Process.Start(startInfo);
            var end = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < end)
            {
                var line = _cloud.StandardOutput.ReadLine();
                if (line == null)
                {
                    break;
                }

                if (line.StartsWith("Listening on http://", StringComparison.Ordinal))
                {
                    CloudAddress = line.Substring("Listening on http://".Length).TrimEnd('/');
                    return CloudAddress;
                }
            }

            throw new InvalidOperationException("Cloud stand-in did not start: " + _cloud.StandardError.ReadToEnd());
        }

        public void WriteAlternateSettings(Dictionary<string, string> settings)
        {
            Directory.CreateDirectory(ClientFolder);
            File.WriteAllText(Path.Combine(ClientFolder, "AlternateSettings.json"), JsonConvert.SerializeObject(settings));
        }

        public void DropIntoInbox(string name, string message)
        {
            var inbox = Path.Combine(DeviceFolder, "inbox");
            Directory.CreateDirectory(inbox);
            File.WriteAllText(Path.Combine(inbox, name + ".tmp"), message);
            File.Move(Path.Combine(inbox, name + ".tmp"), Path.Combine(inbox, name));
        }

        public IEnumerable<string> SentMessages()
        {
            var sent = Path.Combine(DeviceFolder, "sent");
            return Directory.Exists(sent)
                ? Directory.GetFiles(sent, "*.json").OrderBy(x => x, StringComparer.Ordinal).Select(File.ReadAllText).ToList()
                : new List<string>();
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                if (condition())
                {
                    return true;
                }

                Thread.Sleep(100);
            }

            return condition();
        }

        public void Dispose()
        {
            foreach (var container in _containers)
            {
                container.Dispose();
            }

            IcServer?.Dispose();
            if (_cloud != null && !_cloud.HasExited)
            {
                _cloud.Kill();
                _cloud.WaitForExit(5000);
            }

            _usedPaths.Dispose();

            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        private static string FindCloudStandIn()
        {
            var directory = new DirectoryInfo(Path.GetDirectoryName(typeof(CloudHost).Assembly.Location));
            while (directory != null && !Directory.Exists(Path.Combine(directory.FullName, "stubs", "CloudStandIn")))
            {
                directory = directory.Parent;
            }

            var bin = Path.Combine(directory?.FullName ?? ".", "stubs", "CloudStandIn", "bin");
            return Directory.GetFiles(bin, "CloudStandIn.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
        }
    }
}
