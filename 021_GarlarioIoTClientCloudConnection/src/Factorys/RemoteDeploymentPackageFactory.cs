/*
 * Builds a tree of RemoteDeploymentPackage objects from one internal message and the pool of all
 * messages. Starting at the given message, it reads the manifest's dependencies and looks up each
 * one in the pool by upgrade code. It builds that message's own subtree recursively and then
 * attaches it as a child. Every node in the tree receives the same PackageStatus instance, and
 * each node's fields are copied from its message's payload and manifest. Dependencies with no
 * matching message in the pool are left out of the tree rather than causing an error.
 */
using InterProcessCommunicator.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys
{
    /// <summary>
    /// Factory for creation of RemoteDeploymentPackage.
    /// </summary>
    internal static class RemoteDeploymentPackageFactory
    {
        /// <summary>
        /// Creates a RemoteDeploymentPackage from an InternalMessage and all other internal messages
        /// and a package status.
        /// </summary>
        /// <param name="message">The InternalMessage</param>
        /// <param name="allInternalMessages">All internal messages</param>
        /// <param name="status">The package-status</param>
        /// <returns>The RemoteDeploymentPackage that was created</returns>
        internal static RemoteDeploymentPackage CreateInstance(InternalMessage message,
            IEnumerable<InternalMessage> allInternalMessages,
            PackageStatus status)
        {
            // Delegates straight to the tree builder, so the returned package is the root for
            // message and its children are its resolved dependencies.
            return CreateRemoteDeploymentElementTree(message, allInternalMessages, status);
        }

        /// <summary>
        /// Builds the root node and has no logic beyond the per-node builder.
        /// </summary>
        private static RemoteDeploymentPackage CreateRemoteDeploymentElementTree(InternalMessage internalMessage,
            IEnumerable<InternalMessage> allMessages,
            PackageStatus status)
        {
            return CreateRemoteDeploymentElementTreeElement(internalMessage, allMessages, status);
        }

        /// <summary>
        /// Builds one node by first building its whole child subtree and then the node itself, so
        /// construction runs depth-first from the leaves upward.
        /// </summary>
        private static RemoteDeploymentPackage CreateRemoteDeploymentElementTreeElement(InternalMessage internalMessage,
            IEnumerable<InternalMessage> allMessages,
            PackageStatus status)
        {
            // A null Dependencies list counts as no dependencies. The child sequence is lazy, so
            // ToList is what actually runs the recursion. Distinct drops repeated children
            // according to RemoteDeploymentPackage's equality.
            var children =
                CreateChildrenByDependencies(internalMessage.Payload.Manifest.Dependencies ?? new List<Dependency>(), allMessages, status)
                    .Distinct()
                    .ToList();

            return CreateRemoteDeploymentPackage(internalMessage, children, status);
        }

        /// <summary>
        /// Create the RemoteDepoymentPackage tree by iterating the dependencies from bottom to top
        /// </summary>
        /// <param name="dependencies">Dependencies</param>
        /// <param name="allMessages">All internal messages</param>
        /// <param name="status">The package-status</param>
        /// <returns>Enumerable containing all children as RemoteDeploymentPackage</returns>
        private static IEnumerable<RemoteDeploymentPackage> CreateChildrenByDependencies(List<Dependency> dependencies,
            IEnumerable<InternalMessage> allMessages,
            PackageStatus status)
        {
            // Runs only when the iterator is enumerated. It materializes the pool once per level,
            // so the lookups in the loop do not re-enumerate the caller's sequence.
            var allMessagesList = allMessages.ToList();
            foreach (var dependency in dependencies)
            {
                // Matching uses exact, case-sensitive upgrade-code equality. If several messages
                // share one code, the first in pool order wins.
                var dependencyMessage = allMessagesList.FirstOrDefault(x => x.Payload.Manifest.UpgradeCode.Equals(dependency.UpgradeCode, StringComparison.InvariantCulture));

                // An unresolved dependency is silently skipped, so a package can end up with fewer
                // children than its manifest lists.
                if (dependencyMessage is null)
                    continue;

                // The child's own dependencies are resolved against the same pool and receive the
                // same status.
                var child = CreateRemoteDeploymentElementTreeElement(dependencyMessage, allMessagesList, status);

                yield return child;
            }
        }

        private static RemoteDeploymentPackage CreateRemoteDeploymentPackage(InternalMessage treeElementMessage,
            IEnumerable<RemoteDeploymentPackage> children,
            PackageStatus status)
        {
            // ReleaseDate is normalised: CreatedOn is parsed with the invariant culture and
            // written back in the invariant general format, which is month/day/year with 24-hour
            // time. Differently formatted inputs therefore yield one string shape, and an
            // unparseable value throws FormatException.
            var rdp = new RemoteDeploymentPackage
            {
                PackageStatus = status,
                Name = treeElementMessage.Payload.Manifest.Name,
                PackageId = treeElementMessage.Payload.ResourceId,
                PackageVersion = treeElementMessage.Payload.Manifest.Version,
                PathToReleaseNotes = treeElementMessage.Payload.Manifest.ReleaseNotes.File,
                ReleaseDate = DateTime.Parse(treeElementMessage.Payload.Manifest.CreatedOn, CultureInfo.InvariantCulture)
                                     .ToString(CultureInfo.InvariantCulture)
            };

            // Attaches the already built child list in one call.
            rdp.Children.Add(children);

            return rdp;
        }
    }
}
