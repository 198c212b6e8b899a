/*
 * Compares two manifests by serializing each to compact JSON with Json.NET and comparing the
 * strings ordinally. A null argument never matches, not even another null.
 */
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class VerifyService : IVerifyService
    {
        public bool AreManifestContentsSame(ManifestModel manifest1, ManifestModel manifest2)
        {
            if (manifest1 is null || manifest2 is null) return false;
            var manifest1Str = JsonConvert.SerializeObject(manifest1, Formatting.None);
            var manifest2Str = JsonConvert.SerializeObject(manifest2, Formatting.None);
            return manifest1Str.Equals(manifest2Str);
        }
    }
}
