using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Auth0StandIn;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.IoT.Client.Common.Components;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Setup.Tests;
using Newtonsoft.Json;
using Xunit;

namespace Garlario.IoT.Client.ConfigurationTool.Tests
{
    /// <summary>
    /// The jobs of the configuration tool below its windows, through the models and services the
    /// tool's container builds, on a data store in a temp folder and the stand-in servers.
    /// </summary>
    public class ConfigurationToolJobTests
    {
        /// <summary>
        /// Points the stored sign-in options at a free loopback port and starts a token endpoint
        /// there with the same client id and secret. The caller puts the returned endpoint in a
        /// using statement, so it is disposed before the host when the test ends. Tests that skip
        /// this helper have no sign-in options entry and no token endpoint.
        /// </summary>
        private static TokenEndpoint StartSignIn(ToolHost host)
        {
            var port = StandInServer.FreeLoopbackPort();
            // Scheme "http" matches the plain http address the token endpoint is started on below;
            // the entry goes under the IoT.Client.Common.Auth0 folder with owner name
            // "IAuth0Options".
            host.WriteEntry(Path.Combine("IoT.Client.Common.Auth0", "IAuth0Options"), "IAuth0Options", JsonConvert.SerializeObject(
                new Auth0Options { Scheme = "http", Domain = $"127.0.0.1:{port}", ClientId = "instrument", ClientSecret = "secret", Audience = "https://orgmanagement" }));
            return new TokenEndpoint($"http://127.0.0.1:{port}/", "instrument", "secret");
        }

        /// <summary>
        /// The settings tab as an operator fills it in for a D300 pointed at the cloud stand-in.
        /// </summary>
        private static IMainModel PrepareRegistration(ToolHost host, string serialNumber)
        {
            // The software version is read from the installed package definitions (none here).
            Directory.CreateDirectory(host.SetAside("IoT Client", "Configurations"));
            var cloud = new Uri(host.StartServer("CloudStandIn"));
            var container = host.CreateContainer();
            var connection = container.Resolve<IConnectionSettingsRepository>();
            connection.Data.ServiceScheme = "http";
            connection.Data.HostName = cloud.Authority;
            // Asserting the save here makes a failed save stop the test at this point rather than
            // show up later as a registration failure.
            Assert.True(connection.TrySaveChanges());
            // The instrument type is set on the repository's instrument id, which is handed to the
            // settings model below.
            container.Resolve<IConfigurationManagementRepository>().InstrumentId.Type = "D300";

            var settings = container.Resolve<ISettingsModel>();
            // With type D300 from above, serial number "1234" and size "8", the registration test
            // expects "DeviceId=D300-1234.8;" in the stored connection string.
            settings.InstrumentId = container.Resolve<IConfigurationManagementRepository>().InstrumentId;
            settings.SerialNumber = serialNumber;
            settings.SelectedInstrumentSize = "8";
            // This path is what the registration test later reads back as the parser's
            // HistoricalLogPath.
            settings.LogFilePath = "/logs/history";
            settings.Alias = "Robot";
            settings.Location = "Lab 2";
            // The main model comes from the same container as the repositories and settings filled
            // in above.
            return container.Resolve<IMainModel>();
        }

        /// <summary>
        /// Registration must return true, and a fresh container must then read back everything it
        /// stored: connection string, alias, instrument id and parser log path.
        /// </summary>
        [Fact]
        public async Task RegisterInstrument_PostsWithTheSignInToken_AndSavesTheRegistration()
        {
            // The two resources are disposed in reverse order: the token endpoint first, then the
            // host.
            using (var host = new ToolHost())
            using (StartSignIn(host))
            {
                Assert.True(await PrepareRegistration(host, "1234").RegisterInstrumentAsync());

                var stored = host.CreateContainer();
                var connection = stored.Resolve<IConnectionSettingsRepository>().Data;
                Assert.StartsWith("HostName=", connection.OrgManagementInstrumentConnectionString);
                Assert.Contains("DeviceId=D300-1234.8;", connection.OrgManagementInstrumentConnectionString);
                Assert.Equal("Robot", connection.Alias);
                var instrumentId = stored.Resolve<IConfigurationManagementRepository>().InstrumentId;
                // The size was given to the settings model as the string "8" and comes back as the
                // integer 8.
                Assert.Equal(("D300", "1234", 8), (instrumentId.Type, instrumentId.SerialNumber, instrumentId.Size));
                Assert.Equal("/logs/history", stored.Resolve<IParserSettingsRepository>().Data.HistoricalLogPath);
            }
        }

