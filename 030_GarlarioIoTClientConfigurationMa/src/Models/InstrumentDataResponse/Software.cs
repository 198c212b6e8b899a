/*
 * One software package with name, version, package name, installation path and date, an audit
 * record, and an array of SoftwareModule entries that carry the same version and installation
 * fields.
 */
using System;

namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class Software
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string PackageName { get; set; }
        public string InstallationPath { get; set; }
        public DateTime InstallationDate { get; set; }
        public Audit Audit { get; set; }
        public SoftwareModule[] Modules { get; set; }
    }

}
