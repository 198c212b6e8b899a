/*
 * Drives one pending message through download and extraction: mark it in progress, report a
 * downloading status, fetch the content and, on success, extract the files, mark the message
 * finished and report "Downloaded" to IoT Hub. DownloadPackage maps each downloader result to a
 * handler. Some handlers retry by calling DownloadPackage again with a raised attempt counter,
 * which is shared across result kinds within one chain. A failure that ends the chain marks the
 * message ProcessingFailed in the store, sends "Failed" to IoT Hub and reports an error package
 * status through the remote deployment client. An expired token leads to a token request and a
 * blocking poll of the store for a replacement message, whose download is then retried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using InterProcessCommunicator.Common;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories;
using Garlario.IoT.Client.IC.RemoteDeployment;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
   internal class PendingMessageHandler : IPendingMessageHandler, IDisposable
   {
      /// <summary>
      /// Counts retries, not calls: a download that keeps failing is tried at counts 0, 1 and 2, so
      /// there are three downloader calls before giving up.
      /// </summary>
      private const int NUMBER_OF_ATTEMPTS_WHEN_DOWNLOAD_FAILED = 2;
      /// <summary>
      /// The number of store polls while waiting for a refreshed token; each unsuccessful poll is
      /// followed by a sleep of TokenRefreshTimeout milliseconds.
      /// </summary>
      private const int NUMBER_OF_ATTEMPTS_WHEN_TOKEN_IS_NOT_REFRESHED = 6;
      /// <summary>
      /// A failed preparation is retried once from a fresh start: count 0 retries and count 1 gives
      /// up.
      /// </summary>
      private const int NUMBER_OF_ATTEMPTS_WHEN_PREPARATION_OF_DOWNLOAD_FAILED = 1;
      /// <summary>
      /// Only an expiry seen at count 0 can lead to a retry; at count 1 or more the message fails
      /// after the token wait.
      /// </summary>
      private const int NUMBER_OF_ATTEMPTS_WHEN_EXPIRED_TOKEN = 1;

      /// <summary>
      /// These texts become the error package status for the remote deployment client; some are
      /// also sent to IoT Hub as description or additional data.
      /// </summary>
      private const string CHUNK_NOT_PERSISTED_ERROR_MESSAGE = "Chunk could not be persisted.";
      private const string CHUNK_NOT_DOWNLOADED_ERROR_MESSAGE = "Chunk could not be downloaded.";
      private const string DOWNLOAD_OF_DIGITAL_CONTENT_FAILED_ERROR_MESSAGE = "Download of digital content failed.";
      private const string PREPARATION_OF_DOWNLOAD_FAILED_ERROR_MESSAGE = "Preparation of download failed.";
      private const string TOKEN_EXPIRED_OR_NOT_RENEWED_ERROR_MESSAGE = "The token has expired but has not been renewed.";
      
      private readonly IDownloader _downloader;
      private readonly IMessageSender _messageSender;
      private readonly ICloudMessageDataStore _cloudMessageDataStore;
      private readonly IDdpFileExtractor _ddpFileExtractor;
      private readonly ICloudModuleSettingsRepository _cloudModuleSettingsRepository;
      private readonly IRemoteDeploymentClientForIoT _remoteDeploymentClient;
      /// <summary>
      /// Overwritten on each handled token expiry with the poll result; null when no refreshed
      /// message turned up.
      /// </summary>
      private InternalMessage _tokenRefreshedMessage;
      private readonly ILoggingChannel _loggingChannel;

      public PendingMessageHandler(ILoggingChannelFactory loggingChannelFactory, IDownloader downloader, IMessageSender messageSender, ICloudMessageDataStore cloudMessageDataStore, IDdpFileExtractor ddpFileExtractor, ICloudModuleSettingsRepository cloudModuleSettingsRepository, IRemoteDeploymentClientForIoT remoteDeploymentClient)
      {
         _downloader = downloader;
         _messageSender = messageSender;
         _cloudMessageDataStore = cloudMessageDataStore;
         _ddpFileExtractor = ddpFileExtractor;
         _cloudModuleSettingsRepository = cloudModuleSettingsRepository;
         _remoteDeploymentClient = remoteDeploymentClient;
         _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PendingMessageHandler));
      }
      
      /// <summary>
      /// Returns false as soon as DownloadPackage does, and extraction is skipped. The Default and
      /// unlisted results, and a TokenExpired result whose message status is not TokenExpired,
      /// leave the message unchanged and unreported. The other failures have already been marked
      /// and reported.
      /// </summary>
      public bool DownloadAndUnzip(InternalMessage message)
      {
         // The status is persisted before the report below, which builds its package from the
         // messages currently in the store.
         message.MessageStatus = InternalMessageStatus.ProcessingInProgress;
         _cloudMessageDataStore.UpdateMessageIfPossible(message, typeof(ICloudModule));
         
         ReportMessageStatusToGrpcServer(message, PackageStatusFactory.CreateDownloadingStatusInstance((ulong)message.Payload.FileSizeInBytes, 0));

         if (!DownloadPackage(message)) return false;
         
         _ddpFileExtractor.ExtractFiles(new List<InternalMessage> { message });
         
         message.MessageStatus = InternalMessageStatus.ProcessingFinished;
         _cloudMessageDataStore.UpdateMessageIfPossible(message, typeof(ICloudModule));

         _messageSender.SendPendingMessageStatusToIoTHub(message.Payload.ResourceId, "Downloaded",
            "Download digital content finished successfully.", string.Empty);
         _loggingChannel.Log(() => "Download digital content finished successfully",Severity.DEBUG);
         
         return true;
      }

      /// <summary>
      /// countOfAttempts counts earlier retries in this chain. No handler retries at count 2 or
      /// more, so one chain makes at most three downloader calls. Example: DownloadFailed at 0
      /// retries at 1; if that call returns PreparationOfDownloadFailed, count 1 already meets its
      /// limit and the message fails.
      /// </summary>
      internal bool DownloadPackage(InternalMessage message, int countOfAttempts = 0)
      {
         switch (_downloader.DownloadDigitalContentOfMessage(message))
         {
            case DownloadDigitalContentResult.DownloadFailed:
               return HandleDownloadContentResultDownloadFailed(countOfAttempts, message);
            case DownloadDigitalContentResult.PersistingChunkFailed:
               return HandleDownloadContentResultPersistingChunkFailed(message);
            case DownloadDigitalContentResult.TokenExpired:
               return HandleDownloadContentResultTokenExpired(countOfAttempts, message);
            case DownloadDigitalContentResult.ChunkDownloadFailed:
               return HandleDownloadContentResultChunkDownloadFailed(message);
            case DownloadDigitalContentResult.PreparationOfDownloadFailed:
               return HandleDownloadContentResultPreparationOfDownloadFailed(countOfAttempts, message);
            // Default and any unlisted value go to the same handler, which only logs a warning.
            case DownloadDigitalContentResult.Default:
               return HandleDownloadContentResultDefault();
            // An existing chunk counts as success, so the caller goes on to extract.
            case DownloadDigitalContentResult.ChunkAlreadyExist:
            case DownloadDigitalContentResult.Success:
               return true;
            default:
               return HandleDownloadContentResultDefault();
         }
      }
      private bool HandleDownloadContentResultDownloadFailed(int countOfAttempts, InternalMessage currentMessage)
      {
         _loggingChannel.Log(()=>$"Download Package, DownloadFailed attempt: {countOfAttempts}", Severity.DEBUG);
         if (countOfAttempts < NUMBER_OF_ATTEMPTS_WHEN_DOWNLOAD_FAILED)
         {
            return DownloadPackage(currentMessage, ++countOfAttempts);
         }

         // Once retries run out, the message is marked failed in the store before IoT Hub and the
         // remote deployment client are told.
         DeleteMessage(currentMessage);
         _loggingChannel.Log(()=> "Download Package, DownloadFailed message deleted from DataStore", Severity.DEBUG);
         NotifyRemoteDeploymentAboutFail("Download failed.", DOWNLOAD_OF_DIGITAL_CONTENT_FAILED_ERROR_MESSAGE, currentMessage.Payload.ResourceId);
         ReportMessageStatusToGrpcServer(currentMessage, PackageStatusFactory.CreateErrorPackageStatusInstance(DOWNLOAD_OF_DIGITAL_CONTENT_FAILED_ERROR_MESSAGE));
         _loggingChannel.Log(()=> "Download Package, DownloadFailed notification to RD SPA send", Severity.DEBUG);
         return false;
      }
      /// <summary>
      /// Persisting and chunk-download failures end the chain at once, with no retry and null
      /// additional data in the IoT Hub status.
      /// </summary>
      private bool HandleDownloadContentResultPersistingChunkFailed(InternalMessage currentMessage)
      {
         DeleteMessage(currentMessage);
         _loggingChannel.Log(()=> "Download Package, PersistingChunkFailed message deleted from DataStore", Severity.DEBUG);
         NotifyRemoteDeploymentAboutFail(CHUNK_NOT_PERSISTED_ERROR_MESSAGE, null, currentMessage.Payload.ResourceId);
         ReportMessageStatusToGrpcServer(currentMessage, PackageStatusFactory.CreateErrorPackageStatusInstance(CHUNK_NOT_PERSISTED_ERROR_MESSAGE));
         _loggingChannel.Log(()=> "Download Package, PersistingChunkFailed notification to RD SPA send", Severity.DEBUG);
         return false;
      }

      private bool HandleDownloadContentResultTokenExpired(int countOfAttempts, InternalMessage messageWhereTokenIsExpired)
      {
         var resultOfHandlingExpiredToken = HandleExpiredToken(countOfAttempts, messageWhereTokenIsExpired);
         _loggingChannel.Log(()=> "Download Package, HandleExpiredToken finished.", Severity.DEBUG);
         return resultOfHandlingExpiredToken;
      }

      private bool HandleDownloadContentResultChunkDownloadFailed(InternalMessage currentMessage)
      {
         DeleteMessage(currentMessage);
         _loggingChannel.Log(()=> "Download Package, ChunkDownloadFailed message deleted from DataStore", Severity.DEBUG);
         NotifyRemoteDeploymentAboutFail(CHUNK_NOT_DOWNLOADED_ERROR_MESSAGE, null, currentMessage.Payload.ResourceId);
         ReportMessageStatusToGrpcServer(currentMessage, PackageStatusFactory.CreateErrorPackageStatusInstance(CHUNK_NOT_DOWNLOADED_ERROR_MESSAGE));
         _loggingChannel.Log(()=> "Download Package, ChunkDownloadFailed notification to RD SPA send", Severity.DEBUG);
         return false;
      }

      private bool HandleDownloadContentResultPreparationOfDownloadFailed(int countOfAttempts, InternalMessage currentMessage)
      {
         // The check comes before retrying, so a count already raised by an earlier retry of
         // another kind leaves no retry here.
         if (countOfAttempts >= NUMBER_OF_ATTEMPTS_WHEN_PREPARATION_OF_DOWNLOAD_FAILED)
         {
            DeleteMessage(currentMessage);
            _loggingChannel.Log(()=> "Download Package, PreparationOfDownloadFailed message deleted from DataStore", Severity.DEBUG);
            NotifyRemoteDeploymentAboutFail("Preparation failed.", PREPARATION_OF_DOWNLOAD_FAILED_ERROR_MESSAGE, currentMessage.Payload.ResourceId);
            ReportMessageStatusToGrpcServer(currentMessage, PackageStatusFactory.CreateErrorPackageStatusInstance(PREPARATION_OF_DOWNLOAD_FAILED_ERROR_MESSAGE));
            _loggingChannel.Log(()=> "Download Package, PreparationOfDownloadFailed notification to RD SPA send", Severity.DEBUG);
            return false;
         }

         countOfAttempts++;
         return DownloadPackage(currentMessage, countOfAttempts);
      }

      /// <summary>
      /// Sends no notification and leaves the store untouched; the caller only sees false.
      /// </summary>
      private bool HandleDownloadContentResultDefault()
      {
         _loggingChannel.Log(()=> "Download Package, result was default!", Severity.WARNING);
         return false;
      }

      private bool HandleExpiredToken(int countOfAttempts, InternalMessage messageWhereTokenIsExpired)
      {
         // Statuses are compared by their names as text. If the message is not in TokenExpired
         // status, no token is requested and nothing is reported.
         if (!messageWhereTokenIsExpired.MessageStatus.ToString().Equals(InternalMessageStatus.TokenExpired.ToString(), StringComparison.InvariantCulture))
         {
            return false;
         }

         _messageSender.RequestNewToken(messageWhereTokenIsExpired.Payload.ResourceId);
         // Blocks for up to six polls; with a timeout of 5000 ms, a token that never arrives costs
         // about 30 seconds before null comes back.
         _tokenRefreshedMessage = WaitUntilTokenIsRefreshed(messageWhereTokenIsExpired, _cloudModuleSettingsRepository.Data.TokenRefreshTimeout);
         
         // On a second expiry in the same chain the wait above still runs, and the message fails
         // here even if a refreshed message was found.
         if (_tokenRefreshedMessage == null || countOfAttempts >= NUMBER_OF_ATTEMPTS_WHEN_EXPIRED_TOKEN)
         {
            _loggingChannel.Log(()=>"HandleExpiredToken, token could not refreshed", Severity.DEBUG);
            DeleteMessage(messageWhereTokenIsExpired);
            _loggingChannel.Log(()=> "HandleExpiredToken, delete message from datastore successfully", Severity.DEBUG);
            NotifyRemoteDeploymentAboutFail("Expired token was not renewed.", null, messageWhereTokenIsExpired.Payload.ResourceId);
            ReportMessageStatusToGrpcServer(messageWhereTokenIsExpired, PackageStatusFactory.CreateErrorPackageStatusInstance(TOKEN_EXPIRED_OR_NOT_RENEWED_ERROR_MESSAGE));
            _loggingChannel.Log(()=> "HandleExpiredToken, send notification to RD SPA successfully", Severity.DEBUG);
            return false;
         }

         countOfAttempts++;
         // Retries with the refreshed message, which carries the new token.
         return DownloadPackage(_tokenRefreshedMessage, countOfAttempts);
      }
      private void NotifyRemoteDeploymentAboutFail(string description, string additionalData, string resourceIdOfMessage)
      {
         _messageSender.SendErrorMessageStatusToIoTHub(resourceIdOfMessage, "Failed", description, additionalData);
      }
      /// <summary>
      /// Nothing is removed from the store here; the message is only marked ProcessingFailed and
      /// written back.
      /// </summary>
      private void DeleteMessage(InternalMessage messageToDelete)
      {
         messageToDelete.MessageStatus = InternalMessageStatus.ProcessingFailed;
         _cloudMessageDataStore.UpdateMessageIfPossible(messageToDelete, typeof(ICloudModule));
      }
      /// <summary>
      /// Returns the first stored message with the same ResourceId and message type that has an
      /// unexpired token, or null after all polls; blocks the calling thread for timeout
      /// milliseconds between polls.
      /// </summary>
      private InternalMessage WaitUntilTokenIsRefreshed(InternalMessage message, int timeout)
      {
         for (var countOfAttempts = 0; countOfAttempts < NUMBER_OF_ATTEMPTS_WHEN_TOKEN_IS_NOT_REFRESHED; countOfAttempts++)
         {
            // Each poll examines only the first stored message with a matching ResourceId. If that
            // message has another message type or a still-expired token, the loop sleeps and polls
            // again.
            var newMessageInDataStore = _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule))
                .FirstOrDefault(x => x.Payload.ResourceId.Equals(message.Payload.ResourceId));

            if (newMessageInDataStore != null)
            {
               if (newMessageInDataStore.MessageType.Equals(message.MessageType) &&
                   !newMessageInDataStore.IsTokenExpired)
               {
                  return newMessageInDataStore;
               }
            }

            // The sleep also follows the last unsuccessful poll, so a timeout always costs six
            // full sleeps.
            Thread.Sleep(timeout);
         }

         return null;
      }
      /// <summary>
      /// Each call rereads the ICloudModule messages from the store and builds the package from
      /// them, the given message and the status before sending it.
      /// </summary>
      private void ReportMessageStatusToGrpcServer(InternalMessage internalMessage, PackageStatus status)
      {
         var allMessages =
            _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule));

         var remoteDeploymentPackage =
            RemoteDeploymentPackageFactory.CreateInstance(internalMessage, allMessages,
               status);

         _remoteDeploymentClient.SendPackageStatusChanged(remoteDeploymentPackage);

      }

      /// <summary>
      /// Dispose only records that it ran, and repeated calls return at once.
      /// </summary>
      private bool _alreadyDisposed;
      public void Dispose()
      {
         if (_alreadyDisposed)
         {
            return;
         }

         _alreadyDisposed = true;
      }
   }
}
