/*
 * Property update: resource id, type, string value and last-updated time.
 */
using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class PropertyUpdatePayload
    {
        public string ResourceId { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public DateTime LastUpdatedOn { get; set; }
    }
}
