/*
 * Live-view message: text content, a timestamp, and the message type and severity held as strings.
 */
using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class LiveMessagePayload
    {
        public string Content { get; set; }
        public DateTime DateTime { get; set; }
        public string MessageType { get; set; }
        public string MessageSeverity { get; set; }
    }
}
