/*
 * Builds the web proxy for outgoing connections from the stored connection settings and reads them
 * again on every call. A missing host name means no proxy and a null result. Otherwise the port
 * and optional credentials come from the same settings.
 */
using System.Net;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    [ImplementsDIType(typeof(IWebProxyProvider))]
    internal class WebProxyProvider : IWebProxyProvider
    {
        private const int DefaultProxyPortNumber = 443;

        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly ILoggingChannel _loggingChannel;

        public WebProxyProvider(IConnectionSettingsRepository connectionSettingsRepository, ILoggingChannelFactory loggingChannelFactory)
        {
            _connectionSettingsRepository = connectionSettingsRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(WebProxyProvider));
        }

        public IWebProxy GetConfiguredProxy()
        {
            var settingsData = _connectionSettingsRepository.Data;
            if (string.IsNullOrWhiteSpace(settingsData.ProxyHostName))
            {
                _loggingChannel.Log(() => "No proxy settings found");
                return null;
            }

            // Port text that isn't an integer, including null or blank, falls back to 443. For
            // example, host "proxy.local" with port "" gives proxy.local:443.
            bool isProxyPortNumber = int.TryParse(settingsData.ProxyPort, out int portNumber);
            if (!isProxyPortNumber)
            {
                _loggingChannel.Log(() => "No proxy port configured. Use default port");
                portNumber = DefaultProxyPortNumber;
            }

            var webProxy = new WebProxy(settingsData.ProxyHostName, portNumber);
            _loggingChannel.Log(() => $"Use proxy host {settingsData.ProxyHostName} and port {portNumber}");

            // Credentials are attached only when a user name is set. The password is passed as
            // stored, even if it is empty or null.
            if (!string.IsNullOrWhiteSpace(settingsData.ProxyUsername))
            {
                _loggingChannel.Log(() => "Proxy credentials found");
                webProxy.Credentials = new NetworkCredential(settingsData.ProxyUsername, settingsData.ProxyPassword);
            }

            return webProxy;
        }
    }
}
