/*
 * Reads and writes the tool's communication settings: connection timeout, parse interval, service
 * endpoint values, proxy host, port and credentials, and a custom SSL certificate. Each getter
 * reads one value from the connection or parser settings repository held by ServiceBase and logs
 * it. SaveCommunicationSettings compares each model value with the one recorded in
 * model.LastUpdated and writes only what differs. Parse interval and timeout are saved at once by
 * their helpers. Certificate and proxy changes are staged in ConnectionSettingsRepository.Data and
 * saved together at the end. SetProxySettings copies proxy and certificate values into the
 * repository data without saving them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Garlario.IoT.Client.ConfigurationTool.DataHarvester;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    /// <see cref="ICommunicationSettingsService"/>
    internal class CommunicationSettingsService : ServiceBase, ICommunicationSettingsService
    {
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationSettingsService"/> class.
        /// </summary>
        /// <param name="loggingChannelFactory">Contract for the logging service.</param>
        /// <param name="repository">Contract for the repositories of the application.</param>
        public CommunicationSettingsService(ILoggingChannelFactory loggingChannelFactory, IRepositoryHolder repository) :
            base(repository)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CommunicationSettingsService));
        }

        /// <see cref="ICommunicationSettingsService.RetrieveConnectionTimeout"/>
        public string RetrieveConnectionTimeout()
        {
            // The timeout is kept as a string in the repository and returned as is, without
            // parsing.
            var connectionTimeOutInSeconds = ConnectionSettingsRepository.Data.ConnectionTimeoutInSeconds;

            _loggingChannel.Log(() => $"Read Connection timeout from repository {connectionTimeOutInSeconds}.");

            return connectionTimeOutInSeconds;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveParseInterval"/>
        public int RetrieveParseInterval()
        {
            // Returned exactly as stored; SaveParseInterval writes this same field.
            var parseInterval = ParserSettingsRepository.Data.ParseIntervalMin;

            _loggingChannel.Log(() => $"Read parse internal from repository {parseInterval}.");

            return parseInterval;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveProxyAddress"/>
        public string RetrieveProxyAddress()
        {
            var proxyHostName = ConnectionSettingsRepository.Data.ProxyHostName;

            _loggingChannel.Log(() => $"Read proxy address from repository {proxyHostName}.");

            return proxyHostName;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveProxyPassword"/>
        public string RetrieveProxyPassword()
        {
            var proxyPassword = ConnectionSettingsRepository.Data.ProxyPassword;

            // Unlike the other getters, only the fact of the read is logged, so the password value
            // never reaches the log.
            _loggingChannel.Log(() => "Read proxy password from repository.");

            return proxyPassword;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveProxyPort"/>
        public string RetrieveProxyPort()
        {
            var proxyPort = ConnectionSettingsRepository.Data.ProxyPort;

            _loggingChannel.Log(() => $"Read proxy port from repository {proxyPort}.");

            return proxyPort;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveProxyUserName"/>
        public string RetrieveProxyUserName()
        {
            var proxyUsername = ConnectionSettingsRepository.Data.ProxyUsername;

            _loggingChannel.Log(() => $"Read proxy username from repository {proxyUsername}.");

            return proxyUsername;
        }

        #region Service Settings

        /// <see cref="ICommunicationSettingsService.RetrieveServicePort"/>
        public string RetrieveServicePort()
        {
            var servicePort = ConnectionSettingsRepository.Data.ServicePort;

            _loggingChannel.Log(() => $"Read service port from repository {servicePort}.");

            return servicePort;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveServiceHostname"/>
        public string RetrieveServiceHostname()
        {
            // The hostname comes from GetHostname on the settings data rather than from a plain
            // field read like the other getters.
            var serviceHostname = ConnectionSettingsRepository.Data.GetHostname();

            _loggingChannel.Log(() => $"Read service hostname from repository {serviceHostname}.");

            return serviceHostname;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveServiceScheme"/>
        public string RetrieveServiceScheme()
        {
            var serviceScheme = ConnectionSettingsRepository.Data.ServiceScheme;

            _loggingChannel.Log(() => $"Read service scheme from repository {serviceScheme}.");

            return serviceScheme;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveCheckAuthenticationServicePath"/>
        public string RetrieveCheckAuthenticationServicePath()
        {
            // The stored path is returned alone; it is not combined here with the scheme or
            // hostname.
            var authenticationUri = ConnectionSettingsRepository.Data.CheckAuthenticationServiceUri;

            _loggingChannel.Log(() => $"Read authentication service Uri from repository {authenticationUri}.");

            return authenticationUri;
        }

        /// <see cref="ICommunicationSettingsService.RetrieveCustomSslCertificate"/>
        public string RetrieveCustomSslCertificate()
        {
            var customSslCertificate = ConnectionSettingsRepository.Data.CustomSsl;

            _loggingChannel.Log(() => $"Read custom Ssl certificate name from repository {customSslCertificate}.");

            return customSslCertificate;
        }

        #endregion Service Settings


        /// <see cref="ICommunicationSettingsService.SaveCommunicationSettings"/>
        public bool SaveCommunicationSettings(ICommunicationSettingsModel model)
        {
            // Collects name/value pairs for the proxy fields that changed; each proxy helper adds
            // an entry only when its value differs from LastUpdated.
            var lastUpdateProperties = new Dictionary<string, string>();

            // Parse interval and timeout are saved right away by their own helpers, independent of
            // the proxy and certificate result computed below.
            SaveParseInterval(model);

            SaveConnectionTimeOut(model);

            // Certificate handling runs first and can throw FailedToImportSslCertificateException,
            // in which case no proxy value is staged and nothing further is saved.
            var connectionSettingsState = SetCustomSsl(model);

            // save proxy host name
            connectionSettingsState &= SaveProxyHost(model, connectionSettingsState, lastUpdateProperties);

            // save proxy port
            connectionSettingsState &= SaveProxyPort(model, connectionSettingsState, lastUpdateProperties);

            // save proxy username
            connectionSettingsState &= SaveProxyUsername(model, connectionSettingsState, lastUpdateProperties);

            // save proxy password
            connectionSettingsState &= SaveProxyPassword(model, connectionSettingsState, lastUpdateProperties);

            // Each proxy helper returns the incoming state when its value is unchanged and true
            // when it staged a change, and &= keeps a false once it appears. The connection
            // settings are saved only while the state is still true. Example: certificate true,
            // host changed (true), port, username and password unchanged (true), so TrySaveChanges
            // runs.
            if (connectionSettingsState)
            {
                // A failed save returns false before the status line is logged.
                if (!ConnectionSettingsRepository.TrySaveChanges())
                {
                    return false;
                }
            }

            _loggingChannel.Log(() => $"Saved communication settings repository status {connectionSettingsState}.");

            return connectionSettingsState;
        }

        /// <see cref="ICommunicationSettingsService.SetProxySettings"/>
        public void SetProxySettings(ICommunicationSettingsModel model)
        {
            // init repository proxy settings
            ConnectionSettingsRepository.Data.ProxyHostName = model.ProxyAddress;
            ConnectionSettingsRepository.Data.ProxyPort = model.ProxyPort;
            ConnectionSettingsRepository.Data.ProxyUsername = model.ProxyUsername;
            ConnectionSettingsRepository.Data.ProxyPassword = model.ProxyPassword;
            // The certificate path is copied as given, without the import into the shared folder
            // that SetCustomSsl performs.
            ConnectionSettingsRepository.Data.CustomSsl = model.CustomSsl;

            // Nothing is saved here; the values stay in the repository data until a later save
            // persists them.
            _loggingChannel.Log(() => "Successfully initialized proxy settings for communication.");
        }

        private void SaveParseInterval(ICommunicationSettingsModel model)
        {
            // LastUpdated holds strings, so the int is formatted with the invariant culture before
            // comparing; e.g. ParseInterval 15 against a recorded "15" skips the write.
            if (model.LastUpdated[ParameterNames.PARSE_INTERVAL] != model.ParseInterval.ToString(CultureInfo.InvariantCulture))
            {
                ParserSettingsRepository.Data.ParseIntervalMin = model.ParseInterval;
                // This saves the parser settings repository, separate from the connection settings
                // save at the end of SaveCommunicationSettings.
                ParserSettingsRepository.SaveChanges();

                _loggingChannel.Log(() => "Successfully saved parse interval to repository.");
            }
        }

        private void SaveConnectionTimeOut(ICommunicationSettingsModel model)
        {
            // Both sides are strings and are compared directly; only a different value is written.
            if (!string.Equals(model.LastUpdated[ParameterNames.CONNECTION_TIMEOUT],
                model.ConnectionTimeOutInSeconds, StringComparison.CurrentCulture))
            {
                ConnectionSettingsRepository.Data.ConnectionTimeoutInSeconds = model.ConnectionTimeOutInSeconds;

                // Saved at once with its own TrySaveChanges call, before any certificate or proxy
                // value is staged in the same data.
                ConnectionSettingsRepository.TrySaveChanges();

                _loggingChannel.Log(() => "Successfully saved connection timeout to repository.");
            }
        }

        private bool SaveProxyHost(ICommunicationSettingsModel model, bool connectionSettingsState, IDictionary<string, string> values)
        {
            // With no proxy server the address is blanked on the model, so a previously stored
            // host is cleared by the comparison below.
            if (!model.UseProxyServer)
            {
                model.ProxyAddress = string.Empty;
            }

            // Unchanged value: the state is passed on as received, so this field neither sets nor
            // clears it.
            if (model.LastUpdated[ParameterNames.PROXY_ADDRESS] == model.ProxyAddress)
            {
                return connectionSettingsState;
            }

            // Only staged in Data; the save happens in SaveCommunicationSettings.
            ConnectionSettingsRepository.Data.ProxyHostName = model.ProxyAddress;
            values.Add("ProxyAddress", model.ProxyAddress);
            _loggingChannel.Log(() => "Successfully saved proxy host to repository.");

            // A staged change reports true whatever the incoming state; the caller's &= still
            // keeps an earlier false.
            return true;
        }

        private bool SaveProxyPort(ICommunicationSettingsModel model, bool connectionSettingsState, IDictionary<string, string> values)
        {
            // Same pattern as SaveProxyHost: cleared when no proxy is used, then staged only if
            // different from LastUpdated.
            if (!model.UseProxyServer)
            {
                model.ProxyPort = string.Empty;
            }

            if (model.LastUpdated[ParameterNames.PROXY_PORT] == model.ProxyPort)
            {
                return connectionSettingsState;
            }

            ConnectionSettingsRepository.Data.ProxyPort = model.ProxyPort;
            values.Add("ProxyPort", model.ProxyPort);
            _loggingChannel.Log(() => "Successfully saved proxy port to repository.");

            return true;
        }

        private bool SaveProxyUsername(ICommunicationSettingsModel model, bool connectionSettingsState, IDictionary<string, string> values)
        {
            // Credentials are cleared when either the proxy or proxy authentication is off; e.g.
            // proxy on with authentication off stores an empty username.
            if (!model.UseProxyServer || !model.UseProxyAuthentication)
            {
                model.ProxyUsername = string.Empty;
            }

            if (model.LastUpdated[ParameterNames.PROXY_USERNAME] == model.ProxyUsername)
            {
                return connectionSettingsState;
            }

            ConnectionSettingsRepository.Data.ProxyUsername = model.ProxyUsername;
            values.Add("ProxyUsername", model.ProxyUsername);
            _loggingChannel.Log(() => "Successfully saved proxy username to repository.");

            return true;
        }

        private bool SaveProxyPassword(ICommunicationSettingsModel model, bool connectionSettingsState, IDictionary<string, string> values)
        {
            // Same clearing rule as the username, so both credentials are emptied together.
            if (!model.UseProxyServer || !model.UseProxyAuthentication)
            {
                model.ProxyPassword = string.Empty;
            }

            if (model.LastUpdated[ParameterNames.PROXY_PASSWORD] == model.ProxyPassword)
            {
                return connectionSettingsState;
            }

            ConnectionSettingsRepository.Data.ProxyPassword = model.ProxyPassword;
            values.Add("ProxyPassword", model.ProxyPassword);
            _loggingChannel.Log(() => "Successfully saved proxy password to repository.");

            return true;
        }

        private bool SetCustomSsl(ICommunicationSettingsModel model)
        {
            // Shared import folder under the common application data folder; it is created if
            // missing before any copy.
            var location = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                "Garlario", "IoT Client", "Misc");

            if (!Directory.Exists(location))
            {
                Directory.CreateDirectory(location);
            }

            // A certificate is imported only when custom SSL is enabled and a non-blank path is
            // given.
            if (model.UseCustomSsl && !string.IsNullOrWhiteSpace(model.CustomSsl))
            {
                var file = new FileInfo(model.CustomSsl);
                // The destination keeps the file name; e.g. D:\certs\client.pem maps to
                // <CommonApplicationData>\Garlario\IoT Client\Misc\client.pem.
                var destination = Path.Combine(location, file.Name);

                // If the model already points at the imported copy, as on a second save, the copy
                // is skipped because source and destination are the same file; the comparison is
                // case-sensitive.
                if (!model.CustomSsl.Equals(destination, StringComparison.InvariantCulture))
                {
                    try
                    {
                        // Overwrite is true, so an earlier import with the same file name is
                        // replaced.
                        File.Copy(model.CustomSsl, destination, true);
                        _loggingChannel.Log(() => "Successfully imported Ssl certificate.");
                    }
                    catch (Exception e)
                    {
                        // The original exception is only logged; the caller receives
                        // FailedToImportSslCertificateException with a fixed message.
                        _loggingChannel.LogException(() => "Failed to import Ssl certificate.", e);
                        throw new FailedToImportSslCertificateException("Failed to import Ssl certificate.");
                    }
                }

                // Repository and model now both hold the imported path, so the next save finds
                // them equal at the check above.
                ConnectionSettingsRepository.Data.CustomSsl = destination;
                model.CustomSsl = destination;
                return true;
            }

            // Custom SSL off or no path given: the stored path is cleared in both the repository
            // and the model.
            if (string.IsNullOrWhiteSpace(model.CustomSsl) || !model.UseCustomSsl)
            {
                ConnectionSettingsRepository.Data.CustomSsl = string.Empty;
                model.CustomSsl = string.Empty;
                return true;
            }

            return false;
        }
    }
}
