using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoTClient.Contracts.Settings;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Tests
{
    internal sealed class TempDataStoreConfiguration : IDataStoreConfiguration
    {
        public string ApplicationName => "IoT-Client";

        public string BaseDirectory { get; set; }
    }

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
    /// Builds the container of the modules the tool resolves its services from, on a data store in
    /// a temp folder, and starts the stand-in servers.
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

        private readonly List<IContainer> _containers = new List<IContainer>();
        private readonly List<Process> _servers = new List<Process>();
        private readonly List<(string Path, string Created)> _fixedFolders = new List<(string, string)>();
        private readonly string _backupSuffix = ".tooltests-" + Guid.NewGuid().ToString("N");

        public ToolHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "ConfigurationToolTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // The installed list of instruments (its first-run default needs a Windows system drive).
            WriteEntry(Path.Combine("IoT.Client.Common.Contracts", "ISetupConfigurationRepository"), "ISetupConfigurationRepository",
                "[{\"Name\":\"D300\",\"DefaultLogPath\":\"/logs\",\"ApplicationLogPath\":\"/logs/app\",\"InstrumentSizes\":[4,8]}]");
        }

        public string Root { get; }

        public string DataStoreFolder => Path.Combine(Root, "DataStore", "IoT-Client");

        public IContainer CreateContainer()
        {
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(new TempDataStoreConfiguration { BaseDirectory = Path.Combine(Root, "DataStore") });
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterAssembly(typeof(FileDataStore).Assembly);
            foreach (var module in Modules)
            {
                registry.RegisterAssembly(Assembly.Load(module));
            }

            var container = registry.CreateContainer();
            _containers.Add(container);
            return container;
        }

        /// <summary>
        /// Writes a data store entry as its owner would find it.
        /// </summary>
        public void WriteEntry(string ownerFolder, string name, string content)
        {
            var file = Path.Combine(DataStoreFolder, ownerFolder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        /// <summary>
        /// Starts a stand-in server of stubs/ on a free loopback port and returns its address.
        /// </summary>
        public string StartServer(string name)
        {
            var directory = new DirectoryInfo(Path.GetDirectoryName(typeof(ToolHost).Assembly.Location));
            while (directory != null && !Directory.Exists(Path.Combine(directory.FullName, "stubs", name)))
            {
                directory = directory.Parent;
            }

            var dll = Directory.GetFiles(Path.Combine(directory?.FullName ?? ".", "stubs", name, "bin"), name + ".dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:0 --root \"{Root}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            _servers.Add(server);
            var end = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < end)
            {
                var line = server.StandardOutput.ReadLine();
                if (line == null)
                {
                    break;
                }

                // "Listening on http://..." (cloud stand-in) or "Now listening on: http://..." (ASP.NET Core log).
                var marker = line.IndexOf("listening on: ", StringComparison.OrdinalIgnoreCase) >= 0 ? "listening on: " : "listening on ";
                var start = line.IndexOf(marker + "http://", StringComparison.OrdinalIgnoreCase);
                if (start >= 0)
                {
                    var address = line.Substring(start + marker.Length).Trim().TrimEnd('/');
                    // The server keeps writing its log; it is read off so the pipe never fills.
                    Task.Run(() => server.StandardOutput.ReadToEnd());
                    return address;
                }
            }

            throw new InvalidOperationException(name + " did not start: " + server.StandardError.ReadToEnd());
        }

        /// <summary>
        /// The tool and the cloud message repositories also use fixed folders under %ProgramData%
        /// (on Mono /usr/share). A test gets such a folder empty; what was there is put back at the end.
        /// </summary>
        public string UseFixedFolder(params string[] parts)
        {
            var path = Path.Combine(new[] { Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario" }.Concat(parts).ToArray());
            var created = path;
            if (Directory.Exists(path))
            {
                Directory.Move(path, path + _backupSuffix);
            }
            else
            {
                while (!Directory.Exists(Path.GetDirectoryName(created)))
                {
                    created = Path.GetDirectoryName(created);
                }
            }

            Directory.CreateDirectory(path);
            _fixedFolders.Add((path, created));
            return path;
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

            foreach (var server in _servers.Where(s => !s.HasExited))
            {
                server.Kill();
                server.WaitForExit(5000);
            }

            foreach (var (path, created) in Enumerable.Reverse(_fixedFolders))
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }

                if (Directory.Exists(path + _backupSuffix))
                {
                    Directory.Move(path + _backupSuffix, path);
                }
                else if (Directory.Exists(created) && !Directory.EnumerateFiles(created, "*", SearchOption.AllDirectories).Any())
                {
                    Directory.Delete(created, true);
                }
            }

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

namespace Garlario.IoT.Client.ConfigurationTool.Tests
{
    /// <summary>
    /// Drops log lines, for parts built outside the container.
    /// </summary>
    internal sealed class ToolHostLogging : ILoggingChannelFactory, ILoggingChannel
    {
        public ILoggingChannel CreateChannel(Type owner) => this;

        public void Log(Func<string> message, Severity severity = Severity.Informational)
        {
        }

        public void LogException(Func<string> message, Exception exception)
        {
        }
    }
}

namespace Garlario.IoT.Client.ConfigurationTool.Tests
{
    /// <summary>
    /// The tool's own parts, built as its DiModule registers them, over the repositories and
    /// services of the modules' container. (MEF cannot read the tool's WPF assembly under Mono.)
    /// </summary>
    internal sealed class ToolParts
    {
        public ToolParts(IContainer container, IRestarter restarter = null, IUrlConnectionVerifier urlConnectionVerifier = null)
        {
            Logging = container.Resolve<ILoggingChannelFactory>();
            Repositories = new RepositoryHolder(container.Resolve<IParserSettingsRepository>(), container.Resolve<IConfigurationFileRepository>(),
                container.Resolve<ISetupConfigurationRepository>(), container.Resolve<IConnectionSettingsRepository>(),
                container.Resolve<IConfigurationManagementRepository>(), container.Resolve<IObfuscationConfigurationRepository>());
            StatusService = new StatusService(Logging, Repositories);
            var cleanUpService = new CleanUpService(Logging, Repositories, container.Resolve<IRemainingCloudMessageRepository>(),
                container.Resolve<ILiveDataCloudMessageRepository>());
            SettingsService = new SettingsService(Logging, Repositories, container.Resolve<IClientSettings>());
            CommunicationSettingsService = new CommunicationSettingsService(Logging, Repositories);
            var instrumentRegistrationService = new InstrumentRegistrationService(Logging, Repositories,
                container.Resolve<IInstrumentRegistration>(), container.Resolve<IAuth0Service>());
            SettingsModel = new SettingsModel(Logging, SettingsService);
            ObfuscationModel = new ObfuscationModel(Logging, new ObfuscationService(Logging, Repositories));
            CommunicationSettingsModel = new CommunicationSettingsModel(Logging, CommunicationSettingsService);
            StatusModel = new StatusModel(Logging, StatusService, urlConnectionVerifier ?? new UrlConnectionVerifier(Logging));
            MainModel = new MainModel(Logging, new ModelHolder(SettingsModel, CommunicationSettingsModel, ObfuscationModel),
                new ServiceHolder(CommunicationSettingsService, instrumentRegistrationService, cleanUpService),
                container.Resolve<IIpService>(), restarter ?? new RecordingRestarter());
            MainViewModel = new MainViewModel(Logging, MainModel);
        }

        public ILoggingChannelFactory Logging { get; }
        public IRepositoryHolder Repositories { get; }
        public IStatusService StatusService { get; }
        public ISettingsService SettingsService { get; }
        public ICommunicationSettingsService CommunicationSettingsService { get; }
        public ISettingsModel SettingsModel { get; }
        public IObfuscationModel ObfuscationModel { get; }
        public ICommunicationSettingsModel CommunicationSettingsModel { get; }
        public IStatusModel StatusModel { get; }
        public IMainModel MainModel { get; }
        public MainViewModel MainViewModel { get; }

        public ObfuscationViewModel CreateObfuscationViewModel() => new ObfuscationViewModel(Logging, MainViewModel, ObfuscationModel);

        public CommunicationSettingsViewModel CreateCommunicationSettingsViewModel() =>
            new CommunicationSettingsViewModel(Logging, MainViewModel, CommunicationSettingsModel);
    }
}
