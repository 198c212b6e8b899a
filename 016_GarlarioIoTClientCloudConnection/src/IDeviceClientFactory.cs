/*
 * Creates device clients that come with a connect or disconnect message.
 */
using System.Threading.Tasks;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

internal interface IDeviceClientFactory
{
    Task<IDeviceClient> CreateDeviceClientWithConnectionMessageAsync();

    Task<IDeviceClient> CreateDeviceClientWithDisconnectMessageAsync();
}
