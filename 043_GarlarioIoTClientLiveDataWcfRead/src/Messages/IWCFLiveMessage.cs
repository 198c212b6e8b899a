/*
 * Declares a live update that publishes itself when Send is called.
 */
namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    public interface IWCFLiveMessage
    {
        void Send();
    }
}
