namespace Garlario.IoT.Client.ConfigurationManagement.D300
{
    using Garlario.IoT.Client.ConfigurationManagement.Contracts;

    /// <summary>
    /// Hardware configuration sender; this platform sends no hardware configuration.
    /// </summary>
    public class HardwareSender : IConfigurationHardwareSender
    {
        /// <inheritdoc />
        public void Send()
        {
        }
    }
}
