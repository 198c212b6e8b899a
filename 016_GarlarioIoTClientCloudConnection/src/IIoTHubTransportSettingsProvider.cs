/*
 * Maps an IoT Hub transport type to the settings array used when a client is created.
 */
using Microsoft.Azure.Devices.Client;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

internal interface IIoTHubTransportSettingsProvider
{
    ITransportSettings[] GetTransportSettingsForTransportType(TransportType transportType);
}
