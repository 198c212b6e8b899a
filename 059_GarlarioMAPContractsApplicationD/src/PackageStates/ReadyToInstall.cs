/*
 * Package state holding no data, described by the fixed text ReadyToInstall.
 */
namespace Garlario.MAP.Contracts.Application.Deployment.PackageStates
{
    public class ReadyToInstall : IPackageStatus
    {
        public string Description => "ReadyToInstall";
    }
}
