namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Live data messages, sent to the hub ahead of the remaining messages.
    /// </summary>
    public interface ILiveDataCloudMessageRepository : ICloudMessageRepository
    {
    }
}
