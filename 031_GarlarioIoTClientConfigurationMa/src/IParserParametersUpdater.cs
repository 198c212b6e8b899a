namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="IParserParametersUpdater" />.
    /// </summary>
    public interface IParserParametersUpdater
    {
        /// <summary>
        /// The Update.
        /// </summary>
        void Update();
    }
}
