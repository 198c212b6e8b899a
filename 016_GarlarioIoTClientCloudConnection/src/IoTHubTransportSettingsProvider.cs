/*
 * Builds one settings object per request, reading the proxy anew each time, so a changed proxy
 * applies to clients created afterwards.
 */
using Microsoft.Azure.Devices.Client;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

/// <summary>
/// Gives each transport type its settings with the configured proxy, if any.
/// </summary>
internal class IoTHubTransportSettingsProvider : IIoTHubTransportSettingsProvider
{
    private readonly IWebProxyProvider _webProxyProvider;

    public IoTHubTransportSettingsProvider(IWebProxyProvider webProxyProvider)
    {
        _webProxyProvider = webProxyProvider;
    }

    public ITransportSettings[] GetTransportSettingsForTransportType(TransportType transportType)
    {
        var proxy = _webProxyProvider.GetConfiguredProxy();
        if (transportType == TransportType.Http1)
        {
            return new ITransportSettings[] { new Http1TransportSettings { Proxy = proxy } };
        }

        // Every transport type other than Http1 ends here and is passed as given to the MQTT
        // settings.
        return new ITransportSettings[] { new MqttTransportSettings(transportType) { Proxy = proxy } };
    }
}
