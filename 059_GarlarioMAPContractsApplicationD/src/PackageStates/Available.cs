/*
 * Package state holding no data, described by the fixed text Available.
 */
namespace Garlario.MAP.Contracts.Application.Deployment.PackageStates
{
    public class Available : IPackageStatus
    {
        public string Description => "Available";
    }
}
