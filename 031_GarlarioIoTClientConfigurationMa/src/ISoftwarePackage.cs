/*
 * Contract for a software package's name, version, package name, installation path and date, and
 * product and upgrade codes.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface ISoftwarePackage
    {
        string Name { get; set; }

        string Version { get; set; }

        string PackageName { get; set; }

        string InstallationPath { get; set; }

        string InstallationDate { get; set; }

        /// <summary>
        /// Modules are themselves packages, so one package can hold a tree of nested modules.
        /// </summary>
        List<ISoftwarePackage> Modules { get; set; }

        string ProductCode { get; set; }

        string UpgradeCode { get; set; }
    }
}
