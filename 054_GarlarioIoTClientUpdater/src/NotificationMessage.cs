/*
 * Holds one notification: its id, a type string and a string-to-string payload.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.Updater
{
    public class NotificationMessage
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public Dictionary<string, string> Payload { get; set; }
    }
}
