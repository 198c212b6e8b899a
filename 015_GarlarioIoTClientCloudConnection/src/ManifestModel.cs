/*
 * Deployment manifest read with Newtonsoft, each property bound to a camelCase JSON key. It nests
 * requirements, a file list, release notes and dependencies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class ManifestModel
    {
        /// <summary>
        /// The key is literally $schema, which no C# property name can spell, so an explicit name
        /// is needed.
        /// </summary>
        [JsonProperty("$schema")]
        public string Schema { get; set; }

        [JsonProperty("entryPoint")]
        public string EntryPoint { get; set; }

        [JsonProperty("restart")]
        public bool Restart { get; set; }
        [JsonProperty("productCode")]
        public string ProductCode { get; set; }

        [JsonProperty("upgradeCode")]
        public string UpgradeCode { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// CreatedOn stays a string, so its format is not checked during deserialization.
        /// </summary>
        [JsonProperty("createdOn")]
        public string CreatedOn { get; set; }

        [JsonProperty("requirements")]
        public Requirement Requirements { get; set; }

        /// <summary>
        /// Each entry holds a name and a hash; the list stays null when the key is absent.
        /// </summary>
        [JsonProperty("files")]
        public List<RemoteDeploymentFile> Files { get; set; }

        [JsonProperty("releaseNotes")]
        public ReleaseNote ReleaseNotes { get; set; }

        [JsonProperty("dependencies")]
        public List<Dependency> Dependencies { get; set; }

        [JsonProperty("signature")]
        public string Signature { get; set; }
    }
}
