// Stand-in for the Azure IoT Hub device SDK: file upload request, SAS URI response and completion
// notification. GetBlobUri builds https://<HostName>/<ContainerName>/<BlobName><SasToken> as the SDK
// does; for the address 127.0.0.1 (a local storage emulator) it uses http.
using System;
using System.Linq;

namespace Microsoft.Azure.Devices.Client.Transport
{
    public sealed class FileUploadSasUriRequest
    {
        public string BlobName { get; set; }
    }

    public sealed class FileUploadSasUriResponse
    {
        public string CorrelationId { get; set; }

        public string HostName { get; set; }

        public string ContainerName { get; set; }

        public string BlobName { get; set; }

        public string SasToken { get; set; }

        public Uri GetBlobUri()
        {
            var scheme = HostName.Split(':')[0] == "127.0.0.1" ? "http" : "https";
            var blobPath = string.Join("/", BlobName.Split('/').Select(Uri.EscapeDataString));
            return new Uri($"{scheme}://{HostName}/{ContainerName}/{blobPath}{SasToken}");
        }
    }

    public sealed class FileUploadCompletionNotification
    {
        public string CorrelationId { get; set; }

        public bool IsSuccess { get; set; }
    }
}
