/*
 * Package state holding no data, described by the fixed text Installing.
 */
namespace Garlario.MAP.Contracts.Application.Deployment.PackageStates
{
    public class Installing : IPackageStatus
    {
        public string Description => "Installing";
    }
}
