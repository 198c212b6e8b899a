/*
 * Wraps an Azure IoT Hub device client as a disposable interface: sending events, receiving and
 * completing cloud-to-device messages, and the SAS-based file upload steps.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Client;
using Microsoft.Azure.Devices.Client.Transport;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

public interface IDeviceClient : IDisposable
{
    /// <summary>
    /// Returns another client built from the connection string and transport.
    /// </summary>
    IDeviceClient CreateFromConnectionString(string connectionString, TransportType transportType);
    Task SendEventAsync(Message message);
    public Task<Message> ReceiveAsync();
    Task CompleteAsync(Message msg);
    Task<FileUploadSasUriResponse> GetFileUploadSasUriAsync(string request);
    public Task CompleteFileUploadAsync(FileUploadCompletionNotification notification);
}
