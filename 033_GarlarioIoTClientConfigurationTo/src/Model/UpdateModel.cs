/*
 * Holds the pending update that the update manager returns once, in the constructor, and exposes
 * it to the update tab. The title, description and release-notes flag are all derived from it.
 * Update starts the updater executable and ShowReleaseNote opens the notes file. Dismiss and
 * UpdateLater only forward to the manager, so PendingUpdates and everything derived from it keep
 * the state read at construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Updater.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    /// <summary>
    /// The pending update as the update module stored it. Installing starts the updater; dismissing
    /// and postponing change whether the tray shows the update again.
    /// </summary>
    internal class UpdateModel : ModelBase, IUpdateModel
    {
        private readonly IUpdateManager _updateManager;
        private readonly ILoggingChannel _loggingChannel;

        public ObservableCollection<Package> Packages { get; set; }

        /// <summary>
        /// Height of the package list without a pending update: none is shown.
        /// </summary>
        public int GridSize => 0;

        public IUpdateInfo PendingUpdates { get; }

        public bool HasAvailableUpdates => PendingUpdates != null;

        /// <summary>
        /// Name "Client" with version "2.1" gives "Client 2.1 is available". With no pending
        /// update, the fixed up-to-date text is used.
        /// </summary>
        public string Title => HasAvailableUpdates
            ? $"{PendingUpdates.Name} {PendingUpdates.Version} is available"
            : "The IoT Client is up to date";

        public string Description => PendingUpdates?.Description ?? string.Empty;

        public bool HasReleaseNotes => PendingUpdates?.ReleaseNotesFilePath != null;

        public UpdateModel(ILoggingChannelFactory loggingChannelFactory, IUpdateManager updateManager) : base(null)
        {
            _updateManager = updateManager;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(UpdateModel));
            // This is read only here and never refreshed. A later Dismiss leaves
            // HasAvailableUpdates unchanged.
            PendingUpdates = _updateManager.GetPendingUpdates();
            Packages = new ObservableCollection<Package>();
        }

        /// <summary>
        /// Starts the installed updater, which asks for admin rights and stops and restarts the IoT
        /// client apps itself.
        /// </summary>
        public void Update()
        {
            // The updater is expected at a fixed path under the 32-bit Program Files folder.
            // Starting it through the shell means a missing file makes Process.Start throw, and
            // that exception is not caught here.
            var updaterPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "Garlario", "IoT Client", "Updater", "Garlario.IoT.Client.Updater.exe");
            Process.Start(new ProcessStartInfo
            {
                FileName = updaterPath,
                WorkingDirectory = Path.GetDirectoryName(updaterPath),
                UseShellExecute = true
            });
            _loggingChannel.Log(() => "Started the updater.");
        }

        public void Dismiss()
        {
            _updateManager.Dismiss();
            _loggingChannel.Log(() => "Dismissed the pending update.");
        }

        public void UpdateLater()
        {
            _updateManager.RemindMeLater();
            _loggingChannel.Log(() => "Pending update postponed.");
        }

        public void ShowReleaseNote()
        {
            // The shell opens the notes file with its associated program. Any failure, including a
            // null PendingUpdates, is logged with its cause. The caller receives only an
            // InvalidOperationException with the message.
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = PendingUpdates.ReleaseNotesFilePath,
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot show the release notes of the pending update.", e);
                throw new InvalidOperationException("Cannot show the release notes of the pending update.");
            }
        }
    }
}
