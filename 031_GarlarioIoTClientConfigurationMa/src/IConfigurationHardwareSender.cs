namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="IConfigurationHardwareSender" />.
    /// </summary>
    public interface IConfigurationHardwareSender
    {
        /// <summary>
        /// The Send.
        /// </summary>
        void Send();
    }
}
