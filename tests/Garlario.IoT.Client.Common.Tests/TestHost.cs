using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;

namespace Garlario.IoT.Client.Common.Tests
{
    /// <summary>
    /// Records what the modules enqueue instead of sending it to a hub.
    /// </summary>
    internal class RecordingIoTHub : IIoTHub
    {
        public List<KeyValuePair<MessageType, object>> Messages { get; } = new List<KeyValuePair<MessageType, object>>();

        public Dictionary<string, string> LastKnownPropertyValues { get; } = new Dictionary<string, string>();

        public void EnqueueMessageToSend(object message, MessageType messageType)
        {
            Messages.Add(new KeyValuePair<MessageType, object>(messageType, message));
        }

        public void EnqueueFileToUpload(string absoluteFilePath)
        {
        }

        public void Dispose()
        {
        }
    }

    internal class TestDataStoreConfiguration : IDataStoreConfiguration
    {
        public string ApplicationName => "IoT-Client";

        public string BaseDirectory { get; set; }
    }

    /// <summary>
    /// A temp folder with a data store root, and a MEF container built the way the host builds it:
    /// configuration instances, the hub, then the plug-in assemblies.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public TestHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "CommonTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            DataStoreConfiguration = new TestDataStoreConfiguration { BaseDirectory = Path.Combine(Root, "DataStore") };
        }

        public string Root { get; }

        public TestDataStoreConfiguration DataStoreConfiguration { get; }

        public RecordingIoTHub Hub { get; } = new RecordingIoTHub();

        public FileDataStore DataStore => new FileDataStore(DataStoreConfiguration);

        public IContainer Container { get; private set; }

        public IContainer CreateContainer(params string[] assemblyNames)
        {
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(DataStoreConfiguration);
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterInstance<IIoTHub>(Hub);
            registry.RegisterAssembly(typeof(FileDataStore).Assembly);
            foreach (var assemblyName in assemblyNames)
            {
                registry.RegisterAssembly(Assembly.Load(assemblyName));
            }

            Container = registry.CreateContainer();
            return Container;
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
            Container?.Dispose();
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
