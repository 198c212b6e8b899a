/*
 * Release-note reference in a manifest, bound to the JSON key "file".
 */
using Newtonsoft.Json;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class ReleaseNote
    {
        [JsonProperty("file")]
        public string File { get; set; }
    }
}
