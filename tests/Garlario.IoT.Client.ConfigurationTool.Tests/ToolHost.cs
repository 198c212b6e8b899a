using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Tests;
using Garlario.IoT.Client.Setup.Tests;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Garlario.MAP.Tests;

namespace Garlario.IoT.Client.ConfigurationTool.Tests
{
    /// <summary>
    /// Records the start and stop requests instead of starting the Windows client executable.
    /// </summary>
    internal sealed class RecordingRestarter : IRestarter
    {
        public List<string> Calls { get; } = new List<string>();

        public void Start(string exePath) => Calls.Add("Start " + exePath);

        public void Stop() => Calls.Add("Stop");
    }

    /// <summary>
    /// Answers the reachability checks from a table instead of the internet.
    /// </summary>
    internal sealed class TableUrlConnectionVerifier : IUrlConnectionVerifier
    {
        public HashSet<string> Reachable { get; } = new HashSet<string>();

        public Task<bool> VerifyConnectionViaHttpsRequestAsync(Uri urlToSendRequest) => Task.FromResult(Reachable.Contains("https " + urlToSendRequest));

        public Task<bool> VerifyConnectionViaPingAsync(Uri urlToPing) => Task.FromResult(Reachable.Contains("ping " + urlToPing.Host));
    }

    /// <summary>
    /// Builds the tool's container (the modules it resolves its services from and the tool itself)
    /// on a data store in a temp folder, and starts the stand-in servers.
    /// </summary>
    internal sealed class ToolHost : IDisposable
    {
        private static readonly string[] Modules =
        {
            "Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts",
            "Garlario.IoT.Client.CloudConnection.Common",
            "Garlario.IoT.Client.CloudConnection.IoTHub",
            "Garlario.IoT.Client.CloudConnection.Register",
            "Garlario.IoT.Client.Common.RegisterInstrument",
            "Garlario.IoT.Client.ConfigurationManagement",
            "Garlario.IoT.Client.Parser",
            "Garlario.IoTClient.PropertyUpdaterClient",
            "Garlario.IoT.Client.ShutdownCaller",
            "Garlario.IoT.Client.Common.Auth0"
        };

        private readonly TempDataStoreConfiguration _dataStore = new TempDataStoreConfiguration();
        private readonly List<IDisposable> _parts = new List<IDisposable>();

        public ToolHost()
        {
            // The installed list of instruments (its first-run default needs a Windows system drive).
            WriteEntry(Path.Combine("IoT.Client.Common.Contracts", "ISetupConfigurationRepository"), "ISetupConfigurationRepository",
                "[{\"Name\":\"D300\",\"DefaultLogPath\":\"/logs\",\"ApplicationLogPath\":\"/logs/app\",\"InstrumentSizes\":[4,8]}]");
        }

        public string Root => _dataStore.BaseDirectory;

        /// <summary>
        /// The container as the tool's startup builds it; the given parts (stand-ins for the
        /// restarter or the reachability check) are exported ahead of the tool's own.
        /// </summary>
        public IContainer CreateContainer(params object[] parts)
        {
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(_dataStore);
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterAssembly(typeof(FileDataStore).Assembly);
            foreach (var module in Modules)
            {
                registry.RegisterAssembly(Assembly.Load(module));
            }

            registry.RegisterAssembly(new LoadableTypes(typeof(IRestarter).Assembly));
            foreach (var part in parts)
            {
                registry.RegisterInstance(part, part.GetType().GetInterfaces());
            }

            var container = registry.CreateContainer();
            _parts.Add(container);
            return container;
        }

        /// <summary>
        /// Writes a data store entry as its owner would find it.
        /// </summary>
        public void WriteEntry(string ownerFolder, string name, string content)
        {
            var file = Path.Combine(Root, _dataStore.ApplicationName, ownerFolder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        /// <summary>
        /// Starts a stand-in server of stubs/ and returns its address.
        /// </summary>
        public string StartServer(string name)
        {
            var server = StandInServer.Start(name, $"--root \"{Root}\"");
            _parts.Add(server);
            return server.Address;
        }

        /// <summary>
        /// Sets a fixed path under %ProgramData%\Garlario (on Mono /usr/share) aside for the test.
        /// </summary>
        public string SetAside(params string[] parts)
        {
            var path = Path.Combine(new[] { Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario" }.Concat(parts).ToArray());
            _parts.Add(new PathsSetAside(new[] { path }));
            return path;
        }

        public void Dispose()
        {
            foreach (var part in Enumerable.Reverse(_parts))
            {
                part.Dispose();
            }

            _dataStore.Dispose();
        }

        /// <summary>
        /// The tool's assembly without the types whose fields or member signatures use WPF types:
        /// under Mono these fail the module scan and MEF's catalog of the whole assembly. Of the
        /// DiModule's parts AboutModel, AboutViewModel and UpdateViewModel are left out, and
        /// SettingsViewModel cannot be built (its IDialogService uses WPF); no test needs them.
        /// </summary>
        private sealed class LoadableTypes : Assembly
        {
            private readonly Assembly _assembly;

            public LoadableTypes(Assembly assembly)
            {
                _assembly = assembly;
            }

            public override string FullName => _assembly.FullName;

            public override object[] GetCustomAttributes(Type attributeType, bool inherit) => _assembly.GetCustomAttributes(attributeType, inherit);

            public override Type[] GetTypes()
            {
                try
                {
                    return _assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    return e.Types.Where(Loads).ToArray();
                }
            }

            private static bool Loads(Type type)
            {
                const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
                try
                {
                    // Interfaces and field types first: once reading a class's methods failed, Mono
                    // refuses every later reflection on it (CompositionTests reads all constructors).
                    return type != null && type.GetInterfaces().SelectMany(i => i.GetMembers()).All(Reads) && type.GetMembers(Declared).All(Reads);
                }
                catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException)
                {
                    return false;
                }
            }

            private static bool Reads(MemberInfo member) => (member as FieldInfo)?.FieldType != typeof(void) && member.GetCustomAttributes(false) != null;
        }
    }
}
