/*
 * Contract for a notification message with an id, a type and a string key-value payload.
 */
using System;
using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface INotificationMessage
    {
        string Id { get; set; }
        string Type { get; set; }
        Dictionary<string, string> Payload { get; set; }
    }
}
