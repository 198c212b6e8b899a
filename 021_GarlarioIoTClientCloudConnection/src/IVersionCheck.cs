/*
 * Contract that checks whether a version string falls within a range.
 */
namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IVersionCheck
    {
        bool VersionIsInRange(string range, string version);
    }
}
