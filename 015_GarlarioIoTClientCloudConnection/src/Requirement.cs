/*
 * Manifest requirements: product groups, architecture and disk space, bound to camelCase JSON
 * keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class Requirement
    {
        [JsonProperty("productGroups")]
        public List<string> ProductGroups { get; set; }

        [JsonProperty("architecture")]
        public string Architecture { get; set; }

        /// <summary>
        /// A missing key leaves DiskSpace at 0.
        /// </summary>
        [JsonProperty("diskSpace")]
        public long DiskSpace { get; set; }
    }
}
