using System;
using System.Collections.Generic;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Outgoing queue to the hub; messages and file uploads are enqueued, not sent immediately.
    /// </summary>
    public interface IIoTHub : IDisposable
    {
        /// <summary>
        /// Dictionary of cache of last known properties
        /// </summary>
        Dictionary<string, string> LastKnownPropertyValues { get;}

        /// <summary>
        /// message is an untyped object and is sent under the given MessageType.
        /// </summary>
        void EnqueueMessageToSend(object message, MessageType messageType);

        void EnqueueFileToUpload(string absoluteFilePath);
    }
}
