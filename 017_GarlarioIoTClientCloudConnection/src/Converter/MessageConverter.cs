/*
 * Turns a cloud JSON message into an InternalMessage by reading its MessageType string and picking
 * a converter from a static table filled once in the static constructor. Each conversion calls the
 * registered factory, so it gets a new converter instance.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.MessageHandlers.Converter
{
    public static class MessageConverter
    {
        /// <summary>
        /// Keys are enum member names from ToString, compared ordinally, so the MessageType text
        /// must match exactly.
        /// </summary>
        private static readonly ConcurrentDictionary<string,Func<IInternalMessageConverter>>Payloads = new ConcurrentDictionary<string,Func<IInternalMessageConverter>>();
        static MessageConverter()
        {
            // Two message types share each converter: both deployment names map to the remote
            // deployment converter, and RemoteUpdate reuses the property update one.
            RegisterPayload(MessageType.DeviceRemoteDeployment.ToString(),()=> new RemoteDeploymentInternalMessageConverter());
            RegisterPayload(MessageType.RemoteDeployment.ToString(),()=> new RemoteDeploymentInternalMessageConverter());
            RegisterPayload(MessageType.PropertyUpdate.ToString(),()=> new PropertyUpdateInternalMessageConverter());
            RegisterPayload(MessageType.RemoteUpdate.ToString(),()=> new PropertyUpdateInternalMessageConverter());
        }
        
        private static void RegisterPayload(string messageType, Func<IInternalMessageConverter> instance)
        {
            Payloads[messageType] = instance;
        }
        
        private static IInternalMessageConverter GetInternalMessageConverter(string messageType)
        {
            // An unregistered type makes the indexer throw KeyNotFoundException, and a null type
            // makes it throw ArgumentNullException.
            return Payloads[messageType].Invoke();
        }
        public static InternalMessage ConvertToInternalMessage(string cloudMessage)
        {
            var cloudMessageObj = JsonConvert.DeserializeObject<Message>(cloudMessage);
            return GetInternalMessageConverter(cloudMessageObj.MessageType).Convert(cloudMessageObj);
        }
    }
}
