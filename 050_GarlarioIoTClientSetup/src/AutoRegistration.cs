/*
 * Runs a one-time automatic instrument registration driven by an optional JSON file in the
 * machine-wide application data folder. GetAutoRegistrationInfo reads and deserializes the file
 * and stamps it with the local UTC offset. TryRegisterAsync copies the file's proxy values into
 * the connection settings and saves them. It then requests an access token, registers the
 * instrument with it and, on success, starts the entry point through the setup helper.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.IoT.Client.Setup.Models;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Setup
{
    public class AutoRegistration
    {
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly IInstrumentRegistration _instrumentRegistration;
        private readonly ILoggingChannel _loggingChannel;
        private readonly SetupHelper _setupHelper;
        private readonly IAuth0Service _auth0Service;

        public AutoRegistration(RepositoryHolder repositoryHolder,
                                ILoggingChannelFactory loggingChannelFactory,
                                IRestApiClient restApiClient,
                                IInstrumentRegistration instrumentRegistration,
                                IAuth0Service auth0Service)
        {
            _auth0Service = auth0Service;
            _instrumentRegistration = instrumentRegistration;
            _connectionSettingsRepository = repositoryHolder.ConnectionSettingsRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(AutoRegistration));
            _setupHelper = new SetupHelper(repositoryHolder, loggingChannelFactory, restApiClient, instrumentRegistration, auth0Service);
        }

        public async Task TryRegisterAsync()
        {
            AutoRegister? registerInfo = GetAutoRegistrationInfo();

            if (registerInfo is null)
            {
                return;
            }

            try
            {
                // Proxy values are stored and saved before the token request and registration call
                // run.
                _connectionSettingsRepository.Data.ProxyHostName = registerInfo.ProxyHostName;
                _connectionSettingsRepository.Data.ProxyPort = registerInfo.ProxyPort;
                _connectionSettingsRepository.Data.ProxyUsername = registerInfo.ProxyUsername;
                _connectionSettingsRepository.Data.ProxyPassword = registerInfo.ProxyPassword;
                _connectionSettingsRepository.TrySaveChanges();

                var accessToken = await _auth0Service.GetAccessTokenAsync("Auto Registration - Authenticating Instrument Registration");
                var registerResult = await _instrumentRegistration.RegisterAsync(accessToken, registerInfo);

                // A null result or an unsuccessful registration is not logged here; control goes
                // straight to the exit below.
                if (registerResult is not null && registerResult.IsSuccessfulRegistered)
                {
                    _setupHelper.StartEntryPoint();
                    _loggingChannel.Log(() => "Instrument has registered successfully");
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Can not register the instrument", e);
            }

            // Reached after success, failure and caught exceptions alike, so exit code 0 does not
            // signal success. Only a missing, empty or unparsable file makes this method return to
            // its caller.
            Environment.Exit(0);
        }

        private AutoRegister? GetAutoRegistrationInfo()
        {
            // Joins CommonApplicationData with a fixed vendor and product subfolder.
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                        "Garlario", "IoT Client", "AutoRegistration.json");

            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                var json = File.ReadAllText(filePath);
                var settings = JsonConvert.DeserializeObject<AutoRegister>(json);

                // Deserialization yields null for empty content or a JSON null literal.
                if (settings is null)
                {
                    return null;
                }

                // Uses DateTime.Now, so the offset reflects daylight saving in effect at this
                // moment.
                TimeSpan tmspn = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                // The hh format drops the sign, so it is prefixed by hand: an offset of -05:00
                // gives "-05:00", +05:30 gives "+05:30", and zero gives "+00:00".
                settings.TimeZone = (tmspn < TimeSpan.Zero ? "-" : "+") + tmspn.ToString(@"hh\:mm");

                return settings;
            }
            catch (Exception e)
            {
                // Read and parse errors are logged and treated like an absent file, so no exit
                // follows.
                _loggingChannel.LogException(() => "Can not parse AutoRegistration.json to object", e);
                return null;
            }
        }
    }
}
