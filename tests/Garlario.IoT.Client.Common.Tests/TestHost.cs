using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Tests;
using Garlario.IoT.Client.Common.Configuration;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Newtonsoft.Json.Linq;
using Xunit;

// The hub stand-in and 016's message stores are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garlario.IoT.Client.Common.Tests
{
    /// <summary>
    /// The client's own data store (%ProgramData%, set aside meanwhile; 016's message stores lie in
    /// it at fixed places), a temp folder, the hub stand-in, and MEF containers built the way the
    /// host builds them: configuration instances, the framework services, the plug-in assemblies.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public static readonly string DataStoreFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "DataStore", "IoT-Client");

        private readonly PathsSetAside _dataStore = new PathsSetAside(new[] { DataStoreFolder });
        private readonly HubStandIn _hub = new HubStandIn();
        private readonly List<IContainer> _containers = new List<IContainer>();
        private IContainer _client;

        public string Root { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CommonTests-" + Guid.NewGuid().ToString("N"))).FullName;

        public FileDataStore DataStore => new FileDataStore(new IoTClientDataStoreConfiguration());

        public IContainer CreateContainer(params string[] assemblyNames)
        {
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(new IoTClientDataStoreConfiguration());
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterAssembly(typeof(FileDataStore).Assembly);
            foreach (var assemblyName in assemblyNames.Distinct())
            {
                registry.RegisterAssembly(Assembly.Load(assemblyName));
            }

            var container = registry.CreateContainer();
            _containers.Add(container);
            return container;
        }

        /// <summary>
        /// A client container: the given plug-ins with the cloud connection (016's hub and the parts
        /// it takes), connected to the hub stand-in as registration leaves it.
        /// </summary>
        public IContainer CreateClient(params string[] assemblyNames)
        {
            _client = CreateContainer(new[]
            {
                "Garlario.IoT.Client.CloudConnection.Common", "Garlario.IoT.Client.CloudConnection.IoTHub", "Garlario.IoT.Client.CloudConnection.MessageHandlers",
                "Garlario.IoT.Client.ConfigurationManagement", "Garlario.IoT.Client.PipeService"
            }.Concat(assemblyNames).ToArray());
            HubStandIn.Connect(_client);
            return _client;
        }

        /// <summary>
        /// The messages the hub stand-in received (JSON, in order, the connection notice first)
        /// once they satisfy the condition, or after 30 s.
        /// </summary>
        public List<JObject> SentUntil(Func<List<JObject>, bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            var sent = _hub.SentMessages().Select(JObject.Parse).ToList();
            while (!done(sent) && DateTime.UtcNow < end)
            {
                Thread.Sleep(100);
                sent = _hub.SentMessages().Select(JObject.Parse).ToList();
            }

            return sent;
        }

        /// <summary>
        /// What the client's hub sent after its connection notice: a last message is enqueued and
        /// waited for, so all enqueued before it have gone out.
        /// </summary>
        public List<JObject> Sent()
        {
            _client.Resolve<IIoTHub>().EnqueueMessageToSend("last", MessageType.HistoricalData);
            Predicate<JObject> last = m => (string)m["MessageType"] == "HistoricalData";
            var sent = SentUntil(s => s.Exists(last));
            Assert.Contains(sent, last);
            return sent.Skip(1).TakeWhile(m => !last(m)).ToList();
        }

        public void WriteEntry(string name, Type owner, string text)
        {
            using (var writer = new StreamWriter(DataStore.OpenToWrite(name, owner)))
            {
                writer.Write(text);
            }
        }

        public string ReadEntry(string name, Type owner)
        {
            using (var reader = new StreamReader(DataStore.OpenToRead(name, owner)))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            foreach (var container in _containers)
            {
                container.Dispose();
            }

            _hub.Dispose();
            _dataStore.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
