/*
 * Installs one downloaded remote deployment message and reports the outcome. The outcome goes to
 * the IoT hub through IMessageSender and to the remote deployment client as a package status. An
 * installation counts as successful only if InstallPackage returns and the product code is found
 * in the registry. After success or any handled failure, the message is marked FailedDeleted and
 * Cleanup is called, so its files and stored entry are removed either way. The handler owns
 * disposal of the injected remote deployment client.
 */
using System;
using System.IO;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Installation;
using Garlario.IoT.Client.IC.RemoteDeployment;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class DownloadedMessageHandler : IDownloadedMessageHandler, IDisposable
    {
        /// <summary>
        /// Passed to InstallPackage in milliseconds. One day is 86,400,000 ms, which fits in an
        /// int.
        /// </summary>
        private readonly int _installationTimeout;

        private readonly ICloudMessageDataStore _cloudMessageDataStore;
        private readonly IInstaller _installer;
        private readonly IRemoteDeploymentClientForIoT _remoteDeploymentClient;
        private readonly IMessageSender _messageSender;
        private readonly ICleanupService _cleanupService;

        private readonly ILoggingChannel _loggingChannel;
        private bool _alreadyDisposed;

        public DownloadedMessageHandler(ICloudMessageDataStore cloudMessageDataStore, IInstaller installer,
            ILoggingChannelFactory loggingChannelFactory, IRemoteDeploymentClientForIoT remoteDeploymentClient,
            IMessageSender messageSender, ICleanupService cleanupService)
        {
            _installationTimeout = Convert.ToInt32(TimeSpan.FromDays(1).TotalMilliseconds);

            _cloudMessageDataStore = cloudMessageDataStore;
            _installer = installer;
            _remoteDeploymentClient = remoteDeploymentClient;
            _messageSender = messageSender;
            _cleanupService = cleanupService;

            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(DownloadedMessageHandler));
        }

        /// <summary>
        /// Returns true only when installation finished and the registry check passed. A null
        /// message returns false with nothing reported.
        /// </summary>
        public bool InstallMessage(InternalMessage message)
        {
            if (message == null)
                return false;

            _loggingChannel.Log(() => "Found new message to install", Severity.Info);

            // The cast throws InvalidCastException for any other payload type, and that exception
            // is not caught here.
            var remoteDeploymentPayload = (InternalMessageRemoteDeploymentPayload)message.Payload;

            try
            {
                // The Installing status is sent before the installer runs. Exceptions other than
                // the three caught below, including any thrown while reporting, reach the caller
                // without cleanup.
                ReportMessageStatusToGrpcServer(message, PackageStatusFactory.CreateInstallingStatusInstance());

                _installer.InstallPackage(remoteDeploymentPayload, _installationTimeout);
            }
            catch (FileNotFoundException ex)
            {
                HandleExceptionDuringInstallation(message, ex, "File could not be found during Installation.",
                    "File could not be found!");
                return false;
            }
            catch (TimeoutException ex)
            {
                HandleExceptionDuringInstallation(message, ex, "Installation timed out.", "Installation timed out!");
                return false;
            }
            catch (InstallationFailedException ex)
            {
                HandleExceptionDuringInstallation(message, ex, $"Installation failed with ExitCode {ex.ExitCode}",
                    $"Installation failed, ExitCode: {ex.ExitCode}");
                return false;
            }

            // A clean exit from the installer is not enough; the product code must also appear in
            // the registry.
            if (!_installer.SoftwareIsInRegistry(remoteDeploymentPayload.Manifest.ProductCode))
            {
                HandleIfSoftwareIsNotInRegistry(message);
                return false;
            }

            HandleSuccessfulInstallation(message);

            return true;
        }

        private void HandleSuccessfulInstallation(InternalMessage message)
        {
            _loggingChannel.Log(() => $"Installation of package {message.Payload.ResourceId} was successful.",
                Severity.Info);
            _messageSender.SendSuccessMessageStatusToIoTHub(message.Payload.ResourceId, "Installed");
            ReportMessageStatusToGrpcServer(message, PackageStatusFactory.CreateSuccessStatusInstance());
            // The Success status is reported before the message is marked and cleaned up, so the
            // stored message is still present when the package status is built.
            UpdateAndDeleteObsoleteMessage(message);
        }

        private void HandleIfSoftwareIsNotInRegistry(InternalMessage message)
        {
            var installationRelatedManifest = ((InternalMessageRemoteDeploymentPayload)message.Payload).Manifest;
            var productCode = installationRelatedManifest.ProductCode;
            var additionalData = $"ProductCode: {productCode} has not entry in Registry.";

            _messageSender.SendErrorMessageStatusToIoTHub(message.Payload.ResourceId, "Failed",
                "Installation entry in Registry is missing.", additionalData);

            var detailedErrorMessage =
                $"Installation of {installationRelatedManifest.Name} was not successful, could not find Product code ({productCode}) in Registry.";

            ReportMessageStatusToGrpcServer(message,
                PackageStatusFactory.CreateErrorPackageStatusInstance(detailedErrorMessage));

            _loggingChannel.Log(() => detailedErrorMessage, Severity.Warning);

            UpdateAndDeleteObsoleteMessage(message);
        }

        private void HandleExceptionDuringInstallation(InternalMessage message, Exception exception, string errorDescription, string logEntry)
        {
            _messageSender.SendErrorMessageStatusToIoTHub(message.Payload.ResourceId, "Failed",
                errorDescription, exception.Message);

            ReportMessageStatusToGrpcServer(message,
                PackageStatusFactory.CreateErrorPackageStatusInstance(exception.Message));

            _loggingChannel.LogException(() => logEntry, exception);

            UpdateAndDeleteObsoleteMessage(message);
        }

        /// <summary>
        /// FailedDeleted is used here as the removal marker even after a successful install,
        /// because Cleanup selects on that status.
        /// </summary>
        private void UpdateAndDeleteObsoleteMessage(InternalMessage message)
        {
            message.MessageStatus = InternalMessageStatus.FailedDeleted;
            _cloudMessageDataStore.UpdateMessageIfPossible(message, typeof(ICloudModule));
            _cleanupService.Cleanup();
        }

        /// <summary>
        /// Loads every stored ICloudModule message and gives the whole set to
        /// RemoteDeploymentPackageFactory together with the status. It must therefore run while the
        /// message is still in the store.
        /// </summary>
        private void ReportMessageStatusToGrpcServer(InternalMessage internalMessage,
            InterProcessCommunicator.Common.PackageStatus status)
        {
            var allMessages = _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule));

            var remoteDeploymentPackage =
                RemoteDeploymentPackageFactory.CreateInstance(internalMessage, allMessages, status);

            _remoteDeploymentClient.SendPackageStatusChanged(remoteDeploymentPackage);
        }

        /// <summary>
        /// Repeated calls do nothing after the first, so the client is disposed at most once.
        /// </summary>
        public void Dispose()
        {
            if (_alreadyDisposed)
                return;

            _alreadyDisposed = true;

            _remoteDeploymentClient?.Dispose();
        }
    }
}
