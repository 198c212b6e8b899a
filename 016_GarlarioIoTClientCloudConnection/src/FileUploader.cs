/*
 * Uploads a local file to blob storage through a SAS URI already obtained from the IoT hub, then
 * reports the outcome back to the hub. UploadFileAsync validates the SAS response and may replace
 * its host name with one from the connection settings. It then uploads through the blob wrapper
 * and sends a completion notification that carries the correlation id and a success flag. An
 * invalid SAS response ends the call with only a log entry and no notification.
 */
using Microsoft.Azure.Devices.Client.Transport;
using System;
using System.IO;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.IoTHub
{
    internal class FileUploader : IFileUploader
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly ICloudBlockBlobWrapper _cloudBlockBlobWrapper;

        internal FileUploader(ILoggingChannelFactory loggingFactory, IConnectionSettingsRepository connectionSettingsRepository, ICloudBlockBlobWrapper cloudBlockBlobWrapper)
        {
            _loggingChannel = loggingFactory.CreateChannel(typeof(FileUploader));
            _connectionSettingsRepository = connectionSettingsRepository;
            _cloudBlockBlobWrapper = cloudBlockBlobWrapper;
        }

        public async Task UploadFileAsync(string absoluteFilePath, IDeviceClient deviceClient, FileUploadSasUriResponse sasUriResponse)
        {
            var nameOfFileToUpload = Path.GetFileName(absoluteFilePath);
            _loggingChannel.Log(() => "Get name of file to Upload: " + nameOfFileToUpload, Severity.Debug);

            // Validation runs before the host override, so the hub's own host name must be
            // non-blank even when the settings supply a replacement.
            if (!ValidateSasUriResponse(sasUriResponse))
            {
                _loggingChannel.Log(() => "Sas uri response not valid!", Severity.Debug);
                return;
            }

            string hostName = _connectionSettingsRepository.Data.FileUploadHostName;
            if (!string.IsNullOrWhiteSpace(hostName))
            {
                // This changes the caller's response object, and the blob URI below is built from
                // the replaced host name.
                sasUriResponse.HostName = hostName;
            }

            var uploadUri = sasUriResponse.GetBlobUri();
            _loggingChannel.Log(() => $"Successfully got SAS URI ({uploadUri.GetLeftPart(UriPartial.Path)}) from IoT Hub", Severity.Debug);

            try
            {
                _loggingChannel.Log(() => "Uploading file " + nameOfFileToUpload + ".", Severity.Debug);
                await _cloudBlockBlobWrapper.UploadFromFileAsync(uploadUri, absoluteFilePath);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Uploading of file " + nameOfFileToUpload + " failed.", e);
                // Upload errors are not rethrown: the hub is told the upload failed and the method
                // returns normally. An exception raised by the notification itself still
                // propagates.
                await CompleteNotificationAsync(deviceClient, sasUriResponse.CorrelationId, false);
                _loggingChannel.Log(() => "Complete notification about failed upload send.", Severity.Debug);
                return;
            }

            _loggingChannel.Log(() => "Upload of file " + nameOfFileToUpload + " was successful", Severity.Debug);

            await CompleteNotificationAsync(deviceClient, sasUriResponse.CorrelationId, true);
            _loggingChannel.Log(() => "Acknowledged IoTHub to free uri", Severity.Debug);
        }

        private static bool ValidateSasUriResponse(FileUploadSasUriResponse sasUriResponse)
        {
            // A response passes only if its host name and correlation id are non-blank and a blob
            // URI can be built from it.
            return !string.IsNullOrWhiteSpace(sasUriResponse.HostName) &&
                   !string.IsNullOrWhiteSpace(sasUriResponse.CorrelationId) &&
                   sasUriResponse.GetBlobUri() != null;
        }

        private static async Task CompleteNotificationAsync(IDeviceClient deviceClient, string correlationId, bool isSuccess)
        {
            await deviceClient.CompleteFileUploadAsync(new FileUploadCompletionNotification { CorrelationId = correlationId, IsSuccess = isSuccess });
        }
    }
}
