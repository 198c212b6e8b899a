namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="IIpService" />.
    /// </summary>
    public interface IIpService
    {
        /// <summary>
        /// The CheckConnection.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        bool CheckConnection();
    }
}