        /// <summary>
        /// A refused registration throws with the service's guidance text and leaves the connection
        /// string unstored.
        /// </summary>
        [Fact]
        public async Task RegisterInstrument_RefusedByTheService_GivesTheGuidanceForItsErrorCode()
        {
            using (var host = new ToolHost())
            using (StartSignIn(host))
            {
                // The cloud refuses an empty serial number with applicationErrorCode 1.
                var model = PrepareRegistration(host, string.Empty);

                var exception = await Assert.ThrowsAsync<CommunicationException>(() => model.RegisterInstrumentAsync());

                Assert.Equal("Instrument Registration Failed", exception.Title);
                Assert.StartsWith("The selected platform is not compatible with instrument registration.", exception.Message);
                // A fresh container finds the connection string null, so the refusal left nothing
                // behind.
                Assert.Null(host.CreateContainer().Resolve<IConnectionSettingsRepository>().Data.OrgManagementInstrumentConnectionString);
            }
        }

        /// <summary>
        /// No sign-in options entry or token endpoint is set up here, and the test expects the
        /// generic failure message, not the guidance text of the refused case.
        /// </summary>
        [Fact]
        public async Task RegisterInstrument_WithoutSignIn_FailsAsCommunicationException()
        {
            using (var host = new ToolHost())
            {
                var model = PrepareRegistration(host, "1234");

                var exception = await Assert.ThrowsAsync<CommunicationException>(() => model.RegisterInstrumentAsync());

                Assert.Equal("Failed to register an instrument", exception.Message);
            }
        }

        [Fact]
        public async Task InstrumentSettings_AreSavedAndReloaded_WithTheAliasThroughThePropertyUpdater()
        {
            using (var host = new ToolHost())
            {
                var updater = host.StartServer("PropertyUpdaterServer");
                host.WriteEntry(Path.Combine("IoTClient.PropertyUpdaterClient", "PropertyUpdaterClientConfiguration"), "PropertyUpdaterClientConfiguration",
                    JsonConvert.SerializeObject(new { ServerAddress = updater }));
                var container = host.CreateContainer();
                container.Resolve<IConfigurationManagementRepository>().InstrumentId.Type = "D300";
                var settings = container.Resolve<ISettingsModel>();
                Assert.True(await settings.RetrieveInstrumentSettingsAsync());
                // On a fresh data store the retrieved alias is an empty string, not null.
                Assert.Equal(string.Empty, settings.Alias);

                settings.LogFilePath = "/logs/evo";
                settings.SerialNumber = "4711";
                settings.Alias = "Pipetting robot";
                settings.Location = "Lab 3";
                // The camera address is compared through OriginalString below, so the exact text
                // given here must survive the round trip.
                settings.WebCamUrl = new Uri("http://camera.local/stream");
                settings.SelectedInstrumentSize = "8";
                Assert.True(await settings.SaveInstrumentSettingsAsync());

                var reloaded = host.CreateContainer().Resolve<ISettingsModel>();
                Assert.True(await reloaded.RetrieveInstrumentSettingsAsync());
                Assert.Equal(("/logs/evo", "4711", "Pipetting robot", "Lab 3", "http://camera.local/stream"),
                    (reloaded.LogFilePath, reloaded.SerialNumber, reloaded.Alias, reloaded.Location, reloaded.WebCamUrl.OriginalString));
                // The serial number and size set on the settings model also reach its instrument
                // id after reloading; size "8" becomes the integer 8.
                Assert.Equal(("4711", 8), (reloaded.InstrumentId.SerialNumber, reloaded.InstrumentId.Size));
                // A model just reloaded reports no pending change, because its values equal what
                // is stored.
                Assert.False(reloaded.IsDataChange());
            }
        }

