using System;
using System.Collections.Generic;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Distributes and stores incoming cloud messages for the cloud modules.
    /// </summary>
    public interface ICloudToDeviceMessageHandler : IDisposable
    {
        void SendMessageToAllCloudModules();

        /// <summary>
        /// Handler will persist message if necessary - Will Update existing ones.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        string PersistMessageForModules(string message);

        /// <summary>
        /// Counterpart of the data store method of the same name, with no Type argument.
        /// </summary>
        bool UpdateMessageIfPossible(InternalMessage message);

        IList<InternalMessage> GetMessagesFromDataStore();
    }
}
