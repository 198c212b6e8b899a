/*
 * Contract for one package in an update: its name, kind, target root and install path entries.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.Updater.Contracts
{
    public interface IPackage
    {
        /// <summary>
        /// The list is read-only, but the property is settable, so the whole list can be replaced.
        /// </summary>
        IReadOnlyList<string> InstallPath { get; set; }

        string Name { get; set; }

        PackageType PackageType { get; set; }

        TargetPathType TargetPathType { get; set; }
    }
}
