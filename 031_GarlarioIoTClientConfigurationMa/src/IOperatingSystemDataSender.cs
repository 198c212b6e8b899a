namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="IOperatingSystemDataSender" />.
    /// </summary>
    public interface IOperatingSystemDataSender
    {
        /// <summary>
        /// The SendOsDataToIoTHub.
        /// </summary>
        void SendOsDataToIoTHub();
    }
}
