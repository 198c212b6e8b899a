/*
 * Implements IDownloader over HTTP. The relative path is joined to the service scheme and host
 * from the stored connection settings, and the response body is streamed into the target file. The
 * file size is then checked against Content-Length when the server sends one. The outcome comes
 * back as an UpdateState with Downloaded or DownloadFailed status, never as an exception.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using Newtonsoft.Json;

namespace Garlario.IoT.Client.UpdateModule
{
    /// <summary>
    /// Downloads from the cloud service host of the connection settings (scheme and host name,
    /// as the instrument registration builds its address).
    /// </summary>
    internal class HttpDownloader : IDownloader
    {
        private readonly IRestApiClient _restApiClient;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly ILoggingChannel _loggingChannel;

        public HttpDownloader(ILoggingChannelFactory loggingChannelFactory, IRestApiClient restApiClient,
            IConnectionSettingsRepository connectionSettingsRepository)
        {
            _restApiClient = restApiClient;
            _connectionSettingsRepository = connectionSettingsRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(HttpDownloader));
        }

        public async Task<UpdateState> TryDownloadAsync(string relativeUri, string targetFile)
        {
            var settings = _connectionSettingsRepository.Data;
            var uri = $"{settings.ServiceScheme}://{settings.GetHostname()}/{relativeUri.TrimStart('/')}";
            try
            {
                // The response is disposed when this block ends, after its content has been copied
                // to the file.
                using (var response = _restApiClient.HttpDownload(uri))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _loggingChannel.Log(() => "Download of " + uri + " failed: " + response.StatusCode, Severity.Error);
                        return Failed("Cannot download " + uri, response.StatusCode.ToString());
                    }

                    var sourceFileSize = response.Content.Headers.ContentLength;
                    // Creates the target folder if needed; File.Create then overwrites any
                    // existing file of that name.
                    Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                    using (var target = File.Create(targetFile))
                    {
                        await response.Content.CopyToAsync(target);
                    }

                    // Without a Content-Length header the size check is skipped. A short file
                    // stays on disk and is reported as failed.
                    if (sourceFileSize.HasValue && new FileInfo(targetFile).Length != sourceFileSize.Value)
                    {
                        return Failed("Downloaded file " + targetFile + " is incomplete", null);
                    }

                    _loggingChannel.Log(() => uri + " downloaded to " + targetFile, Severity.Informational);
                    return new UpdateState
                    {
                        Successful = true,
                        SourceFileSize = sourceFileSize,
                        StatusMessage = new StatusMessage { Status = UpdateStatus.Downloaded.ToString(), Message = "File downloaded" }
                    };
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot download " + uri, e);
                // The exception object itself is serialized to JSON as the error details.
                return Failed("Cannot download " + uri, JsonConvert.SerializeObject(e));
            }
        }

        /// <summary>
        /// Every failure carries DownloadFailed status; errorDetails holds the HTTP status code
        /// text, the serialized exception, or null.
        /// </summary>
        private static UpdateState Failed(string message, string errorDetails)
        {
            return new UpdateState
            {
                Successful = false,
                StatusMessage = new StatusMessage { Status = UpdateStatus.DownloadFailed.ToString(), Message = message, ErrorDetails = errorDetails }
            };
        }
    }
}
