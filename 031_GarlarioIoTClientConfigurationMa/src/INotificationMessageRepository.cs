using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="INotificationMessageRepository" />.
    /// </summary>
    public interface INotificationMessageRepository
    {
        void SaveChanges();

        /// <summary>
        /// Gets or sets the Messages.
        /// </summary>
        List<INotificationMessage> Messages { get; set; }

        /// <summary>
        /// The Clear.
        /// </summary>
        void Clear();

        /// <summary>
        /// The AddMessages.
        /// </summary>
        /// <param name="messages">The messages<see cref="List{INotificationMessage}"/>.</param>
        void AddMessages(List<INotificationMessage> messages);

        /// <summary>
        /// Lookup by message type plus a field name inside Payload; returns a single string.
        /// </summary>
        string GetMessageByTypeAndField(string type, string field);

        /// <summary>
        /// Takes the MessageType enum here, while the lookup above takes the type as a string.
        /// </summary>
        string GetLastMessageIdForType(MessageType type);

        /// <summary>
        /// Removes a message by its Id.
        /// </summary>
        void Delete(string notificationMessageId);
    }
}
