/*
 * Contract for a service that loads and saves messages through GetAndSaveMessagesFromCloud, then
 * looks up a field by type and field name, returns the last message of a type, or removes one.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="INotificationMessagingService" />.
    /// </summary>
    public interface INotificationMessagingService
    {
        string GetMessageByTypeAndField(string type, string field);

        INotificationMessage GetLastMessage(string type);

        void Remove(INotificationMessage message);

        void GetAndSaveMessagesFromCloud();
    }
}