        /// <summary>
        /// The stored address is a free port with nothing listening, which stands for an IoT Client
        /// that is not running.
        /// </summary>
        [Fact]
        public async Task InstrumentSettings_AliasChangeWithoutRunningClient_IsRefused()
        {
            using (var host = new ToolHost())
            {
                host.WriteEntry(Path.Combine("IoTClient.PropertyUpdaterClient", "PropertyUpdaterClientConfiguration"), "PropertyUpdaterClientConfiguration",
                    JsonConvert.SerializeObject(new { ServerAddress = $"http://127.0.0.1:{StandInServer.FreeLoopbackPort()}" }));
                var settings = host.CreateContainer().Resolve<ISettingsModel>();
                // Retrieving still succeeds without a listener; only the save of an alias change
                // below must fail.
                Assert.True(await settings.RetrieveInstrumentSettingsAsync());
                Assert.Equal(string.Empty, settings.Alias);

                settings.Alias = "Robot";
                var exception = await Assert.ThrowsAsync<CommunicationException>(() => settings.SaveInstrumentSettingsAsync());
                Assert.Contains("IoT Client is not running", exception.Message);
            }
        }

        /// <summary>
        /// Proxy, timeout and parse interval settings round-trip, and switching the proxy off
        /// clears its four fields.
        /// </summary>
        [Fact]
        public void CommunicationSettings_AreSavedAndReloaded()
        {
            using (var host = new ToolHost())
            {
                var tool = host.CreateContainer();
                var viewModel = tool.Resolve<CommunicationSettingsViewModel>();
                viewModel.RetrieveCommunicationSettings();
                // A fresh data store starts with the proxy off.
                Assert.False(viewModel.UseProxyServer);

                viewModel.UseProxyServer = true;
                viewModel.ProxyAddress = "proxy.lab.example";
                viewModel.ProxyPort = "3128";
                viewModel.UseProxyAuthentication = true;
                viewModel.ProxyUsername = "operator";
                viewModel.ProxyPassword = "s3cret";
                // The timeout is entered as the string "45", while ParseInterval takes the integer
                // 30.
                viewModel.ConnectionTimeOutInSeconds = "45";
                viewModel.ParseInterval = 30;
                // The OK button and the main model's change flag are read from the same container
                // as the edited view model, so both must see its edits.
                Assert.True(tool.Resolve<MainViewModel>().OkButtonIsEnabled);
                Assert.True(tool.Resolve<IMainModel>().IsProxySettingsChanged);
                Assert.True(tool.Resolve<ICommunicationSettingsModel>().SaveCommunicationSettings());

                var reloaded = host.CreateContainer().Resolve<ICommunicationSettingsModel>();
                Assert.True(reloaded.RetrieveCommunicationSettings());
                Assert.Equal(("proxy.lab.example", "3128", "operator", "s3cret", "45", 30),
                    (reloaded.ProxyAddress, reloaded.ProxyPort, reloaded.ProxyUsername, reloaded.ProxyPassword, reloaded.ConnectionTimeOutInSeconds, reloaded.ParseInterval));

                // Switching the proxy off clears what belongs to it.
                viewModel.UseProxyServer = false;
                // The change is made on the view model but saved through the model from the same
                // container; the test relies on the two seeing the same state.
                Assert.True(tool.Resolve<ICommunicationSettingsModel>().SaveCommunicationSettings());
                var cleared = host.CreateContainer().Resolve<IConnectionSettingsRepository>().Data;
                // The cleared proxy fields become empty strings, not null.
                Assert.Equal((string.Empty, string.Empty, string.Empty, string.Empty), (cleared.ProxyHostName, cleared.ProxyPort, cleared.ProxyUsername, cleared.ProxyPassword));
            }
        }

