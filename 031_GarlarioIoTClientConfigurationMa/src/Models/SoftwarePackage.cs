/*
 * Software package model whose string fields default to a placeholder and whose Modules list holds
 * nested packages.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts.Models
{
    public class SoftwarePackage : ISoftwarePackage
    {
        /// <summary>
        /// Modules starts as an empty list, so callers can add child packages without a null check.
        /// </summary>
        public SoftwarePackage()
        {
            Modules = new List<ISoftwarePackage>();
        }

        /// <summary>
        /// Default value for the string fields that callers do not assign.
        /// </summary>
        private const string DEFUALT_PLACEHOLDER = "Unknown";

        public string Name { get; set; } = DEFUALT_PLACEHOLDER;

        public string Version { get; set; } = DEFUALT_PLACEHOLDER;

        public string PackageName { get; set; } = DEFUALT_PLACEHOLDER;

        public string InstallationPath { get; set; } = DEFUALT_PLACEHOLDER;

        /// <summary>
        /// Unlike the other strings, InstallationDate has no placeholder and stays null until it is
        /// set.
        /// </summary>
        public string InstallationDate { get; set; }

        public List<ISoftwarePackage> Modules { get; set; }

        public string ProductCode { get; set; } = DEFUALT_PLACEHOLDER;

        public string UpgradeCode { get; set; } = DEFUALT_PLACEHOLDER;
    }
}
