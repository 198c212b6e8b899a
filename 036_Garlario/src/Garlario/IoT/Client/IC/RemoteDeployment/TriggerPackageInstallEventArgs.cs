/*
 * Event data holding the package received from the install-trigger stream, passed on as received,
 * with no copy.
 */
using InterProcessCommunicator.Common;
using System;

namespace Garlario.IoT.Client.IC.RemoteDeployment
{
    public class TriggerPackageInstallEventArgs : EventArgs
    {
        public RemoteDeploymentPackage Package { get; }

        public TriggerPackageInstallEventArgs(RemoteDeploymentPackage package)
        {
            Package = package;
        }
    }
}
