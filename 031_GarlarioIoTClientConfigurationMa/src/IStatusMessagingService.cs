namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="IStatusMessagingService" />.
    /// </summary>
    public interface IStatusMessagingService
    {
        /// <summary>
        /// The SendMessage.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        bool SendMessage(
            IStatusMessage statusMessage,
            bool cancelUpdate = false,
            bool saveMessageIfFailsToSend = true);

        /// <summary>
        /// The SendPendingMessages.
        /// </summary>
        void SendPendingMessages();
    }
}
