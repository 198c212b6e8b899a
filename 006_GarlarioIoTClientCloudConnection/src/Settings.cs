/*
 * Holds a Service Bus connection string and topic name as settable properties.
 */
namespace Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts
{
    public class Settings
    {
        public string ServiceBusConnectionString { get; set; }

        public string ServiceBusTopicName { get; set; }
    }
}
