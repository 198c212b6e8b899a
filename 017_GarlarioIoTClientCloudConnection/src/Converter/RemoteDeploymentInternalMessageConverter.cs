/*
 * Maps a remote deployment cloud message to a pending InternalMessage, copying the resource
 * metadata field by field into its internal type and passing the manifest on as it is. The token
 * expiry comes from the access token's exp claim and is stored with the message, and both chunk
 * counters start at zero.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Text.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.MessageHandlers.Converter
{
    public class RemoteDeploymentInternalMessageConverter: IInternalMessageConverter
    {
        public InternalMessage Convert(Message message)
        {
            if (message == null)
            {
                return null;
            }
            // As in the property update converter, the payload's ToString text is parsed again,
            // this time as a MessagePayload.
            var payloadObj =
                 Newtonsoft.Json.JsonConvert.DeserializeObject<MessagePayload>(
                    message?.Payload?.ToString());
            // resourceMetadata is dereferenced below, so a payload without ResourceMetadata throws
            // NullReferenceException.
            var resourceMetadata = payloadObj.ResourceMetadata;
            
            var manifest = payloadObj.Manifest;
            
            var internalRemoteDeploymentResourceMetadata = new InternalRemoteDeploymentResourceMetadata
            {
                freeText = resourceMetadata.freeText,
                name = resourceMetadata.name,
                version = resourceMetadata.version,
                compatibility = resourceMetadata.compatibility,
                createdOn = resourceMetadata.createdOn,
                productCode = resourceMetadata.productCode,
                upgradeCode = resourceMetadata.upgradeCode
            };
            
            var internalMessagePayloadBase = new InternalMessageRemoteDeploymentPayload
            {
                ResourceMetadata = internalRemoteDeploymentResourceMetadata,
                AccessToken = payloadObj.AccessToken,
                DownloadUri = payloadObj.DownloadUri,
                ResourceId = payloadObj.ResourceId,
                FileSizeInBytes = payloadObj.FileSizeInBytes,
                Manifest = manifest,
                CurrentMessage = payloadObj.CurrentMessage,
                NumberOfMessages = payloadObj.NumberOfMessages,
            };
            // InstrumentId has each '~' replaced by '-'; a null InstrumentId throws
            // NullReferenceException here.
            return new InternalMessage
            {
                MessageType = message.MessageType,
                SendTime = message.SendTime,
                Version = message.Version,
                Payload = internalMessagePayloadBase,
                InstrumentId = message.InstrumentId.Replace('~', '-'),
                CountOfAllChunks = 0,
                CountOfDownloadedChunks = 0,
                MessageStatus = InternalMessageStatus.Pending,
                MessagePersisted = false,
                AckWasSend = false,
                TokenExpireTime = GetTokenExpiryTime(internalMessagePayloadBase.AccessToken),
            };
        }
        
        /// <summary>
        /// Reads the JWT without checking its signature or lifetime, so only the exp claim is used;
        /// a malformed token makes ReadJwtToken throw.
        /// </summary>
        private static DateTime GetTokenExpiryTime(string accessToken)
        {
            var handler = new JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(accessToken);
            var tokenExpirySeconds = jwtSecurityToken.Payload.Exp;
            // Zero milliseconds is the Unix epoch at offset zero, the base from which exp counts
            // its seconds.
            var start = DateTimeOffset.FromUnixTimeMilliseconds(0);
            if (tokenExpirySeconds.HasValue)
            {
                // For example, exp 1700000000 gives the epoch plus 1700000000 seconds, in UTC as
                // InternalMessage.IsTokenExpired compares it with DateTime.UtcNow.
                var convertedTokenDate = start.AddSeconds((double)tokenExpirySeconds.Value);
                return convertedTokenDate.UtcDateTime;
            }
            // Without exp the epoch itself is returned, and DateTime here has Kind Unspecified
            // rather than Utc as in the branch above.
            return start.DateTime;
        }
    }
}
