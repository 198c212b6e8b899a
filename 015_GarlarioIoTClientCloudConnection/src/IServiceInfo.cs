namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Service addresses and ports are all strings.
    /// </summary>
    public interface IServiceInfo
    {
               string HostName { get; set; }

        string ServiceScheme { get; set; }

        /// <summary>
        /// Port and ServicePort are separate settings.
        /// </summary>
        string Port { get; set; }

        string ServiceName { get; set; }

        string LabListServiceUrl { get; set; }

        string RegisterInstrumentServiceUri { get; set; }

        string CheckAuthenticationServiceUri { get; set; }

        /// <summary>
        ///     Gets or sets the alias update service port.
        /// </summary>
        /// <value>
        ///     The alias update service port.
        /// </value>
        string ServicePort { get; set; }

        string ServiceExeName { get; set; }

        string UrlPostUpdate { get; set; }

        string UrlPostGet { get; set; }

        #region Public methods


        /// <summary>
        /// Gets the hostname 
        /// </summary>
        /// <returns>
        /// resolved IP of the IoT hub WITHOUT trailing dot
        /// </returns>
        string GetHostname();

        /// <summary>
        /// Returns the certificate as a string.
        /// </summary>
        string GetCertificate();

        #endregion

        string SignInService { get; set; }
    }
}
