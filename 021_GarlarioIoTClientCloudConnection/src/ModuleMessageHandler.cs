/*
 * Validates a batch of internal messages and splits the results. Each invalid result is reported
 * to IoT Hub with a "Failed" status, marked ProcessingFailed in the cloud message store and
 * logged, and then the cleanup service runs. The valid messages go back to the caller. CleanUp
 * runs the same cleanup service on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
   internal class ModuleMessageHandler : IModuleMessageHandler
   {
      private readonly IMessageValidator _messageValidator;
      private readonly ICleanupService _cleanupService;
      private readonly IMessageSender _messageSender;
      private readonly ICloudMessageDataStore _cloudMessageDataStore;
      private readonly ILoggingChannel _loggingChannel;
      
      public ModuleMessageHandler(ILoggingChannelFactory loggingChannelFactory, IMessageValidator messageValidator, ICleanupService cleanupService, IMessageSender messageSender, ICloudMessageDataStore cloudMessageDataStore)
      {
         _messageValidator = messageValidator;
         _cleanupService = cleanupService;
         _messageSender = messageSender;
         _cloudMessageDataStore = cloudMessageDataStore;
         _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ModuleMessageHandler));
      }

      public void CleanUp()
      {
         _cleanupService.Cleanup();
      }
      
      /// <summary>
      /// Both Where filters are deferred LINQ queries: the invalid results are walked inside
      /// HandleInvalidResults, while the returned valid messages are produced only when the caller
      /// enumerates them.
      /// </summary>
      public IEnumerable<InternalMessage> ExecuteValidationAndCleanup(List<InternalMessage> messagesToValidate, ValidationTime validationTime)
      {
         _loggingChannel.Log(() => validationTime + " started");
            
         var allResults = _messageValidator.ValidateMessages(messagesToValidate, validationTime);
         var allInvalidResults = allResults.Where(x => !x.Valid);

         HandleInvalidResults(allInvalidResults);

         return allResults.Where(x => x.Valid).Select(x => x.RelatedMessage);
      }

      /// <summary>
      /// The cleanup call sits after the loop, so it also runs when there are no invalid results;
      /// every call that completes triggers exactly one cleanup.
      /// </summary>
      private void HandleInvalidResults(IEnumerable<IValidationResult> allInvalidResults)
      {
         foreach (var invalidResult in allInvalidResults)
         {
            var invalidMessage = invalidResult.RelatedMessage;

            // The validator's message is sent twice: appended to the description and again as the
            // additional data.
            _messageSender.SendErrorMessageStatusToIoTHub(invalidMessage.Payload.ResourceId, "Failed", $"Validation failed. {invalidResult.Message}", invalidResult.Message);
            invalidMessage.MessageStatus = InternalMessageStatus.ProcessingFailed;
            _cloudMessageDataStore.UpdateMessageIfPossible(invalidMessage, typeof(ICloudModule));

            // A result with an exception is logged together with it; otherwise a fixed warning is
            // written without the validator's message.
            if (invalidResult.Exception != null)
            {
               _loggingChannel.LogException(() => "Message validation failed", invalidResult.Exception);
            }
            else
            {
               _loggingChannel.Log(() => "Message validation failed", Severity.WARNING);
            }
         }

         _cleanupService.Cleanup();
      }
   }
}
