/*
 * Runs the setup process. It resolves its services from the setup container and first tries an
 * unattended registration. Otherwise it builds a registration request from the settings stored on
 * this machine and shows a WPF progress window that registers the instrument. Once that window has
 * closed after a successful registration, the client entry point is started. The single
 * RepositoryHolder built here is handed to both the auto-registration and SetupHelper, so they
 * work on the same settings repository.
 */
using System;
using System.Windows;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Setup
{
    internal static class Program
    {
        /// <summary>
        /// WPF needs the UI thread in a single-threaded apartment; the Application and the progress
        /// window created in ShowRegistrationProgress both run on this thread.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var instanceFactory = InstanceFactory.Instance();

            var loggingChannelFactory = instanceFactory.Get<ILoggingChannelFactory>();
            var repositoryHolder = new RepositoryHolder(instanceFactory.Get<IConnectionSettingsRepository>());
            var restApiClient = instanceFactory.Get<IRestApiClient>();
            var instrumentRegistration = instanceFactory.Get<IInstrumentRegistration>();
            var auth0Service = instanceFactory.Get<IAuth0Service>();

            // With AutoRegistration.json present this registers unattended and ends the process.
            new AutoRegistration(repositoryHolder, loggingChannelFactory, restApiClient, instrumentRegistration, auth0Service)
                .TryRegisterAsync().GetAwaiter().GetResult();

            var setupHelper = new SetupHelper(repositoryHolder, loggingChannelFactory, restApiClient, instrumentRegistration, auth0Service);
            var registrationRequest = CreateRegistrationRequest(repositoryHolder,
                                                                instanceFactory.Get<IParserSettingsRepository>(),
                                                                instanceFactory.Get<IConfigurationManagementRepository>());
            ShowRegistrationProgress(setupHelper, registrationRequest);
        }

        /// <summary>
        /// The registration request from the instrument settings stored on this machine.
        /// </summary>
        private static RegistrationRequestModel CreateRegistrationRequest(RepositoryHolder repositoryHolder,
                                                                          IParserSettingsRepository parserSettingsRepository,
                                                                          IConfigurationManagementRepository configurationManagementRepository)
        {
            var connectionSettings = repositoryHolder.ConnectionSettingsRepository.Data;
            // The offset is taken for the current local time, so it includes daylight saving if
            // that is active now.
            var timeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            return new RegistrationRequestModel
            {
                HistoricalLogPath = parserSettingsRepository.Data.HistoricalLogPath,
                ApplicationLogPath = parserSettingsRepository.Data.ApplicationLogPath,
                DeviceType = parserSettingsRepository.Data.DeviceType,
                Size = configurationManagementRepository.InstrumentId.Size,
                SerialNo = connectionSettings.SerialNumber,
                Alias = connectionSettings.Alias,
                Location = connectionSettings.Location,
                CustomSsl = connectionSettings.CustomSsl,
                TimeZone = (timeZoneOffset < TimeSpan.Zero ? "-" : "+") + timeZoneOffset.ToString(@"hh\:mm")
            };
        }

        private static void ShowRegistrationProgress(SetupHelper setupHelper, RegistrationRequestModel registrationRequest)
        {
            // Application.Run below blocks until the window closes, so the response check only
            // runs after the registration session is over.
            var application = new Application();
            using (var progressWindow = new InstrumentRegistrationProgress(setupHelper, registrationRequest))
            {
                // Registration starts once the window has loaded, so the progress UI is already
                // visible while the request runs.
                progressWindow.Loaded += async (sender, e) => await progressWindow.RegisterInstrumentAsync();
                application.Run(progressWindow);

                // If no response was set, or the response is unsuccessful, the client is not
                // started and Setup just returns from Main.
                if (progressWindow.RegistrationResponse is not null && progressWindow.RegistrationResponse.IsSuccessfulRegistered)
                {
                    setupHelper.StartEntryPoint();
                }
            }
        }
    }
}
