// Stand-in for the Azure IoT Hub device SDK (Microsoft.Azure.Devices.Client, not served on NuGet):
// only the members the IoT client calls. The hub is a folder, <root>\<HostName>\<DeviceId>, with the
// root taken from the environment variable GARLARIO_IOTHUB_ROOT (default: <temp>\IoTHubStandIn).
// Sent events are written as files to "sent", cloud-to-device messages are read from files a tester
// drops into "inbox" (moved to "inbox\completed" on CompleteAsync), and file upload notifications are
// written to "uploads" (the blob itself goes to the storage endpoint of the SAS URI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Client.Transport;

namespace Microsoft.Azure.Devices.Client
{
    public sealed class DeviceClient : IDisposable
    {
        private const int ReceivePollIntervalInMilliseconds = 100;
        private static readonly TimeSpan DefaultReceiveTimeout = TimeSpan.FromSeconds(1);
        private static int _sequence;

        private readonly string _hubFolder;
        private readonly string _hostName;
        private readonly string _deviceId;
        private bool _disposed;

        private DeviceClient(string hostName, string deviceId)
        {
            _hostName = hostName;
            _deviceId = deviceId;
            var root = Environment.GetEnvironmentVariable("GARLARIO_IOTHUB_ROOT");
            if (string.IsNullOrWhiteSpace(root))
            {
                root = Path.Combine(Path.GetTempPath(), "IoTHubStandIn");
            }

            _hubFolder = Path.Combine(root, hostName, deviceId);
            Directory.CreateDirectory(Path.Combine(_hubFolder, "sent"));
            Directory.CreateDirectory(Path.Combine(_hubFolder, "inbox"));
            Directory.CreateDirectory(Path.Combine(_hubFolder, "uploads"));
        }

        /// <summary>
        /// Unlike the SDK, which uses these transport settings to reach the hub, this stub ignores
        /// them and connects nowhere.
        /// </summary>
        public static DeviceClient CreateFromConnectionString(string connectionString, ITransportSettings[] transportSettings)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            var parts = connectionString.Split(';')
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);

            if (!parts.TryGetValue("HostName", out var hostName) || !parts.TryGetValue("DeviceId", out var deviceId) ||
                !parts.ContainsKey("SharedAccessKey") || string.IsNullOrWhiteSpace(hostName) || string.IsNullOrWhiteSpace(deviceId))
            {
                throw new FormatException("The connection string needs HostName, DeviceId and SharedAccessKey.");
            }

            return new DeviceClient(hostName, deviceId);
        }

        /// <summary>
        /// Unlike the SDK, which sends the event to the hub, this stub writes the body to a file in
        /// the local "sent" folder.
        /// </summary>
        public Task SendEventAsync(Message message)
        {
            ThrowIfDisposed();
            var fileName = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Interlocked.Increment(ref _sequence):D6}.json";
            var tempPath = Path.Combine(_hubFolder, "sent", fileName + ".tmp");
            File.WriteAllBytes(tempPath, message.GetBytes());
            File.Move(tempPath, Path.Combine(_hubFolder, "sent", fileName));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the oldest inbox file as a message, or null when none arrives within the timeout.
        /// </summary>
        public async Task<Message> ReceiveAsync()
        {
            ThrowIfDisposed();
            var inbox = Path.Combine(_hubFolder, "inbox");
            // Unlike the SDK, which takes cloud-to-device messages from the hub, this stub polls
            // the local inbox folder for about one second.
            var end = DateTime.UtcNow + DefaultReceiveTimeout;
            do
            {
                var file = Directory.GetFiles(inbox).Where(f => !f.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
                if (file != null)
                {
                    return new Message(File.ReadAllBytes(file)) { LockToken = file };
                }

                await Task.Delay(ReceivePollIntervalInMilliseconds).ConfigureAwait(false);
            }
            while (DateTime.UtcNow < end);

            return null;
        }

        public Task CompleteAsync(Message message)
        {
            ThrowIfDisposed();
            if (message?.LockToken != null && File.Exists(message.LockToken))
            {
                var completed = Path.Combine(_hubFolder, "inbox", "completed");
                Directory.CreateDirectory(completed);
                File.Move(message.LockToken, Path.Combine(completed, Path.GetFileName(message.LockToken)));
            }

            return Task.CompletedTask;
        }

        public Task<FileUploadSasUriResponse> GetFileUploadSasUriAsync(FileUploadSasUriRequest request, CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();
            // Unlike the SDK, which asks the hub for the SAS URI, this stub makes one up locally.
            var correlationId = Guid.NewGuid().ToString("N");
            return Task.FromResult(new FileUploadSasUriResponse
            {
                CorrelationId = correlationId,
                HostName = _hostName,
                ContainerName = _hostName,
                BlobName = _deviceId + "/" + request.BlobName,
                SasToken = "?sv=standin&sr=b&sig=" + correlationId
            });
        }

        public Task CompleteFileUploadAsync(FileUploadCompletionNotification notification, CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();
            // The SDK sends this notification to the hub, but this stub only appends a line to a
            // local file.
            var line = $"{DateTime.UtcNow:o}\t{notification.CorrelationId}\t{(notification.IsSuccess ? "Success" : "Failed")}{Environment.NewLine}";
            File.AppendAllText(Path.Combine(_hubFolder, "uploads", "notifications.txt"), line);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(DeviceClient));
            }
        }
    }
}
