/*
 * Builds one IWCFLiveMessage per kind of live update: adapter job, message, TELDARA message, run,
 * user name or system state. The returned objects publish nothing until their Send is called.
 */
namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    public interface IWCFLiveMessagesFactory
    {
        IWCFLiveMessage CreatePublishTELDARA(SystemAdapter.TELDARAMessage newMessage);

        IWCFLiveMessage CreatePublishJob(SystemAdapter.Job changedJob);

        IWCFLiveMessage CreatePublishMessage(SystemAdapter.Message newMessage);

        IWCFLiveMessage CreatePublishRun(SystemAdapter.Run changedRun, string deviceType);

        IWCFLiveMessage CreatePublishUser(string newUserName);

        IWCFLiveMessage CreateSystemState(Garlario.MAP.Contracts.Application.LiveData.SystemState systemState);
    }
}
