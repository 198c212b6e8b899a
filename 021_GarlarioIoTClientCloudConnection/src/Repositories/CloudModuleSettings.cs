/*
 * Holds the cloud module's settings as plain mutable properties: a flag for whether remote
 * deployment is active, two timeouts and the public key address.
 */
namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories
{
    internal class CloudModuleSettings : ICloudModuleSettings
    {
        public bool RemoteDeploymentModuleIsActive { get; set; }

        public int TokenRefreshTimeout { get; set; }

        public string PublicKeyAddress { get; set; }

        public int PingIntervalTimeout { get; set; }        
    }
}
