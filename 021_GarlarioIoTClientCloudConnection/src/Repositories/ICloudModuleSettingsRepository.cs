/*
 * Holds the loaded settings and persists changes to them.
 */
namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories
{
    internal interface ICloudModuleSettingsRepository
    {
        ICloudModuleSettings Data { get; }
        void SaveChanges();
    }
}
