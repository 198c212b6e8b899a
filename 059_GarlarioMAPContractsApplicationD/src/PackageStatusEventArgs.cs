/*
 * Event data pairing a package with a status for PackageStatusChanged; both are null-checked, then
 * read-only.
 */
using System;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.Deployment
{
    public class PackageStatusEventArgs : EventArgs
    {
        public PackageStatusEventArgs([NotNull] RemoteDeploymentPackage package,

            [NotNull] IPackageStatus packageStatus)
        {
            PreCondition.AssertNotNull(package, nameof(package));
            PreCondition.AssertNotNull(packageStatus, nameof(packageStatus));

            Package = package;
            // This status is stored apart from the package's own PackageStatus, and nothing here
            // requires the two to match.
            PackageStatus = packageStatus;
        }


        [NotNull]
        public RemoteDeploymentPackage Package { get; }

        [NotNull]
        public IPackageStatus PackageStatus { get; }
    }
}
