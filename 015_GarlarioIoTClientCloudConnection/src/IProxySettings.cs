namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Contains Proxy settings
    /// </summary>
    public interface IProxySettings
    {
        #region Properties

        /// <summary>
        ///     Gets or sets the proxy hostname.
        /// </summary>
        /// <value>
        ///     The proxy hostname.
        /// </value>
        string ProxyHostName { get; set; }

        /// <summary>
        ///     Gets or sets the proxy username.
        /// </summary>
        /// <value>
        ///     The proxy username.
        /// </value>
        string ProxyUsername { get; set; }

        /// <summary>
        ///     Gets or sets the proxy password.
        /// </summary>
        /// <value>
        ///     The proxy password.
        /// </value>
        string ProxyPassword { get; set; }

        /// <summary>
        /// Proxy port is held as a string, so it needs parsing and validating where it is used.
        /// </summary>
        string ProxyPort { get; set; }

        #endregion
    }
}
