using Garlario.IoT.Client.CloudConnection.Register.Contracts;

namespace Garlario.IoT.Client.Setup.Models
{
    /// <summary>
    /// Content of AutoRegistration.json: the registration request plus the proxy settings.
    /// </summary>
    public class AutoRegister : RegistrationRequestModel
    {
        public string ProxyHostName { get; set; }

        public string ProxyPort { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }
    }
}
