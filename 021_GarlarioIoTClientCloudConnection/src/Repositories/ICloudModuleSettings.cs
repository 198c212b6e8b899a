/*
 * Settings for remote deployment: an on/off switch, token refresh and ping timeouts, and a public
 * key address.
 */
namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories
{
    internal interface ICloudModuleSettings
    {
        bool RemoteDeploymentModuleIsActive { get; set; }
        int TokenRefreshTimeout { get; set; }
        string PublicKeyAddress { get; set; }
        int PingIntervalTimeout { get; set; }
    }
}
