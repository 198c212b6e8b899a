/*
 * Callers set download mode and retention, toggle the feature, start a package asynchronously, and
 * follow server connection and package status changes through two events.
 */
using System;
using System.Threading.Tasks;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.Deployment
{
    public interface IRemoteDeploymentClient
    {
        event EventHandler<ServerStateEventArgs> ServerConnectionChanged;

        event EventHandler<PackageStatusEventArgs> PackageStatusChanged;

        void SetUpDownloadSettings(DownloadMode mode, TimeSpan retentionTime);

        Task ExecutePackageAsync([NotNull] RemoteDeploymentPackage packageToInstall);

        void ToggleRemoteDeploymentFeature(bool enableFeature);
    }
}
