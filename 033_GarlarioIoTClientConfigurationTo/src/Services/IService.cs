/*
 * Base contract for the services: each one must report a device type string.
 */
namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface IService
    {
        string RetrieveDeviceType();
    }
}
