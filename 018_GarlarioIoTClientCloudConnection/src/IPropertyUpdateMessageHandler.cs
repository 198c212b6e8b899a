namespace Garlario.IoT.Client.CloudConnection.PropertyUpdater
{
    /// <summary>
    /// Takes the property updates the PropertyUpdaterModule keeps and applies them on the client.
    /// </summary>
    public interface IPropertyUpdateMessageHandler
    {
        void ListenPropertyUpdateCloudMessages();
    }
}
