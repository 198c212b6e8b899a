namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="IConfigurationSoftwareSender" />.
    /// </summary>
    public interface IConfigurationSoftwareSender
    {
        /// <summary>
        /// The Send.
        /// </summary>
        void Send();
    }
}
