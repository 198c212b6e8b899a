/*
 * Exposes a drive's available free space as a long.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IDriveInfoWrapper
    {
        long AvailableFreeSpace { get; }
    }
}
