/*
 * Contract for a disposable component that accepts live messages for sending.
 */
using System;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    public interface IWCFLiveMessageSender : IDisposable
    {
        void EnqueueMessage(IWCFLiveMessage wcfLiveMessage);
    }
}
