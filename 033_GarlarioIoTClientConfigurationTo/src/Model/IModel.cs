/*
 * Base contract for the models, exposing only a read-only device type string.
 */
namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public interface IModel
    {
        string DeviceType { get; }
    }
}
