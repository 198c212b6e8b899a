/*
 * Creates a drive-info wrapper from a drive name, for free-space queries.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IDriveInfoFactory
    {
        IDriveInfoWrapper CreateDriveInfo(string driveName);
    }
}
