/*
 * Contract that decides whether two manifests have identical contents.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IVerifyService
    {
        bool AreManifestContentsSame(ManifestModel manifest1, ManifestModel manifest2);
    }
}
