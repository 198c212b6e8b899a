/*
 * Each call first prepares the target file and the chunk count, then fetches the chunks in order
 * with ranged GET requests. Each chunk is written at its own offset before the count is raised and
 * stored. Every failure returns its own result and leaves the count at the last written chunk. The
 * static HttpClient is shared by all instances, and the async HTTP calls are waited on
 * synchronously.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    /// <summary>
    /// Downloads the package of a remote deployment message in chunks to
    /// &lt;download path&gt;\&lt;ResourceId&gt;.ddp, sending the access token as bearer token. The count
    /// of downloaded chunks is stored with the message after each chunk, so a later call goes on
    /// where the last one stopped. An expired or refused token marks the message TokenExpired.
    /// </summary>
    internal class InternalRemoteDeploymentDownloadHandler : IDownloader
    {
        /// <summary>
        /// 4 MiB, i.e. 4194304 bytes per chunk.
        /// </summary>
        private const int CHUNK_SIZE_IN_BYTES = 4 * 1024 * 1024;
        private static readonly HttpClient Client = new HttpClient();

        private readonly IDownloadPath _downloadPath;
        private readonly ICloudMessageDataStore _cloudMessageDataStore;
        private readonly ILoggingChannel _loggingChannel;

        public InternalRemoteDeploymentDownloadHandler(ILoggingChannelFactory loggingChannelFactory, IDownloadPath downloadPath, ICloudMessageDataStore cloudMessageDataStore)
        {
            _downloadPath = downloadPath;
            _cloudMessageDataStore = cloudMessageDataStore;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(InternalRemoteDeploymentDownloadHandler));
        }

        public DownloadDigitalContentResult DownloadDigitalContentOfMessage(InternalMessage messageToDownload)
        {
            var payload = messageToDownload.Payload;
            string filePath;
            try
            {
                Directory.CreateDirectory(_downloadPath.FolderPath);
                filePath = Path.Combine(_downloadPath.FolderPath, payload.ResourceId + ".ddp");
                // Rounds up: a 10 MiB file (10485760 bytes) gives 3 chunks, the last one 2 MiB; a
                // 0-byte file gives 0.
                messageToDownload.CountOfAllChunks = (payload.FileSizeInBytes + CHUNK_SIZE_IN_BYTES - 1) / CHUNK_SIZE_IN_BYTES;
                // A count of zero or a missing file starts over; File.Create also truncates a file
                // left from an earlier run.
                if (messageToDownload.CountOfDownloadedChunks == 0 || !File.Exists(filePath))
                {
                    messageToDownload.CountOfDownloadedChunks = 0;
                    File.Create(filePath).Dispose();
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => $"Preparation of download of {payload.ResourceId} failed.", e);
                return DownloadDigitalContentResult.PreparationOfDownloadFailed;
            }

            // The > 0 guard lets an empty package fall through; the loop then does not run and
            // Success is returned for an empty file.
            if (messageToDownload.CountOfAllChunks > 0 && messageToDownload.CountOfDownloadedChunks >= messageToDownload.CountOfAllChunks)
            {
                return DownloadDigitalContentResult.ChunkAlreadyExist;
            }

            while (messageToDownload.CountOfDownloadedChunks < messageToDownload.CountOfAllChunks)
            {
                // Checked before every chunk, so a token that expires mid-download stops at a
                // chunk boundary.
                if (messageToDownload.IsTokenExpired)
                {
                    return MarkTokenExpired(messageToDownload);
                }

                // The long cast keeps offsets past 2 GiB from overflowing int arithmetic.
                var from = (long)messageToDownload.CountOfDownloadedChunks * CHUNK_SIZE_IN_BYTES;
                // The HTTP range is inclusive: chunk index 2 of a 10485760-byte file gives from
                // 8388608 and to 10485759, i.e. 2097152 bytes.
                var to = Math.Min(from + CHUNK_SIZE_IN_BYTES, payload.FileSizeInBytes) - 1;
                byte[] chunk;
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, payload.DownloadUri))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", payload.AccessToken);
                        request.Headers.Range = new RangeHeaderValue(from, to);
                        using (var response = Client.SendAsync(request).GetAwaiter().GetResult())
                        {
                            // Status 401 and 403 are both treated as an expired token before any
                            // body is read.
                            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                            {
                                return MarkTokenExpired(messageToDownload);
                            }

                            chunk = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                            // A server that ignores Range and returns the whole 10 MiB body with
                            // status 200 fails here on the length check.
                            if (!response.IsSuccessStatusCode || chunk.Length != to - from + 1)
                            {
                                _loggingChannel.Log(() => $"Chunk {messageToDownload.CountOfDownloadedChunks} of {payload.ResourceId} could not be downloaded ({(int)response.StatusCode}).", Severity.Error);
                                return DownloadDigitalContentResult.ChunkDownloadFailed;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Download of {payload.ResourceId} failed.", e);
                    return DownloadDigitalContentResult.DownloadFailed;
                }

                try
                {
                    using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Write))
                    {
                        // Seeking to the chunk offset keeps the layout correct even though earlier
                        // chunks came from a previous call.
                        fileStream.Seek(from, SeekOrigin.Begin);
                        fileStream.Write(chunk, 0, chunk.Length);
                    }
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Chunk of {payload.ResourceId} could not be persisted.", e);
                    return DownloadDigitalContentResult.PersistingChunkFailed;
                }

                // The count rises only after the chunk is on disk, so a later call resumes at the
                // first unwritten chunk.
                messageToDownload.CountOfDownloadedChunks++;
                _cloudMessageDataStore.UpdateMessageIfPossible(messageToDownload, typeof(ICloudModule));
            }

            _loggingChannel.Log(() => $"Download of {payload.ResourceId} finished.", Severity.Debug);
            return DownloadDigitalContentResult.Success;
        }

        private DownloadDigitalContentResult MarkTokenExpired(InternalMessage messageToDownload)
        {
            _loggingChannel.Log(() => $"Access token of {messageToDownload.Payload.ResourceId} expired.", Severity.Warning);
            // The chunk count is kept and stored with the message, so a later call resumes instead
            // of starting over.
            messageToDownload.MessageStatus = InternalMessageStatus.TokenExpired;
            _cloudMessageDataStore.UpdateMessageIfPossible(messageToDownload, typeof(ICloudModule));
            return DownloadDigitalContentResult.TokenExpired;
        }
    }
}
