namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Outgoing messages kept for the hub; its folder name is the interface name.
    /// </summary>
    public interface ICloudMessageOutBoxRepository : ICloudMessageRepository
    {
    }
}
