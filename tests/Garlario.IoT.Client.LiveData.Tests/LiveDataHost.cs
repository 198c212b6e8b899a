using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;

namespace Garlario.IoT.Client.LiveData.Tests
{
    /// <summary>
    /// A container built as the hosts build theirs: the framework services, the given plug-in
    /// assemblies and the host's configuration instances, with its data under a temporary folder.
    /// </summary>
    internal sealed class LiveDataHost : IDataStoreConfiguration, IDisposable
    {
        private readonly IContainer _container;

        public LiveDataHost(IEnumerable<Type> pluginTypes, Action<IModuleRegistry> registerInstances)
        {
            var registry = new MefRegistry();
            _container = registry.CreateContainer();
            registry.RegisterAssembly(typeof(LoggingConfiguration).Assembly);
            foreach (var type in pluginTypes)
            {
                registry.RegisterAssembly(type.Assembly);
            }
            registry.RegisterInstance<IDataStoreConfiguration>(this);
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registerInstances(registry);
        }

        public string ApplicationName => "IoT-Client";

        public string BaseDirectory { get; } = Path.Combine(Path.GetTempPath(), "Garlario.IoT.Client.LiveData.Tests", Guid.NewGuid().ToString("N"));

        public T Get<T>() => _container.Resolve<T>();

        public IEnumerable<T> GetAll<T>() => _container.ResolveAll<T>();

        public void Dispose()
        {
            _container.Dispose();
            if (Directory.Exists(BaseDirectory))
            {
                Directory.Delete(BaseDirectory, true);
            }
        }
    }

    /// <summary>
    /// Keeps what is enqueued for the cloud.
    /// </summary>
    internal sealed class RecordingIoTHub : IIoTHub
    {
        public ConcurrentQueue<Tuple<object, MessageType>> Sent { get; } = new ConcurrentQueue<Tuple<object, MessageType>>();

        public Dictionary<string, string> LastKnownPropertyValues { get; } = new Dictionary<string, string>();

        public void EnqueueMessageToSend(object message, MessageType messageType) => Sent.Enqueue(Tuple.Create(message, messageType));

        public void EnqueueFileToUpload(string absoluteFilePath) => throw new NotSupportedException();

        public void Dispose()
        {
        }

        public List<LiveMessagePayload> Payloads => Sent.SelectMany(s => (IEnumerable<LiveMessagePayload>)s.Item1).ToList();

        /// <summary>
        /// Waits until a payload matches, for at most the given time.
        /// </summary>
        public LiveMessagePayload WaitFor(Func<LiveMessagePayload, bool> match, int milliseconds = 20000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < deadline)
            {
                var found = Payloads.FirstOrDefault(match);
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(100);
            }
            return null;
        }
    }

    internal sealed class Settings : ILiveDataSettings
    {
        public string InstrumentId { get; set; }

        public string ControllingApplication { get; set; } = "EVOware";

        public string Alias { get; set; } = "Bench 3";

        public string WebcamUrl { get; set; } = "http://localhost/cam";
    }
}
