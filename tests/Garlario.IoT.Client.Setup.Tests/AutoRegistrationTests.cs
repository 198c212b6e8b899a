using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Auth0StandIn;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Tests;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Common.Configuration;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Newtonsoft.Json;
using Xunit;

namespace Garlario.IoT.Client.Setup.Tests
{
    /// <summary>
    /// Setup.exe run under Mono with AutoRegistration.json in place: it signs in at the Auth0
    /// stand-in, registers at the cloud stand-in, stores the settings, starts the client and exits.
    /// Setup keeps its files under %ProgramData% (on Mono /usr/share) at fixed places; the test moves
    /// those it uses aside and puts them back at the end.
    /// </summary>
    public class AutoRegistrationTests : IDisposable
    {
        private static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private static readonly string ClientFolder = Path.Combine(ProgramData, "Garlario", "IoT Client");
        private static readonly string DataStoreFolder = Path.Combine(ProgramData, "Garlario", "DataStore", "IoT-Client");
        private static readonly string[] Modules =
        {
            "Garlario.MAP.Services.dll",
            "Garlario.IoT.Client.CloudConnection.Common.dll",
            "Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts.dll",
            "Garlario.IoT.Client.CloudConnection.Register.dll",
            "Garlario.IoT.Client.Common.Auth0.dll",
            "Garlario.IoT.Client.ConfigurationManagement.dll",
            "Garlario.IoT.Client.Parser.dll"
        };

        /// <summary>
        /// A field initializer, so it runs before the constructor: the listed paths are set aside
        /// before the constructor creates ClientFolder or any test writes into them.
        /// </summary>
        private readonly PathsSetAside _usedPaths = new PathsSetAside(UsedPaths);
        private readonly string _root = Path.Combine(Path.GetTempPath(), "setup-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The files Setup reads or writes, the module folder RunSetup fills, the store folders of
        /// each owner whose settings are written here or by Setup, and Setup's log. A path Setup
        /// writes that is missing from this list would stay behind after the test.
        /// </summary>
        private static IEnumerable<string> UsedPaths => new[]
        {
            Path.Combine(ClientFolder, "AutoRegistration.json"),
            Path.Combine(ClientFolder, "AlternateSettings.json"),
            Path.Combine(ClientFolder, "Modules"),
            Path.Combine(DataStoreFolder, "IoT.Client.CloudConnection.Contracts"),
            Path.Combine(DataStoreFolder, "IoT.Client.Common.Auth0"),
            Path.Combine(DataStoreFolder, "IoT.Client.Parser.Contracts"),
            Path.Combine(DataStoreFolder, "IoT.Client.ConfigurationManagement.Contracts"),
            Path.Combine(DataStoreFolder, "IoT.Client.ConfigurationManagement.Contracts.Models"),
            Path.Combine(DataStoreFolder, "Logs", "Garlario.IoT.Client.Setup.log")
        };

        /// <summary>
        /// ClientFolder must exist before RunAutoRegistration writes AlternateSettings.json and
        /// AutoRegistration.json into it and before RunSetup creates Modules/Active below it.
        /// </summary>
        public AutoRegistrationTests()
        {
            Directory.CreateDirectory(_root);
            Directory.CreateDirectory(ClientFolder);
        }

        public void Dispose()
        {
            _usedPaths.Dispose();

            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The client's own store (no base directory), as Setup and the client host read it.
        /// </summary>
        private static IContainer ClientContainer()
        {
            // Each call builds a new container, and callers dispose it through using.
            // CloudConnection.Common is loaded by assembly name instead of through a type. Its
            // registration, together with the Parser assembly, is what lets
            // IConnectionSettingsRepository and IParserSettingsRepository resolve.
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(new IoTClientDataStoreConfiguration());
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterAssembly(typeof(LoggingConfiguration).Assembly);
            registry.RegisterAssembly(System.Reflection.Assembly.Load("Garlario.IoT.Client.CloudConnection.Common"));
            registry.RegisterAssembly(typeof(Parser.ParserSettings).Assembly);
            return registry.CreateContainer();
        }

        /// <summary>
        /// Writes one entry in the layout the store reads: DataStoreFolder/owner/name/name, holding
        /// the value as JSON. For example, ("IoT.Client.Common.Auth0", "IAuth0Options") gives
        /// .../IoT-Client/IoT.Client.Common.Auth0/IAuth0Options/IAuth0Options.
        /// </summary>
        private static void WriteStoreEntry(string ownerFolder, string name, object value)
        {
            var file = Path.Combine(DataStoreFolder, ownerFolder, name, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(value));
        }

        private Process RunSetup()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            // Setup loads its modules from Modules/Active. File.Copy without overwrite throws if a
            // module is already present there.
            var modules = Directory.CreateDirectory(Path.Combine(ClientFolder, "Modules", "Active")).FullName;
            foreach (var module in Modules)
            {
                File.Copy(Path.Combine(bin, module), Path.Combine(modules, module));
            }

            // %ProgramFiles(x86)% is "" on Mono: the client is started relative to the working folder.
            // A script named as the client host leaves a mark when it runs.
            var clientApp = Directory.CreateDirectory(Path.Combine(_root, "Garlario", "IoT Client", "ClientApp")).FullName;
            // The script carries Windows' .exe name but starts with a shebang, so once chmod marks
            // it executable, starting it runs sh. Its only effect is the marker file that the
            // tests look for.
            var entryPoint = Path.Combine(clientApp, "Garlario.IoT.Client.EntryPoint.exe");
            File.WriteAllText(entryPoint, $"#!/bin/sh\ntouch \"{Path.Combine(_root, "entrypoint-started")}\"\n");
            Process.Start("chmod", $"+x \"{entryPoint}\"").WaitForExit();

            // WorkingDirectory is _root, so the client path that Setup builds relative to the
            // working folder resolves to _root/Garlario/IoT Client/ClientApp, where the script
            // lies.
            var setup = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(bin, "Garlario.IoT.Client.Setup.exe")}\"")
            {
                UseShellExecute = false,
                WorkingDirectory = _root,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Both redirected streams are drained as they fill. Otherwise Setup could block on a
            // full pipe and never reach exit.
            var output = setup.StandardOutput.ReadToEndAsync();
            var error = setup.StandardError.ReadToEndAsync();
            // The bounded wait fails the test after 120 seconds. The exit code is read only after
            // the process has exited.
            Assert.True(setup.WaitForExit(120000), "Setup did not exit");
            setup.WaitForExit();
            var log = Path.Combine(DataStoreFolder, "Logs", "Garlario.IoT.Client.Setup.log");
            // On failure the message carries stdout, stderr and Setup's own log, if one was
            // written. Both tests expect exit code 0, including the refused registration.
            Assert.True(setup.ExitCode == 0, $"exit {setup.ExitCode}: {output.Result} {error.Result} {(File.Exists(log) ? File.ReadAllText(log) : "")}");
            return setup;
        }

