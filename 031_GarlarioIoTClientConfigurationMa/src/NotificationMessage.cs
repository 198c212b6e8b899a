/*
 * Plain notification message model; Payload starts null, so callers must create the dictionary
 * before they add entries.
 */
using System;
using System.Collections.Generic;
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public class NotificationMessage : INotificationMessage
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public Dictionary<string, string> Payload { get; set; }
    }
}