        /// <summary>
        /// A custom certificate file is copied into the client's Misc folder, and the stored path
        /// becomes the copy's path.
        /// </summary>
        [Fact]
        public void CommunicationSettings_CustomCertificateIsCopiedIntoMisc()
        {
            using (var host = new ToolHost())
            {
                // A unique file name keeps this certificate apart from others that may sit in the
                // Misc folder.
                var certificate = Path.Combine(host.Root, "ca-" + Guid.NewGuid().ToString("N") + ".pem");
                File.WriteAllText(certificate, "certificate");
                // host.SetAside gives the path where the import is expected to land: the IoT
                // Client Misc folder with the source file's name.
                var imported = host.SetAside("IoT Client", "Misc", Path.GetFileName(certificate));
                var tool = host.CreateContainer();
                var model = tool.Resolve<ICommunicationSettingsModel>();
                model.RetrieveCommunicationSettings();
                model.UseCustomSsl = true;
                model.CustomSsl = certificate;

                Assert.True(tool.Resolve<ICommunicationSettingsService>().SaveCommunicationSettings(model));

                Assert.Equal("certificate", File.ReadAllText(imported));
                // After saving, the model's CustomSsl points at the copy in Misc instead of the
                // source file in the temp root.
                Assert.Equal(imported, model.CustomSsl);
                Assert.Equal(imported, host.CreateContainer().Resolve<ICommunicationSettingsService>().RetrieveCustomSslCertificate());
            }
        }

