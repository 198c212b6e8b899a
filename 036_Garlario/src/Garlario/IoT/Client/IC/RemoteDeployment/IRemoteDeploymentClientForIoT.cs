using InterProcessCommunicator.Common;
using System;
using Garlario.MAP.Contracts.Application.Deployment;
using RemoteDeploymentPackage = InterProcessCommunicator.Common.RemoteDeploymentPackage;

namespace Garlario.IoT.Client.IC.RemoteDeployment
{
    /// <summary>
    /// Dispose stops the liveness loop and the receive loops; events can fire on pool threads.
    /// </summary>
    public interface IRemoteDeploymentClientForIoT : IDisposable
    {
        /// <summary>
        /// Raised when settings have changed
        /// </summary>
        event EventHandler<ChangeDownloadSettingsEventArgs>? DownloadSettingsChanged;

        /// <summary>
        /// Raised when the installation of a Package is triggered by the cloud
        /// </summary>
        event EventHandler<TriggerPackageInstallEventArgs>? PackageInstallTriggered;

        /// <summary>
        /// Raised when the user changed the feature status
        /// </summary>
        event EventHandler<ToggleRemoteDeploymentFeatureEventArgs>? RemoteDeploymentFeatureToggled;

        /// <summary>
        /// Raised when the connection status is changed e.g. lost or restored
        /// </summary>
        event EventHandler<ServerStateEventArgs>? ServerConnectionChanged;

        /// <summary>
        /// Informs the Remote Connector for IOT that the status of the package has been changed
        /// </summary>
        /// <param name="package">The package with the new status.</param>
        void SendPackageStatusChanged(RemoteDeploymentPackage package);
    }
}
