/*
 * Builds remote deployment status and token request messages and queues them as JSON for sending
 * to the cloud. All public methods feed the same builder, which differs only in message type,
 * state group and text. The builder stamps each message with the current UTC time and the
 * configured instrument id, then serializes it with Json.NET. It hands the result to
 * IRemainingCloudMessageRepository.EnqueueSave rather than sending it directly.
 */
using System;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class MessageSender : IMessageSender
    {
        private readonly IConfigurationManagementRepository _configurationManagementRepository;
        private readonly IRemainingCloudMessageRepository _remainingCloudMessageRepository;

        public MessageSender(
            IConfigurationManagementRepository configurationManagementRepository,
            IRemainingCloudMessageRepository remainingCloudMessageRepository)
        {
            _configurationManagementRepository = configurationManagementRepository;
            _remainingCloudMessageRepository = remainingCloudMessageRepository;
        }

        /// <summary>
        /// A token request goes out under its own message type, using the Error state group and the
        /// state "Expired".
        /// </summary>
        public void RequestNewToken(string resourceId)
        {
            SendMessageBase(MessageType.RemoteDeploymentTokenRequest, resourceId, ExchangeStateGroup.Error, "Expired",
                "Token has expired", "Token has expired and needs to be refreshed");
        }

        public void SendSuccessMessageStatusToIoTHub(string resourceId, string state)
        {
            // Success messages carry empty description and additional data strings.
            SendMessageBase(MessageType.RemoteDeploymentStatusExchange, resourceId, ExchangeStateGroup.Success, state,
                string.Empty, string.Empty);
        }

        public void SendPendingMessageStatusToIoTHub(string resourceId, string state, string description,
            string additionalData)
        {
            SendMessageBase(MessageType.RemoteDeploymentStatusExchange, resourceId, ExchangeStateGroup.Pending, state,
                description, additionalData);
        }

        public void SendErrorMessageStatusToIoTHub(string resourceId, string state, string description,
            string additionalData)
        {
            SendMessageBase(MessageType.RemoteDeploymentStatusExchange, resourceId, ExchangeStateGroup.Error, state,
                description, additionalData);
        }

        private void SendMessageBase(MessageType messageType, string resourceId, ExchangeStateGroup stateGroup,
            string state,
            string description, string additionalData)
        {
            // One timestamp is used for both the payload's SentDateTime and the envelope's
            // SendTime, so the two always match.
            var dateTimeNow = DateTime.UtcNow;
            var instrumentId = _configurationManagementRepository.InstrumentId.ToString();

            var message = new Message
            {
                MessageType = messageType.ToString(),
                Payload = new IoTClientExchangeMessage
                {
                    ResourceId = resourceId,
                    StateGroup = stateGroup,
                    State = state,
                    AdditionalData = additionalData,
                    Description = description,
                    InstrumentId = instrumentId,
                    SentDateTime = dateTimeNow
                },
                SendTime = dateTimeNow,
                Version = 1,
                InstrumentId = instrumentId.Replace('~', '-')
            };

            _remainingCloudMessageRepository.EnqueueSave(JsonConvert.SerializeObject(message));
        }
    }
}
