/*
 * One manifest file entry, its name and hash bound to the JSON keys name and hash.
 */
using Newtonsoft.Json;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class RemoteDeploymentFile
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("hash")]
        public string Hash { get; set; }
    }
}
