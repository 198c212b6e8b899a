/*
 * Service contract that retrieves each communication setting on its own, mostly as strings with
 * the parse interval as an int. It takes the whole model when setting the proxy values and when
 * saving.
 */
using Garlario.IoT.Client.ConfigurationTool.Model;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface ICommunicationSettingsService : IService
    {
        int RetrieveParseInterval();
        string RetrieveProxyAddress();
        string RetrieveProxyPort();
        string RetrieveProxyUserName();
        string RetrieveProxyPassword();
        string RetrieveConnectionTimeout();
        string RetrieveServicePort();
        string RetrieveServiceHostname();
        string RetrieveServiceScheme();
        string RetrieveCustomSslCertificate();
        string RetrieveCheckAuthenticationServicePath();

        void SetProxySettings(ICommunicationSettingsModel model);

        bool SaveCommunicationSettings(ICommunicationSettingsModel model);
    }
}
