/*
 * Sends free-text live messages to the IoT hub at one of four severities. Each public method
 * passes its text and a fixed severity string (Comment, Info, Warning or Error) to one helper. The
 * helper wraps the text in a single custom-type payload, queues it as live data and logs the call.
 * The handler keeps no state between calls.
 */
using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.LiveData.FeedHandler
{
    public class MessageFeedHandler : IMessageFeed
    {
        private const string SEPARATOR = ",";
        private readonly ILoggingChannel _loggingChannel;
        private readonly IIoTHub _iotHub;
        #region Constructors

        public MessageFeedHandler(ILoggingChannelFactory loggingChannelFactory, IIoTHub iotHub)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(MessageFeedHandler));
            _iotHub = iotHub;
        }

        #endregion Constructors

        #region Methods

        public void SendComment([NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null)
        {
            SendCustomMessage(message, "Comment");
        }

        public void SendInfo([NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null)
        {
            SendCustomMessage(message, "Info");
        }

        public void SendWarning([NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null)
        {
            SendCustomMessage(message, "Warning");
        }

        public void SendError([NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null)
        {
            SendCustomMessage(message, "Error");
        }

        #endregion

        #region Support Functions

        /// <summary>
        /// Builds the one-element payload list that all four public methods share. The severity
        /// goes through unchanged as text, so the exact string each caller passes is what the
        /// receiver sees.
        /// </summary>
        private void SendCustomMessage(string message, string severity)
        {
            _iotHub.EnqueueMessageToSend(
                new List<LiveMessagePayload>
                    {
                        new LiveMessagePayload
                            {
                                // Unlike the other feed handlers here, this timestamp is converted
                                // to UTC before sending.
                                DateTime = System.DateTime.Now.ToUniversalTime(),
                                MessageType = LiveMessageType.Custom.ToString(),
                                Content = message,
                                MessageSeverity = severity

                            }
                    }, MessageType.LiveData);
            _loggingChannel.Log(() => $"{nameof(SendCustomMessage)}(Message: {message}, Severity: {severity})");
        }
        #endregion
    }
}