        /// <summary>
        /// An invalid certificate makes the save throw, and neither the certificate copy nor any
        /// other setting is written.
        /// </summary>
        [Fact]
        public void CommunicationSettings_InvalidCertificateIsRejectedBeforeAnythingIsSaved()
        {
            using (var host = new ToolHost())
            {
                var certificate = Path.Combine(host.Root, "broken-" + Guid.NewGuid().ToString("N") + ".pem");
                File.WriteAllText(certificate, "no certificate");
                var model = host.CreateContainer().Resolve<ICommunicationSettingsModel>();
                model.RetrieveCommunicationSettings();
                model.UseCustomSsl = true;
                model.CustomSsl = certificate;
                // A timeout change goes with the bad certificate so the test can show it was not
                // saved either.
                model.ConnectionTimeOutInSeconds = "99";

                var exception = Assert.Throws<FailedToImportSslCertificateException>(() => model.SaveCommunicationSettings());

                Assert.StartsWith("Selected custom SSL certificate is invalid.", exception.Message);
                // The Misc path is built from CommonApplicationData directly and must not exist
                // after the rejected save.
                Assert.False(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Misc", Path.GetFileName(certificate))));
                // The stored timeout is still "15", not the "99" entered above, so the rejection
                // came before anything was written.
                Assert.Equal("15", host.CreateContainer().Resolve<IConnectionSettingsRepository>().Data.ConnectionTimeoutInSeconds);
            }
        }

        /// <summary>
        /// Masking settings are saved with the configuration and reloaded, and turning masking off
        /// again counts as a change that can be saved.
        /// </summary>
        [Fact]
        public async Task ObfuscationSettings_AreSavedWithTheConfigurationAndReloaded()
        {
            using (var host = new ToolHost())
            {
                var tool = host.CreateContainer();
                var obfuscation = tool.Resolve<ObfuscationViewModel>();
                Assert.False(obfuscation.IsObfuscationEnabled);

                obfuscation.IsObfuscationEnabled = true;
                // ViewModels is keyed by field name; "User" is edited here, and "RunName" is
                // checked below to stay unselected.
                var user = obfuscation.ViewModels["User"];
                user.IsObfuscationSelected = true;
                user.ObfuscationMode = ObfuscationModes.Mask;
                user.Mask = "U-XX";
                Assert.True(tool.Resolve<MainViewModel>().OkButtonIsEnabled);
                Assert.True(await tool.Resolve<IMainModel>().SaveConfigurationAsync());

                var stored = host.CreateContainer();
                Assert.True(stored.Resolve<IObfuscationConfigurationRepository>().Data.IsObfuscationEnabled);
                var reloaded = stored.Resolve<ObfuscationViewModel>();
                Assert.True(reloaded.IsObfuscationEnabled);
                Assert.Equal((true, ObfuscationModes.Mask, "U-XX"),
                    (reloaded.ViewModels["User"].IsObfuscationSelected, reloaded.ViewModels["User"].ObfuscationMode, reloaded.ViewModels["User"].Mask));
                Assert.False(reloaded.ViewModels["RunName"].IsObfuscationSelected);

                // turning masking off again is a change that can be saved
                reloaded.IsObfuscationEnabled = false;
                // The OK button of the stored container must see the change made on the view model
                // resolved from that same container.
                Assert.True(stored.Resolve<MainViewModel>().OkButtonIsEnabled);
            }
        }

        /// <summary>
        /// Status lists the parser's state from the configuration file and settings, and reports
        /// reachability through an event.
        /// </summary>
        [Fact]
        public async Task Status_ShowsParserStateAndReachability()
        {
            using (var host = new ToolHost())
            {
                // The test verifier is given one reachable entry; the expected result below marks
                // one of the three checked addresses reachable and the other two not.
                var verifier = new TableUrlConnectionVerifier { Reachable = { "ping login.garlario.com" } };
                var container = host.CreateContainer(verifier);
                var configurationFile = container.Resolve<IConfigurationFileRepository>();
                configurationFile.AddOrUpdateKeyValuePair("last_parse", "2024-05-03T14:07:00Z");
                configurationFile.IncrementKeyValuePair("parse_errors");
                // Two increments give the "parse errors" value "2".
                configurationFile.IncrementKeyValuePair("parse_errors");
                configurationFile.AddOrUpdateKeyValuePair("service_error", configurationFile.ConnectionLost);
                var parserSettings = container.Resolve<IParserSettingsRepository>();
                // With a 60-minute interval, "next parse" is shown one hour after "last parse", in
                // the same year-month-day hours:minutes form.
                parserSettings.Data.ParseIntervalMin = 60;
                parserSettings.SaveChanges();
                var connection = container.Resolve<IConnectionSettingsRepository>();
                connection.Data.SerialNumber = "1234";
                Assert.True(connection.TrySaveChanges());

                var model = container.Resolve<IStatusModel>();
                var urlStatus = new TaskCompletionSource<Dictionary<string, bool>>();
                // The handler is attached before RetrieveStatus because reachability results
                // arrive through this event. TrySetResult keeps a second raise from throwing.
                model.UrlStatusRetrievedAction += results => urlStatus.TrySetResult(results);

                Assert.True(model.RetrieveStatus());

                // The rows must come in this order, with "next parse" between "service error" and
                // "serial number".
                Assert.Equal(new[] { ("last parse", "2024-05-03 14:07"), ("parse errors", "2"), ("service error", "ConnectionLost"), ("next parse", "2024-05-03 15:07"), ("serial number", "1234") },
                    model.Status.Select(pair => (pair.Key, pair.Value)));
                // The test waits at most 10 seconds for the reachability event; Assert.Same fails
                // if the delay finishes first.
                Assert.Same(urlStatus.Task, await Task.WhenAny(urlStatus.Task, Task.Delay(10000)));
                Assert.Equal(new Dictionary<string, bool>
                {
                    { "login.garlario.com", true },
                    { "garlario-iot-hub-prod.azure-devices.net", false },
                    { "https://digital.garlario.com/organizationmanagement", false }
                }, urlStatus.Task.Result);
            }
        }

        /// <summary>
        /// Before any parse, status shows three empty strings, a null serial number and no "next
        /// parse" row.
        /// </summary>
        [Fact]
        public void Status_BeforeAnyParse_ShowsEmptyValues()
        {
            using (var host = new ToolHost())
            {
                var status = host.CreateContainer().Resolve<IStatusService>().RetrieveStatus();

                Assert.Equal(new[] { ("last parse", ""), ("parse errors", ""), ("service error", ""), ("serial number", (string)null) },
                    status.Select(pair => (pair.Key, pair.Value)));
            }
        }

        /// <summary>
        /// The verifier's answer follows the HTTP status code, and an address with nothing
        /// listening gives false.
        /// </summary>
        [Fact]
        public async Task Reachability_IsTheAnswerOfTheAddress()
        {
            var listener = new HttpListener();
            var port = StandInServer.FreeLoopbackPort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The listener is started before the task so requests made below cannot arrive before
            // it listens; GetContext blocks until each request comes in.
            var serving = Task.Run(() =>
            {
                // Two iterations match the two requests sent to this listener; the third request
                // goes to a different free port.
                for (var i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    // Only the path "/up" gets 200; every other path gets 503.
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/up" ? 200 : 503;
                    context.Response.Close();
                }
            });
            using (var host = new ToolHost())
            using (listener)
            {
                var verifier = host.CreateContainer().Resolve<IUrlConnectionVerifier>();

                // A 200 reply gives true, and the 503 reply for "/down" gives false.
                Assert.True(await verifier.VerifyConnectionViaHttpsRequestAsync(new Uri($"http://127.0.0.1:{port}/up")));
                Assert.False(await verifier.VerifyConnectionViaHttpsRequestAsync(new Uri($"http://127.0.0.1:{port}/down")));
                // A port with nothing listening yields false rather than an exception.
                Assert.False(await verifier.VerifyConnectionViaHttpsRequestAsync(new Uri($"http://127.0.0.1:{StandInServer.FreeLoopbackPort()}/")));
                // Awaiting the server task confirms both requests were answered before the
                // listener is disposed.
                await serving;
            }
        }

        /// <summary>
        /// Resetting the parser context stops the client, deletes the parser's status and counters,
        /// leaves only a reset notice in the outbox, and starts the client again.
        /// </summary>
        [Fact]
        public async Task ResetParserContext_StopsTheClient_ForgetsWhatWasParsed_AndStartsItAgain()
        {
            using (var host = new ToolHost())
            {
                // CreateDirectory returns the folder's DirectoryInfo, whose FullName is used to
                // place the status context file inside it.
                var statusContext = Path.Combine(Directory.CreateDirectory(host.SetAside("DataStore", "IoT-Client", "IoT.Client.Parser.GenericParser", "ParserStatus")).FullName, "ParserStatusContext");
                File.WriteAllText(statusContext, "parsed up to 2024-05-03");
                // The cloud message repositories keep their archives beside their data store entries.
                Directory.CreateDirectory(host.SetAside("DataStore", "IoT-Client", "IoT.Client.CloudConnection.Contracts", "IRemainingCloudMessageRepository"));
                Directory.CreateDirectory(host.SetAside("DataStore", "IoT-Client", "IoT.Client.CloudConnection.Contracts", "ILiveDataCloudMessageRepository"));
                var restarter = new RecordingRestarter();
                // The container takes the recording restarter, so the stop and start calls are
                // recorded instead of acting on a running client.
                var container = host.CreateContainer(restarter);
                container.Resolve<IConfigurationFileRepository>().AddOrUpdateKeyValuePair("last_parse", "2024-05-03T14:07:00Z");
                var parserSettings = container.Resolve<IParserSettingsRepository>();
                parserSettings.Data.LastParsedMessageID = 42;
                parserSettings.Data.LastParsedTimestamp = new DateTime(2024, 5, 3);
                parserSettings.SaveChanges();
                // This queued message must be gone after the reset.
                container.Resolve<IRemainingCloudMessageRepository>().EnqueueSave("{\"MessageType\":\"HistoricalData\"}");

                var status = await container.Resolve<MainViewModel>().ResetParserContextFileAsync();

                Assert.Equal(MainViewModel.ResetParsingStatusFlags.AllStepsSuccessful, status);
                // The static restart flag must not be left set after the reset.
                Assert.False(RestartState.IsRestarting);
                Assert.Equal("Stop", restarter.Calls.First());
                // The first recorded call is "Stop", and the last one ends with the entry point
                // executable's name, so the client is started again at the end.
                Assert.EndsWith("Garlario.IoT.Client.EntryPoint.exe", restarter.Calls.Last());
                Assert.False(File.Exists(statusContext));
                var stored = host.CreateContainer();
                Assert.Empty(stored.Resolve<IConfigurationFileRepository>().Get());
                // After the reset, LastParsedMessageID is -1 and LastParsedTimestamp is null,
                // replacing 42 and the stored date.
                Assert.Equal((-1, (DateTime?)null), (stored.Resolve<IParserSettingsRepository>().Data.LastParsedMessageID, stored.Resolve<IParserSettingsRepository>().Data.LastParsedTimestamp));
                // The outbox holds only the notice that it was reset.
                Assert.Contains("ResetToCloud", Assert.Single(stored.Resolve<IRemainingCloudMessageRepository>().Data));
            }
        }
    }
}
