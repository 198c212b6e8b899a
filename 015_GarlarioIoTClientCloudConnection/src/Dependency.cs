/*
 * One manifest dependency, bound by Newtonsoft to the JSON keys name, upgradeCode and version.
 */
using Newtonsoft.Json;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class Dependency
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("upgradeCode")]
        public string UpgradeCode { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

    }
}
