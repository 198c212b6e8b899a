namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="IStatusMessageRepository" />.
    /// </summary>
    public interface IStatusMessageRepository
    {
        /// <summary>
        /// Gets the Messages.
        /// </summary>
        List<IStatusMessage> Messages { get; }

        /// <summary>
        /// The Clear.
        /// </summary>
        void Clear();

        /// <summary>
        /// The AddMessage.
        /// </summary>
        /// <param name="statusMessage">The statusMessage<see cref="IStatusMessage"/>.</param>
        void AddMessage(IStatusMessage statusMessage);

        /// <summary>
        /// The DeleteMessages.
        /// </summary>
        /// <param name="messages">The messages<see cref="List{IStatusMessage}"/>.</param>
        void DeleteMessages(List<IStatusMessage> messages);
    }
}