        /// <summary>
        /// Signs in at the Auth0 stand-in and registers at the cloud stand-in, both found through the
        /// stored settings, then runs Setup with the given AutoRegistration.json.
        /// </summary>
        private void RunAutoRegistration(string autoRegistrationJson)
        {
            // The port is picked before anything starts, because the same address is needed both
            // for the token endpoint and for the Domain of the stored options.
            var signInAddress = $"127.0.0.1:{StandInServer.FreeLoopbackPort()}";
            using (new TokenEndpoint($"http://{signInAddress}/", "instrument", "secret"))
            using (var cloud = StandInServer.Start("CloudStandIn", $"--root \"{_root}\" --hub test-hub.example"))
            {
                WriteStoreEntry("IoT.Client.Common.Auth0", "IAuth0Options", new Auth0Options
                {
                    Scheme = "http", Domain = signInAddress, ClientId = "instrument", ClientSecret = "secret", Audience = "https://orgmanagement"
                });
                File.WriteAllText(Path.Combine(ClientFolder, "AlternateSettings.json"),
                    JsonConvert.SerializeObject(new Dictionary<string, string> { { "AlternateHostname", cloud.Address.Substring("http://".Length) } }));
                using (var container = ClientContainer())
                {
                    var connectionSettings = container.Resolve<IConnectionSettingsRepository>();
                    connectionSettings.Data.ServiceScheme = "http";
                    Assert.True(connectionSettings.TrySaveChanges());
                }

                // AutoRegistration.json is written last, once every setting it depends on is in
                // place.
                File.WriteAllText(Path.Combine(ClientFolder, "AutoRegistration.json"), autoRegistrationJson);
                RunSetup();
            }
        }

        [Fact]
        public void AutoRegistrationRegistersWithTheFileStoresTheSettingsStartsTheClientAndExits()
        {
            RunAutoRegistration(@"{
  ""DeviceType"": ""EVO"", ""SerialNo"": ""1200002"", ""Size"": 8, ""Alias"": ""Robot 7"", ""Location"": ""Lab 2"",
  ""HistoricalLogPath"": ""/logs/history"", ""ApplicationLogPath"": ""/logs/app"",
  ""ProxyHostName"": ""proxy.lab.example"", ""ProxyPort"": ""3128"", ""ProxyUsername"": ""lab"", ""ProxyPassword"": ""proxy secret""
}");

            using (var container = ClientContainer())
            {
                var stored = container.Resolve<IConnectionSettingsRepository>().Data;
                Assert.StartsWith("HostName=test-hub.example;DeviceId=EVO-1200002.8;SharedAccessKey=", stored.OrgManagementInstrumentConnectionString);
                Assert.Equal(("1200002", "Robot 7", "Lab 2"), (stored.SerialNumber, stored.Alias, stored.Location));
                Assert.Equal(("proxy.lab.example", "3128", "lab", "proxy secret"), (stored.ProxyHostName, stored.ProxyPort, stored.ProxyUsername, stored.ProxyPassword));
                // The device type is stored apart from the connection settings, in the parser
                // settings.
                Assert.Equal("EVO", container.Resolve<IParserSettingsRepository>().Data.DeviceType);
            }

            Assert.True(File.Exists(Path.Combine(_root, "entrypoint-started")), "The client was not started");
        }

        [Fact]
        public void RefusedAutoRegistrationKeepsTheProxyExitsAndDoesNotStartTheClient()
        {
            // The cloud refuses a registration without a serial number.
            RunAutoRegistration(@"{ ""DeviceType"": ""EVO"", ""Size"": 8, ""ProxyHostName"": ""proxy.lab.example"", ""ProxyPort"": ""3128"" }");

            using (var container = ClientContainer())
            {
                var stored = container.Resolve<IConnectionSettingsRepository>().Data;
                // No connection string is stored, yet the proxy values from the file are kept, and
                // Setup still exits with 0 (asserted in RunSetup).
                Assert.Null(stored.OrgManagementInstrumentConnectionString);
                Assert.Equal(("proxy.lab.example", "3128"), (stored.ProxyHostName, stored.ProxyPort));
            }

            Assert.False(File.Exists(Path.Combine(_root, "entrypoint-started")), "The client was started");
        }
    }
}
