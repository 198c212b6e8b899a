/*
 * Read-only view of one update's metadata and packages; only ShowNotification is settable through
 * it.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.Updater.Contracts
{
    public interface IUpdateInfo
    {
        string Name { get; }

        string Version { get; }

        string Identifier { get; }

        string ReleaseNotesFilePath { get; }

        string Description { get; }

        bool ShowNotification { get; set; }

        /// <summary>
        /// Yields the concrete Package class, not IPackage.
        /// </summary>
        IEnumerable<Package> Packages { get; }
    }
}
