/*
 * Plain settable implementation of IPackage with no validation; properties start as null, App and
 * ProgramFiles.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.Updater.Contracts
{
    public class Package : IPackage
    {
        public string Name { get; set; }

        public IReadOnlyList<string> InstallPath { get; set; }

        public PackageType PackageType { get; set; }

        public TargetPathType TargetPathType { get; set; }
    }
}
