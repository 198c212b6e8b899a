/*
 * Each instance either creates clients or wraps one Azure DeviceClient and forwards every call to
 * it unchanged. The forwarding members need an instance returned by CreateFromConnectionString,
 * because only that sets the wrapped client.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Client;
using Microsoft.Azure.Devices.Client.Transport;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

/// <summary>
/// Wraps the Azure device client. The registered instance only creates clients; each client it
/// creates wraps its own connection with the transport settings of the requested transport type.
/// </summary>
internal class IoTHubDeviceClient : IDeviceClient
{
    private readonly IIoTHubTransportSettingsProvider _transportSettingsProvider;
    private DeviceClient _deviceClient;

    public IoTHubDeviceClient(IIoTHubTransportSettingsProvider transportSettingsProvider)
    {
        _transportSettingsProvider = transportSettingsProvider;
    }

    public IDeviceClient CreateFromConnectionString(string connectionString, TransportType transportType)
    {
        // A fresh wrapper is returned; the instance this is called on keeps no connection of its
        // own.
        return new IoTHubDeviceClient(_transportSettingsProvider)
        {
            _deviceClient = DeviceClient.CreateFromConnectionString(connectionString,
                _transportSettingsProvider.GetTransportSettingsForTransportType(transportType))
        };
    }

    public Task SendEventAsync(Message message) => _deviceClient.SendEventAsync(message);

    public Task<Message> ReceiveAsync() => _deviceClient.ReceiveAsync();

    public Task CompleteAsync(Message msg) => _deviceClient.CompleteAsync(msg);

    /// <summary>
    /// The string becomes the blob name; IoTHub passes the file name without folder.
    /// </summary>
    public Task<FileUploadSasUriResponse> GetFileUploadSasUriAsync(string request) =>
        _deviceClient.GetFileUploadSasUriAsync(new FileUploadSasUriRequest { BlobName = request });

    public Task CompleteFileUploadAsync(FileUploadCompletionNotification notification) =>
        _deviceClient.CompleteFileUploadAsync(notification);

    public void Dispose()
    {
        // The null check makes disposing a factory instance a no-op.
        _deviceClient?.Dispose();
    }
}
