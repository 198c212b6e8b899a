/*
 * A component listed under a Software package, with the same name, version, package, path and
 * installation date fields, but without an audit record or nested modules.
 */
using System;

namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class SoftwareModule
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string PackageName { get; set; }
        public string InstallationPath { get; set; }
        public DateTime InstallationDate { get; set; }
    }
}
