namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Messages the hub sends after the live data: status reports, history, configuration and reset notices.
    /// </summary>
    public interface IRemainingCloudMessageRepository : ICloudMessageRepository
    {
    }
}
