/*
 * Describes a deployable package by name, id, version, optional release notes path, creation time,
 * child packages forming a tree, and a status, all exposed as get-only properties. The constructor
 * checks the required strings, the children and the status before storing anything, and ToString
 * gives a one-line summary.
 */
using System;
using System.Collections.Generic;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.Deployment
{
    public class RemoteDeploymentPackage
    {
        public RemoteDeploymentPackage(
            [NotNull] string packageName,
            [NotNull] string packageId,
            [NotNull] string packageVersion,
            [CanBeNull] string pathToReleaseNotes,
            DateTime createdOn,
            [NotNull] IEnumerable<RemoteDeploymentPackage> children,
            [NotNull] IPackageStatus packageStatus)
        {
            // Name, id and version must be neither null nor empty; the release notes path is not
            // checked and may be null.
            PreCondition.AssertNotNullOrEmpty(packageName, nameof(packageName));
            PreCondition.AssertNotNullOrEmpty(packageId, nameof(packageId));
            PreCondition.AssertNotNullOrEmpty(packageVersion, nameof(packageVersion));
            PreCondition.AssertNotNull(children, nameof(children));
            PreCondition.AssertNotNull(packageStatus, nameof(packageStatus));

            PackageName = packageName;
            PackageId = packageId;
            PackageVersion = packageVersion;
            PathToReleaseNotes = pathToReleaseNotes;
            CreatedOn = createdOn;
            // The sequence reference is stored as given, not copied, so a lazily built sequence is
            // re-evaluated on each enumeration.
            Children = children;
            PackageStatus = packageStatus;
        }

        [NotNull]
        public string PackageName { get; }

        [NotNull]
        public string PackageId { get; }

        [NotNull]
        public string PackageVersion { get; }

        [CanBeNull]
        public string PathToReleaseNotes { get; }

        [NotNull]
        public DateTime CreatedOn { get; }

        [NotNull]
        public IEnumerable<RemoteDeploymentPackage> Children { get; }

        [NotNull]
        public IPackageStatus PackageStatus { get; }

        public override string ToString()
        {
            // Example: PackageName: Tool, Version: 1.2, PackageId: abc, PackageStatus: Available.
            return $@"PackageName: {PackageName}, Version: {PackageVersion}, PackageId: {PackageId}, PackageStatus: {PackageStatus.Description}";
        }
    }
}
