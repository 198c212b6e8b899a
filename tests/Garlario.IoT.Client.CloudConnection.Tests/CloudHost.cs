using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Garlario.IoT.Client.Common.Configuration;
using System.Threading;
using Garlario.IoT.Client.IC.Tests;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Garlario.MAP.Tests;
using Garlario.IoT.Client.Setup.Tests;
using Google.Protobuf;
using InterProcessCommunicator.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garlario.IoT.Client.CloudConnection.Tests
{
    /// <summary>
    /// The client keeps its files under %ProgramData% (on Mono /usr/share) at fixed places: the data
    /// store entries of the cloud connection and the parts it uses, AlternateSettings.json and the
    /// download folder. The host moves those it uses aside and puts them back at the end. The hub
    /// stand-in (HubStandIn) and the cloud stand-in server keep their files in a temp folder.
    /// </summary>
    internal sealed class CloudHost : IDisposable
    {
        public const string HubName = HubStandIn.HubName;
        public const string DeviceId = HubStandIn.DeviceId;

        private static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private readonly PathsSetAside _usedPaths = new PathsSetAside(UsedPaths);
        private readonly List<IContainer> _containers = new List<IContainer>();
        private readonly HubStandIn _hub = new HubStandIn();
        private StandInServer _cloud;

        public CloudHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "CloudTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
        }

        public static string DataStoreFolder => Path.Combine(ProgramData, "Garlario", "DataStore", "IoT-Client");

        public static string ClientFolder => Path.Combine(ProgramData, "Garlario", "IoT Client");

        private static IEnumerable<string> UsedPaths => new[]
        {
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

        public string HubRoot => _hub.Root;

        public string DeviceFolder => _hub.DeviceFolder;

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
            registry.RegisterInstance<IDataStoreConfiguration>(dataStoreBaseDirectory == null ? new IoTClientDataStoreConfiguration() : (IDataStoreConfiguration)new TempDataStoreConfiguration(dataStoreBaseDirectory));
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
            _cloud = StandInServer.Start("CloudStandIn", $"--root \"{HubRoot}\" --hub {HubName}");
            CloudAddress = _cloud.Address.Substring("http://".Length);
            return CloudAddress;
        }

        public void WriteAlternateSettings(Dictionary<string, string> settings)
        {
            Directory.CreateDirectory(ClientFolder);
            File.WriteAllText(Path.Combine(ClientFolder, "AlternateSettings.json"), JsonConvert.SerializeObject(settings));
        }

        public void DropIntoInbox(string name, string message) => _hub.DropIntoInbox(name, message);

        public IEnumerable<string> SentMessages() => _hub.SentMessages();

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
            _cloud?.Dispose();
            _hub.Dispose();
            _usedPaths.Dispose();

            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
