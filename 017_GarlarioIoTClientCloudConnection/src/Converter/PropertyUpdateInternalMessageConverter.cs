/*
 * Maps a property update cloud message to a pending InternalMessage by reading the payload's
 * string form again as a PropertyUpdatePayload and copying its four fields.
 */
using System.Text.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Garlario.IoT.Client.CloudConnection.MessageHandlers.Converter
{
    public class PropertyUpdateInternalMessageConverter : IInternalMessageConverter
    {
        public InternalMessage Convert(Message message)
        {
            if (message == null)
            {
                return null;
            }
            // The payload is turned back into text by ToString and parsed again, so its string
            // form must be JSON in the payload's shape.
            var payloadObj =
                 Newtonsoft.Json.JsonConvert.DeserializeObject<PropertyUpdatePayload>(
                    message?.Payload?.ToString());
            var internalMessagePayloadBase = new InternalMessagePropertyUpdatePayload
            {
                ResourceId = payloadObj.ResourceId,
                Type = payloadObj.Type,
                Value = payloadObj.Value,
                LastUpdatedOn = payloadObj.LastUpdatedOn,
            };
            // InstrumentId has each '~' replaced by '-', so "a~b" becomes "a-b"; the message
            // starts as Pending, not persisted and not acknowledged.
            return new InternalMessage
            {
                MessageType = message.MessageType,
                SendTime = message.SendTime,
                Version = message.Version,
                Payload = internalMessagePayloadBase,
                InstrumentId = message.InstrumentId.Replace('~', '-'),
                MessageStatus = InternalMessageStatus.Pending,
                MessagePersisted = false,
                AckWasSend = false
            };
        }
    }
}
