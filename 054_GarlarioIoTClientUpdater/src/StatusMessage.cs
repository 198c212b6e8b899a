/*
 * Carries one update status record, with its time kept as a string, an error code and details, and
 * a message type.
 */
using Garlario.IoT.Client.ConfigurationManagement.Contracts;

namespace Garlario.IoT.Client.Updater
{
    public class StatusMessage
    {
        public string Status { get; set; }

        public string UpdateTime { get; set; }

        public string Message { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorDetails { get; set; }

        public string Id { get; set; }

        public MessageType MessageType { get; set; }
    }
}
