/*
 * Runs an update of the installed client apps from a pending-updates JSON file kept under the
 * common application data folder. The constructor reads that file into package metadata and hands
 * the packages, the notification message id and the folder paths to an Updater, which does the
 * backup, update, restore and lock checks. The other methods are separate steps for an outside
 * caller to sequence: check for pending updates, stop the apps, back up, apply, complete, clean up
 * and restart the apps. Each step appends to the in-memory StatusMessages list, and
 * SaveStatusMessages merges that list into a JSON repository on disk. UpdateUpdaterAppFolder
 * replaces the updater's own program files and renames a marker file to record that step as done.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.IoT.Client.Updater.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.ConfigurationManagement.Contracts.MessageType;

namespace Garlario.IoT.Client.Updater;

public class UpdateManager
{
    /// <summary>
    /// Relative to Root. The file's existence alone means an update is pending. LoadPackages reads
    /// it, and CompleteUpdate, ShowUpdateFailedNotification and CompletedUpdaterUpdate delete it.
    /// </summary>
    private const string PENDING_UPDATES_FILE = @"Garlario\DataStore\IoT-Client\IoT.Client.ConfigurationManagement.Contracts\IUpdateManager\PendingUpdates.json";

    /// <summary>
    /// Static, so it holds the value set by the LoadPackages call of the most recently constructed
    /// instance and is shared by all instances; MoveReleaseNotesFile reads it.
    /// </summary>
    private static string ReleaseNotesPath { get; set; }

    /// <summary>
    /// Id of the notification that announced the update. It tags the status messages so they can be
    /// matched to that notification, and it is null when no such notification exists.
    /// </summary>
    private readonly string _notificationMessageId;
    private readonly ProcessService _processService;
    private readonly FileProcessor _fileProcessor;
    private readonly IUpdater _updater;
    private readonly ILoggingChannel _loggingChannel;

    private const string ENTRY_POINT_APP_NAME = "Garlario.IoT.Client.EntryPoint";

    private const string TRAY_AGENT_APP_NAME = "Garlario.IoT.Client.TrayAgent";

    private string PendingUpdatesFile => Path.Combine(Root, PENDING_UPDATES_FILE);

    private string ProgramDataIoTClient => Path.Combine(Root, "Garlario", "IoT Client");

    /// <summary>
    /// Defaults to the common application data folder, and the constructor may replace it.
    /// PendingUpdatesFile and ProgramDataIoTClient are recomputed from it on every read.
    /// </summary>
    private string Root { get; } = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

    /// <summary>
    /// Collects the outcome of each step during this run; nothing reaches disk until
    /// SaveStatusMessages, and the list is not cleared afterwards.
    /// </summary>
    internal readonly List<StatusMessage> StatusMessages = new List<StatusMessage>();

    /// <summary>
    /// The order matters here. Root must be set before GetMessageId and LoadPackages because both
    /// build their paths from it, and LoadPackages must run before the Updater is created because
    /// Packages is passed in. For example, an empty rootPath keeps the default root, while
    /// "C:\test" makes the pending file C:\test\ followed by PENDING_UPDATES_FILE.
    /// </summary>
    internal UpdateManager(ILoggingChannelFactory loggingChannelFactory, IZipFileUtility zipFileUtility, FileProcessor fileProcessor, string rootPath = "")
    {
        _fileProcessor = fileProcessor;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(UpdateManager));
        _processService = new ProcessService(loggingChannelFactory);

        if (rootPath != string.Empty)
        {
            Root = rootPath;
        }

        _notificationMessageId = GetMessageId();

        LoadPackages();

        _updater = new Updater(ProgramDataIoTClient, loggingChannelFactory, Packages, fileProcessor, _notificationMessageId, zipFileUtility);
    }

    public string Name { get; private set; }

    public string Version { get; private set; }

    public string Identifier { get; private set; }

    public string Description { get; private set; }

    /// <summary>
    /// The return value reflects only the update itself. A failed update triggers a restore, and
    /// even a successful restore still returns false; each of the three outcomes adds its own
    /// status message.
    /// </summary>
    public bool ApplyUpdate()
    {
        if (_updater.Update())
        {
            StatusMessages.Add(new StatusMessage
            {
                Status = "Completed",
                Message = "Update completed successfully",
                Id = _notificationMessageId
            });
            return true;
        }

        if (Restore())
        {
            StatusMessages.Add(new StatusMessage
            {
                Status = "Update Failed",
                Message = "Previous version restored",
                Id = _notificationMessageId
            });
        }
        else
        {
            StatusMessages.Add(new StatusMessage
            {
                Status = "Restore failed",
                Message = "Restore of previous version failed",
                Id = _notificationMessageId
            });
        }
        return false;
    }

    /// <summary>
    /// These paths come straight from the system folders, not from Root. The steps run in a fixed
    /// order: ensure the target exists, empty its top-level files, copy, and mark completion only
    /// when the copy reports success. Helpers signal failure with InvalidOperationException, which
    /// is caught and logged here, so nothing propagates to the caller; the helpers have already
    /// recorded status messages.
    /// </summary>
    public void UpdateUpdaterAppFolder()
    {
        string updatesRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\IoT Client\Updates");
        string sourceUpdaterFolder = Path.Combine(updatesRoot, "Updater");
        string targetUpdaterFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Garlario\IoT Client\Updater");

        try
        {
            CreateUpdaterAppFolder(targetUpdaterFolder);
            DeleteUpdaterAppFiles(targetUpdaterFolder);
            bool copyResult = CopyFilesToUpdaterAppFolder(sourceUpdaterFolder, targetUpdaterFolder);

            if (copyResult)
            {
                CompletedUpdaterUpdate(updatesRoot);
            }
        }
        catch (InvalidOperationException e)
        {
            _loggingChannel.LogException(() => e.Message, e);
        }
    }

    public IEnumerable<IPackage> Packages { get; private set; }

    public FileInfo ReleaseNotes { get; private set; }

    /// <summary>
    /// Only existence is checked; the file's content is not validated.
    /// </summary>
    internal bool AreTherePendingUpdates()
    {
        return File.Exists(PendingUpdatesFile);
    }

    /// <summary>
    /// Release notes are moved in every case. With no package named Updater, including when
    /// Packages is empty, the notification and the pending file are removed. Otherwise the pending
    /// file stays on disk with its notification flag cleared, and CompletedUpdaterUpdate deletes it
    /// once the updater has been copied.
    /// </summary>
    internal void CompleteUpdate()
    {
        MoveReleaseNotesFile();

        if (Packages.All(p => p.Name != "Updater")
            && File.Exists(PendingUpdatesFile))
        {
            DeleteNotificationMessage();
            File.Delete(PendingUpdatesFile);
        }
        else
        {
            //if only updater is pending must be silent
            DismissNotifications();
        }
    }

    private void DismissNotifications()
    {
        // The file is round-tripped through UpdateInfo, so only the properties UpdateInfo maps
        // survive the rewrite.
        var info = JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(PendingUpdatesFile));
        info.ShowNotification = false;
        File.WriteAllText(PendingUpdatesFile, JsonConvert.SerializeObject(info));
    }

    internal bool IsReadyForUpdate()
    {
        if (_updater.IsReadyForUpdate())
        {
            return true;
        }

        StatusMessages.Add(new StatusMessage
        {
            Status = "Update Failed",
            Message = "There are locked files, will try again later",
            Id = _notificationMessageId
        });
        return false;
    }

    internal void StopApps()
    {
        _processService.StopAllIoTClientApps();
    }

    internal void StartApps()
    {
        // The program paths are fixed under the 32-bit Program Files folder, independent of Root.
        string processFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        _processService.Start(Path.Combine(processFilesFolder, @"Garlario\IoT Client\ClientApp"), ENTRY_POINT_APP_NAME, true);
        _processService.Start(Path.Combine(processFilesFolder, @"Garlario\IoT Client\TrayAgent"), TRAY_AGENT_APP_NAME, false);
    }

    internal void SaveStatusMessages()
    {
        // The folder is created and the existing file read outside the try block, so errors in
        // those steps reach the caller.
        string folder = Path.Combine(Root, @"Garlario\DataStore\IoT-Client\IoT.Client.ConfigurationManagement\StatusMessageRepository");
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        string filePath = Path.Combine(folder, "StatusMessages.json");
        string data = null;
        if (File.Exists(filePath))
        {
            data = File.ReadAllText(filePath);
        }

        // A missing, empty or whitespace-only file is treated as an empty JSON array, so the first
        // save just writes this run's messages.
        if (string.IsNullOrWhiteSpace(data))
        {
            data = "[]";
        }

        try
        {
            // Existing entries come first and this run's messages are appended; a parse or write
            // failure is logged and none of this run's messages are persisted.
            List<StatusMessage> statusMessages = JsonConvert.DeserializeObject<List<StatusMessage>>(data);

            statusMessages.AddRange(StatusMessages);

            // Written with camel-case property names and indentation, unlike the notification
            // file, which keeps default names.
            File.WriteAllText(
                filePath,
                JsonConvert.SerializeObject(statusMessages, Newtonsoft.Json.Formatting.Indented,
                    new JsonSerializerSettings() { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() })
            );
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => "Cannot update status message repository", e);
        }
    }

    internal bool Backup()
    {
        if (_updater.Backup())
        {
            StatusMessages.Add(new StatusMessage
            {
                Message = "Backup Successfully",
                Status = "Backup Successfully",
                Id = _notificationMessageId
            });
            return true;
        }
        StatusMessages.Add(new StatusMessage
        {
            Message = "Cannot backup",
            Status = "Backup Failed",
            Id = _notificationMessageId
        });
        return false;
    }

    /// <summary>
    /// The Updates folder must exist, otherwise the enumeration throws. The first .html file found
    /// there is copied one level up, overwriting any copy: Updates\notes.html becomes notes.html in
    /// ProgramDataIoTClient. With no .html file the name is null, File.Exists returns false, and
    /// the method returns at the first check.
    /// </summary>
    internal void CopyReleaseNote()
    {
        string updatesFolder = Path.Combine(ProgramDataIoTClient, "Updates");
        string htmlReleaseNote = Directory.EnumerateFiles(updatesFolder).FirstOrDefault(file => file.EndsWith(".html"));

        if (!File.Exists(htmlReleaseNote))
        {
            return;
        }

        DirectoryInfo updatesFolderRoot = new DirectoryInfo(updatesFolder).Parent;

        if (updatesFolderRoot == null)
        {
            return;
        }

        if (htmlReleaseNote != null)
        {
            File.Copy(htmlReleaseNote, Path.Combine(updatesFolderRoot.FullName, new FileInfo(htmlReleaseNote).Name), true);
        }
    }

    /// <summary>
    /// Targets Downloads plus every immediate subfolder of Updates except the one whose name equals
    /// excludedPath; the match is by folder name and is case-sensitive. Loose files directly in
    /// Updates are left alone, and Updates itself must exist, because GetDirectories throws
    /// otherwise.
    /// </summary>
    internal void Cleanup(string excludedPath = "Updater")
    {
        List<string> foldersToCleanup = new List<string>
        {
            Path.Combine(ProgramDataIoTClient, "Downloads")
        };


        foldersToCleanup.AddRange(Directory.GetDirectories(Path.Combine(ProgramDataIoTClient, "Updates"))
            .Where(d => new DirectoryInfo(d).Name != excludedPath));

        foreach (string folder in foldersToCleanup)
        {
            if (!Directory.Exists(folder))
            {
                continue;
            }

            // Files are deleted one by one first so that each failure is logged with its own name.
            // The recursive delete then removes the folder, and a failure on one folder does not
            // stop the rest.
            foreach (string file in Directory.GetFiles(folder))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => "Cannot delete " + file, e);
                }
            }

            try
            {
                Directory.Delete(folder, true);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot delete " + folder, e);
            }
        }
    }

    [ExcludeFromCodeCoverage]
    internal void ShowUpdateFailedNotification()
    {
        var dialogService = new DialogService();
        string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Updates");

        if (File.Exists(Path.Combine(root, "UpdateRequiresReboot")))
        {
            dialogService.ShowMessageBox("Update of Garlario IoT Client failed! The pending update will be discarded.",
                "Update of Garlario IoT Client failed", MessageBoxButton.OK, MessageBoxImage.Error);
            Cleanup("Updater");
            File.Delete(PendingUpdatesFile);
            StatusMessages.Add(new StatusMessage
            {
                Status = "Update Canceled",
                Message = "Update canceled, pending updates has been removed",
                Id = _notificationMessageId
            });

            DeleteNotificationMessage();
            SaveStatusMessages();

            File.Move(Path.Combine(root, "UpdateRequiresReboot"), Path.Combine(root, "CancelUpdate"));
        }
        else
        {
            StatusMessages.Add(new StatusMessage
            {
                Status = "Update Failed",
                Message = "Update failed, will try again after system restarts",
                Id = _notificationMessageId
            });
            // The status is saved and the marker written before the blocking dialog is shown.
            SaveStatusMessages();
            File.WriteAllText(Path.Combine(root, "UpdateRequiresReboot"), "");
            dialogService.ShowMessageBox("Update of Garlario IoT Client failed! Please reboot your system and restart the update.",
                "The update failed, reboot your system", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    internal void DeleteNotificationMessage()
    {
        // A missing file means there is nothing to remove.
        string filePath = Path.Combine(Root, @"Garlario\DataStore\IoT-Client\IoT.Client.ConfigurationManagement\NotificationMessageRepository\NotificationMessages.json");

        if (!File.Exists(filePath))
        {
            return;
        }

        List<NotificationMessage> messages = JsonConvert.DeserializeObject<List<NotificationMessage>>(File.ReadAllText(filePath));

        // Only the first UPDATE_SOFTWARE entry is removed. GetMessageId picks the last matching
        // one, so the two can differ when several exist.
        NotificationMessage updateSoftwareMessage = messages.FirstOrDefault(d => d.Type == "UPDATE_SOFTWARE");

        if (updateSoftwareMessage == null)
        {
            return;
        }

        messages.Remove(updateSoftwareMessage);

        File.WriteAllText(filePath, JsonConvert.SerializeObject(messages, Newtonsoft.Json.Formatting.Indented));
    }


    /// <summary>
    /// Removes all files from the update-folder that contain an integrity check from previous versions that complicated
    /// the installation update.
    /// </summary>
    internal void RemoveBackwardCompatibilityIntegrityCheckFiles()
    {
        // The presence of the netcoreapp3.1 subfolder is the trigger, but the whole Modules folder
        // is then handed to the file processor.
        if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\IoT Client\Updates\Modules\netcoreapp3.1")))
        {
            _fileProcessor.CleanUpFolderFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\IoT Client\Updates\Modules"));
        }
    }


    private string GetMessageId()
    {
        // With no file, the JSON defaults to an empty array, so the id comes out null.
        string messagesFile = Path.Combine(new[] { Root, "Garlario", "DataStore", "IoT-Client", "IoT.Client.ConfigurationManagement", "NotificationMessageRepository", "NotificationMessages.json" });
        string notificationMessages = "[]";
        if (File.Exists(messagesFile))
        {
            notificationMessages = File.ReadAllText(messagesFile);
        }

        var messages = JsonConvert.DeserializeObject<List<NotificationMessage>>(notificationMessages);
        // Picks the last UPDATE_SOFTWARE entry whose payload has a URL key. For example, with [A:
        // UPDATE_SOFTWARE with URL, B: UPDATE_SOFTWARE without URL], the result is A's id.
        return messages.LastOrDefault(d => d.Type == "UPDATE_SOFTWARE" && d.Payload.ContainsKey("URL"))?.Id;
    }

    private void MoveReleaseNotesFile()
    {
        try
        {
            // The destination name is fixed, so each completed update replaces the previous
            // release notes. A null or missing source is skipped inside MoveFile, and exceptions
            // are only logged.
            MoveFile(ReleaseNotesPath, Path.Combine(ProgramDataIoTClient, "ReleaseNotes.html"));
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => "Cannot move package definition file", e);
        }
    }

    /// <summary>
    /// Copy-then-delete with overwrite, so an existing destination is replaced. A missing origin is
    /// a silent no-op, and if the delete fails after the copy, both files remain.
    /// </summary>
    private void MoveFile(string origin, string destination)
    {
        if (!File.Exists(origin))
        {
            return;
        }

        File.Copy(origin, destination, true);
        File.Delete(origin);
        _loggingChannel.Log(() => origin + " moved to " + destination);
    }

    private bool Restore()
    {
        return _updater.Restore();
    }

    private void LoadPackages()
    {
        // With no pending file, Packages is empty and Name, Version, Identifier, Description and
        // ReleaseNotes stay null.
        if (!File.Exists(PendingUpdatesFile))
        {
            Packages = new List<IPackage>();
            return;
        }

        var info = JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(PendingUpdatesFile));
        this.Name = info.Name;
        this.Version = info.Version;
        this.Identifier = info.Identifier;
        this.Description = info.Description;

        Packages = info.Packages;

        ReleaseNotesPath = info.ReleaseNotesFilePath;

        // ReleaseNotes is set only when a path is given and the file is present; ReleaseNotesPath
        // keeps the path either way.
        if (info.ReleaseNotesFilePath != null && File.Exists(ReleaseNotesPath))
        {
            ReleaseNotes = new FileInfo(ReleaseNotesPath);
        }
    }

    /// <summary>
    /// Records a failed status and rethrows as InvalidOperationException so UpdateUpdaterAppFolder
    /// stops before deleting or copying anything.
    /// </summary>
    private void CreateUpdaterAppFolder(string updaterAppFolder)
    {
        if (!Directory.Exists(updaterAppFolder))
        {
            try
            {
                Directory.CreateDirectory(updaterAppFolder);
            }
            catch (Exception ex)
            {
                StatusMessages.Add(new StatusMessage
                {
                    Status = UpdateStatus.Failed.ToString(),
                    ErrorDetails = JsonConvert.SerializeObject(ex),
                    MessageType = MessageType.Log,
                    Message = "Cannot create folder " + updaterAppFolder
                });
                throw new InvalidOperationException("Cannot create folder " + updaterAppFolder, ex);
            }
        }
    }

    /// <summary>
    /// Only top-level files are removed. The first failure stops the loop, leaving the files
    /// already deleted gone, and rethrows for the caller's catch.
    /// </summary>
    private void DeleteUpdaterAppFiles(string updaterAppFolder)
    {
        foreach (string filePath in Directory.GetFiles(updaterAppFolder))
        {
            try
            {
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                StatusMessages.Add(new StatusMessage
                {
                    Status = UpdateStatus.Failed.ToString(),
                    ErrorDetails = JsonConvert.SerializeObject(ex),
                    MessageType = MessageType.Log,
                    Message = "Cannot delete " + filePath
                });
                throw new InvalidOperationException("Cannot delete file " + filePath, ex);
            }
        }
    }

    /// <summary>
    /// A false result from the copy is logged as critical and reported as false. Exceptions are
    /// wrapped as InvalidOperationException so UpdateUpdaterAppFolder's catch handles them.
    /// </summary>
    private bool CopyFilesToUpdaterAppFolder(string sourceUpdaterFolder, string targetUpdaterFolder)
    {
        try
        {
            if (!_fileProcessor.CopyFiles(sourceUpdaterFolder, targetUpdaterFolder))
            {
                _loggingChannel.Log(() => "Cannot update updater app", Severity.Critical);
                StatusMessages.Add(new StatusMessage
                {
                    Status = UpdateStatus.Failed.ToString(),
                    MessageType = MessageType.Log,
                    Message = "Cannot update updater app"
                });
                return false;
            }
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error during copy files to application Updater folder", ex);
        }

        return true;
    }

    /// <summary>
    /// The ready marker holds the package id, which must be read before MoveFile deletes the
    /// marker. The marker is renamed to the completed name and the pending file is removed. The
    /// status is tagged with that package id rather than the notification id, and a missing marker
    /// makes ReadAllText throw, which is wrapped like every failure here.
    /// </summary>
    private void CompletedUpdaterUpdate(string updatesFolder)
    {
        try
        {
            string updateReadyFilename = Path.Combine(updatesFolder, "Updater_ReadyForUpdate.txt");
            string updateCompletedFilename = Path.Combine(updatesFolder, "Updater_UpdateCompleted.txt");
            string packageId = File.ReadAllText(updateReadyFilename);

            MoveFile(updateReadyFilename, updateCompletedFilename);

            if (File.Exists(PendingUpdatesFile))
            {
                File.Delete(PendingUpdatesFile);
            }

            StatusMessages.Add(new StatusMessage
            {
                Status = UpdateStatus.Completed.ToString(),
                MessageType = MessageType.Log,
                Message = "Updater has been updated",
                Id = packageId
            });
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Error marking updater activity as completed", ex);
        }
    }
}
