/*
 * Runs the registered validators for one validation time over a batch of messages. Validators run
 * in ascending Order. The first validator that rejects any message ends the run, and its results
 * are returned. If it rejects only some messages, valid messages that directly depend on a
 * rejected one by UpgradeCode are also marked invalid, in place. With no failures, the last
 * validator's results are returned.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class MessageValidator : IMessageValidator
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IEnumerable<IValidator> _validators;

        public MessageValidator(ILoggingChannelFactory loggingChannelFactory, IEnumerable<IValidator> validators)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(MessageValidator));
            _validators = validators;
        }

        public List<IValidationResult> ValidateMessages(IEnumerable<InternalMessage> messages,
            ValidationTime validationTime)
        {
            var filteredValidatorsByOrder = _validators.Where(x => x.ValidationTime == validationTime).OrderBy(x => x.Order).ToList();

            // Stays null, and is returned as null, when no validator matches the validation time.
            List<IValidationResult> result = null;
            var messagesAsList = messages.ToList();
            foreach (var validator in filteredValidatorsByOrder)
            {
                result = validator.IsValid(messagesAsList);

                var failedMessages = result.Where(x => !x.Valid).ToList();

                // When every message fails there is no valid message left to mark, so dependency
                // propagation is skipped. An empty batch also meets this condition and returns at
                // the first validator.
                if (failedMessages.Count == messagesAsList.Count)
                {
                    _loggingChannel.Log(() => $"All messages are invalid for {validator.GetType()}", Severity.Info);
                    return result;
                }

                // Any partial failure stops the chain, so later validators never see this batch.
                // Example: if the Order 1 validator rejects 1 of 3 messages, the Order 2 validator
                // does not run.
                if (failedMessages.Any())
                {
                    SetDependentToFailedIfDependencyFailed(result);
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Marks only direct dependents. The valid and failed sets are fixed before the loop, so
        /// with A depending on B, B on C, and C failed, B is marked invalid but A is not. Results
        /// are changed in place, so the caller's list reflects the change.
        /// </summary>
        private static void SetDependentToFailedIfDependencyFailed(List<IValidationResult> allResults)
        {
            var messagesToLogToFailed = new List<InternalMessage>();
            var validMessages = allResults.Where(x => x.Valid).ToList();
            var failedMessages = allResults.Where(x => !x.Valid).ToList();

            foreach (var successMessage in validMessages)
            {
                foreach (var dependency in successMessage.RelatedMessage.Payload.Manifest.Dependencies ?? Enumerable.Empty<Dependency>())
                {
                    // UpgradeCodes are compared with InvariantCulture.
                    if (failedMessages.Any(x => x.RelatedMessage.Payload.Manifest.UpgradeCode.Equals(dependency.UpgradeCode, System.StringComparison.InvariantCulture)))
                        messagesToLogToFailed.Add(successMessage.RelatedMessage);
                }
            }

            if (!messagesToLogToFailed.Any())
                return;

            // Distinct is needed because a message with several failed dependencies is added once
            // per match.
            foreach (var message in messagesToLogToFailed.Distinct())
            {
                var result = validMessages.First(x => x.RelatedMessage.Equals(message));

                validMessages.Remove(result);

                result.Valid = false;
                result.Message = "Validation failed, because validation of dependency failed.";

                failedMessages.Add(result);
            }
        }
    }
}
