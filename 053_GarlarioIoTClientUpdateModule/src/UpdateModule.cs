/*
 * Client module that handles software updates. Constructing it flushes pending status messages,
 * starts an update check that runs immediately and every eight hours, and then handles a staged
 * update of the Updater application. Each check runs on the thread pool. It is skipped while
 * PendingUpdates.json exists; otherwise it fetches cloud messages and hands the newest
 * UPDATE_SOFTWARE URL to a Downloader. Marker files in the Updates folder steer the Updater
 * handling: CancelUpdate, Updater_ReadyForUpdate.txt and Updater_UpdateCompleted.txt.
 * CleanupUpdateInfo clears PendingUpdates.json and the stored UPDATE_SOFTWARE message together.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Newtonsoft.Json;
using Garlario.MAP.Contracts.Services.Logging;
using Timer = System.Timers.Timer;
using MessageType = Garlario.IoT.Client.ConfigurationManagement.Contracts.MessageType;

namespace Garlario.IoT.Client.UpdateModule
{
    [ExcludeFromCodeCoverage]
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public class UpdateModule : IClientModule
    {
        /// <summary>
        /// Relative to CommonApplicationData. While this file exists, HasPendingUpdates stops new
        /// checks.
        /// </summary>
        private const string PENDING_UPDATES_FILE = "Garlario\\DataStore\\IoT-Client\\IoT.Client.ConfigurationManagement.Contracts\\IUpdateManager\\PendingUpdates.json";
        private readonly ILoggingChannelFactory _loggingChannelFactory;
        private readonly ILoggingChannel _loggingChannel;
        private readonly INotificationMessagingService _notificationMessagingService;
        private readonly IStatusMessagingService _statusMessagingService;
        private readonly IDownloader _downloader;
        private readonly IUpdateNotificator _updateNotificator;
        private readonly IZipFileUtility _zipFileUtility;
        private static string UpdatesFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\IoT Client\Updates");
        private static string UpdaterReadyForUpdateFile => Path.Combine(UpdatesFolder, "Updater_ReadyForUpdate.txt");

        private static string UpdaterUpdateCompletedFile => Path.Combine(UpdatesFolder, "Updater_UpdateCompleted.txt");

        private readonly string _programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public UpdateModule(
            ILoggingChannelFactory loggingChannelFactory,
            INotificationMessagingService notificationMessagingService,
            IStatusMessagingService statusMessagingService,
            IDownloader downloader, IUpdateNotificator updateNotificator, IZipFileUtility zipFileUtility)
        {
            this._loggingChannelFactory = loggingChannelFactory;
            this._loggingChannel = loggingChannelFactory.CreateChannel(typeof(UpdateModule));
            this._notificationMessagingService = notificationMessagingService;
            this._statusMessagingService = statusMessagingService;
            this._downloader = downloader;
            this._updateNotificator = updateNotificator;
            _zipFileUtility = zipFileUtility;
            // Queued status messages are flushed before new checks can add more.
            statusMessagingService.SendPendingMessages();
            StartUpdateScheduler();
            // UpdateUpdater runs last because it can end the process through Environment.Exit.
            UpdateUpdater();
        }

        private void UpdateUpdater()
        {
            if (CancelUpdate())
            {
                return;
            }

            // Path.Combine drops earlier parts when a later one is absolute, and UpdatesFolder is
            // absolute. The result is therefore CommonApplicationData\Garlario\IoT
            // Client\Updates\Updater.
            var pendingUpdaterAppFolder = Path.Combine(this._programData, UpdatesFolder, "Updater");

            // When the Updater is staged and ready, the running Updater is stopped and the staged
            // one is launched. That call exits the process, so the completed check below does not
            // run in that case.
            if (File.Exists(UpdaterReadyForUpdateFile) && Directory.Exists(pendingUpdaterAppFolder))
            {
                StopProcess();
                UpdateUpdaterAppFolder();
            }

            // After the Updater reports completion, the staged copy and the update info are
            // removed.
            if (File.Exists(UpdaterUpdateCompletedFile) && Directory.Exists(pendingUpdaterAppFolder))
            {
                DeletePendingUpdaterAppFolder(pendingUpdaterAppFolder);
                this.CleanupUpdateInfo();
            }
        }

        /// <summary>
        /// Starts the staged Updater with "updateupdaterappfolder". The runas verb together with
        /// UseShellExecute requests elevation. Environment.Exit(0) then ends this process at once,
        /// without waiting for the Updater.
        /// </summary>
        private static void UpdateUpdaterAppFolder()
        {
            var pathExe = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Updates", "Updater"), "Garlario.IoT.Client.Updater.exe");
            var proc = new Process
            {
                StartInfo = new ProcessStartInfo(pathExe)
                {
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = "\"updateupdaterappfolder\"",
                    UseShellExecute = true
                }
            };
            proc.Start();
            Environment.Exit(0);
        }

        /// <summary>
        /// The completed marker is deleted only after the folder delete succeeds. If the folder
        /// delete throws, the marker stays.
        /// </summary>
        private void DeletePendingUpdaterAppFolder(string pendingUpdaterAppFolder)
        {
            try
            {
                Directory.Delete(pendingUpdaterAppFolder, true);
                if (File.Exists(UpdaterUpdateCompletedFile))
                {
                    File.Delete(UpdaterUpdateCompletedFile);
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() =>  "Cannot delete folder " + pendingUpdaterAppFolder , e );
            }
        }

        /// <summary>
        /// When the CancelUpdate marker exists, the whole Updates folder, including the markers, is
        /// deleted. The update info is cleared even if that delete fails, and true makes
        /// UpdateUpdater skip the rest.
        /// </summary>
        private bool CancelUpdate()
        {
            if (File.Exists(Path.Combine(this._programData, UpdatesFolder, "CancelUpdate")))
            {
                try
                {
                    Directory.Delete(Path.Combine(this._programData, UpdatesFolder), true);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() =>  "Cannot delete failed updates folders" , e );
                }

                this.CleanupUpdateInfo();
                return true;
            }

            return false;
        }

        private void CleanupUpdateInfo()
        {
            try
            {
                var pendingUpdatesFile =
                    Path.Combine(this._programData, PENDING_UPDATES_FILE);
                if (File.Exists(pendingUpdatesFile))
                {
                    File.Delete(pendingUpdatesFile);
                }

                var lastMessage =
                    this._notificationMessagingService.GetLastMessage(nameof(MessageType.UPDATE_SOFTWARE));

                _notificationMessagingService.Remove(lastMessage);
            }
            catch (Exception exception)
            {
                _loggingChannel.LogException(() =>  "Cannot remove pending updates files" , exception );
            }
        }

        /// <summary>
        /// Matches processes by name suffix and kills each through an elevated "taskkill /F" on its
        /// image name. Start does not wait for taskkill, so the fixed sleep gives it time before
        /// the Updater folder is replaced.
        /// </summary>
        private void StopProcess()
        {
            foreach (var process in Process.GetProcesses().Where(p =>
                         p.ProcessName.EndsWith("Garlario.IoT.Client.Updater")))
            {
                try
                {
                    var taskkillProcess = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            WindowStyle = ProcessWindowStyle.Hidden,
                            FileName = "C:\\Windows\\System32\\cmd.exe",
                            Verb = "runas",
                            UseShellExecute = true,
                            Arguments = "/C taskkill /F /IM \"" + process.ProcessName + ".exe\""
                        }
                    };
                    taskkillProcess.Start();
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() =>  "Cannot stop process" , ex );
                    _statusMessagingService.SendMessage(new StatusMessage
                    {
                        Status = UpdateStatus.UPDATER_STOP_FAILED.ToString(),
                        ErrorDetails = JsonConvert.SerializeObject(ex),
                        MessageType = MessageType.UPDATE_SOFTWARE,
                        Message = "Cannot stop updater app"
                    });
                }
            }

            // Waits 3000 ms, even when no process matched.
            Thread.Sleep(3000);
        }

        [SuppressMessage("Usage", "VSTHRD100:Avoid async void methods",
            Justification = "Elapsed event calls can not be awaited")]
        private void StartUpdateScheduler()
        {
            // The first check runs at construction; the timer then repeats it every 8 hours, which
            // is 28,800,000 ms.
            CheckForNewUpdatesAndDownload();

            var timer = new Timer();
            timer.Elapsed += (_, _) =>
            {
                this.CheckForNewUpdatesAndDownload();
            };
            timer.Interval = TimeSpan.FromHours(8).TotalMilliseconds;
            timer.Enabled = true;
        }

        private void CheckForNewUpdatesAndDownload()
        {
            // The task is started and discarded, so the constructor and timer thread do not wait
            // on it, and a tick can start while an earlier check is still running.
            _ = Task.Run(async () =>
            {
                // A pending downloaded update blocks new cloud queries until it is cleaned up.
                if (this.HasPendingUpdates())
                {
                    return;
                }

                _notificationMessagingService.GetAndSaveMessagesFromCloud();

                var uri = _notificationMessagingService.GetMessageByTypeAndField(nameof(MessageType.UPDATE_SOFTWARE), "URL");

                if (string.IsNullOrWhiteSpace(uri))
                {
                    return;
                }

                // A new Downloader is created for each check, targeting the Updates folder.
                var downloader = new Downloader(this._loggingChannelFactory, UpdatesFolder, this._statusMessagingService, this._downloader, _updateNotificator, _zipFileUtility);

                if (await downloader.ProcessDownloadAsync(uri) is false)
                {
                    downloader.RemoveDownloadedFiles();
                    // On a failed download, the files are removed and the newest UPDATE_SOFTWARE
                    // message is dropped, so the next check does not find the stored URL.
                    _notificationMessagingService.Remove(_notificationMessagingService.GetLastMessage(nameof(MessageType.UPDATE_SOFTWARE)));
                }
            });
        }

        private bool HasPendingUpdates()
        {
            var pendingUpdatesFile =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    PENDING_UPDATES_FILE);

            return File.Exists(pendingUpdatesFile);
        }

        public void Dispose()
        {
            //This is a dispose method, no need for an implementation
        }
    }
}
