/*
 * Updates the installed client packages from staged folders under the root folder, keeps a backup
 * so the update can be reversed, and runs version-specific data fixes. IsReadyForUpdate checks for
 * locked files. Backup zips the Configurations folder and copies each package's install folder
 * into Backups. Update replaces every package except "Updater" from Updates, moves definition XML
 * files into Configurations, and applies the version fixes in version order, undoing them on
 * failure. It then leaves a marker file so the "Updater" package is replaced separately. Restore
 * reads back what Backup wrote: the configuration zip and the per-package copies under Backups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Updater.Contracts;
using Garlario.IoT.Client.Updater.Versions;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater
{
    // ReSharper disable once InconsistentNaming
    public class Updater : IUpdater
    {
        private readonly FileProcessor _fileProcessor;
        private readonly string _notificationMessageId;
        private readonly IZipFileUtility _zipFileUtility;
        private readonly string _rootFolder;
        private readonly ILoggingChannelFactory _loggingChannelFactory;
        private readonly IEnumerable<IPackage> _packages;
        private readonly ILoggingChannel _loggingChannel;
        private readonly InstanceFactory _instanceFactory;
        /// <summary>
        /// Limits handed to ExtractSafely when the configuration archive is unpacked during
        /// Restore.
        /// </summary>
        private const int MAX_ALLOWED_COMPRESSION_RATIO = 10;
        private const int MAX_ALLOWED_ARCHIVE_ENTRIES = 1000;

        /// <summary>
        /// Backups, Updates and Configurations are all rebuilt from _rootFolder on each access.
        /// </summary>
        private string BackupFolder => Path.Combine(_rootFolder, "Backups");

        private string UpdatesFolder => Path.Combine(_rootFolder, "Updates");

        private string ConfigurationFolder => Path.Combine(_rootFolder, "Configurations");

        public Updater(string rootFolder, ILoggingChannelFactory loggingChannelFactory, IEnumerable<IPackage> packages, FileProcessor fileProcessor, string notificationMessageId, IZipFileUtility zipFileUtility)
        {
            _rootFolder = rootFolder;
            _loggingChannelFactory = loggingChannelFactory;
            _packages = packages;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(Updater));
            _fileProcessor = fileProcessor;
            _notificationMessageId = notificationMessageId;
            _zipFileUtility = zipFileUtility;
            _instanceFactory = InstanceFactory.Instance();
        }

        /// <summary>
        /// Sets only the instance factory and the logging fields; the root folder, packages, file
        /// processor, notification id and zip utility keep their default null values.
        /// </summary>
        public Updater()
        {
            _instanceFactory = InstanceFactory.Instance();
            _loggingChannelFactory = _instanceFactory.Get<ILoggingChannelFactory>();
            _loggingChannel = _loggingChannelFactory.CreateChannel(typeof(Updater));
        }

        public bool IsReadyForUpdate()
        {
            // The "Updater" package is left out here, because its files are not replaced by
            // Update.
            foreach (var package in _packages.Where(d => d.Name != "Updater"))
            {
                var folderToCheck = GetInstallPath(package);
                // A package that is not installed yet has nothing to lock, so it does not block
                // the update.
                if (!Directory.Exists(folderToCheck))
                {
                    continue;
                }
                // Only files directly in the install folder are checked, not files in subfolders.
                var files = Directory.GetFiles(folderToCheck).ToList();

                if (_fileProcessor.HasLockedFile(files))
                {
                    return false;
                }
            }
            // Reached only when no package folder has a locked file; the configuration files are
            // checked last.
            return ConfigurationsIsReadyForUpdate();
        }

        /// <summary>
        /// Copy all system files to backup folder
        /// </summary>
        public bool Backup()
        {
            // create backup directory if not exist
            if (!Directory.Exists(BackupFolder))
            {
                Directory.CreateDirectory(BackupFolder);
            }

            // The configuration zip is written first; if it fails, no package folder is copied and
            // false is returned.
            if (!BackupConfigurations())
            {
                return false;
            }

            // Unlike Update, this loop includes the "Updater" package, so its files are backed up
            // too.
            foreach (var package in _packages)
            {
                var installPath = GetInstallPath(package);
                // Packages without an install folder are skipped and get no subfolder under
                // Backups.
                if (Directory.Exists(installPath))
                {
                    var backupTargetFolder = Path.Combine(BackupFolder, package.Name);

                    if (!Directory.Exists(backupTargetFolder))
                    {
                        Directory.CreateDirectory(backupTargetFolder);
                    }

                    // Emptying the target first keeps files left over from an older backup out of
                    // this one.
                    if (!_fileProcessor.CleanUpFolder(backupTargetFolder))
                    {
                        return false;
                    }
                    if (!_fileProcessor.CopyFiles(installPath, backupTargetFolder,true))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// 1. update all packages
        /// 2. tell update to update updater
        /// 3. signal that all packages has been updated
        /// </summary>
        /// <returns>if it is a success update</returns>
        public bool Update()
        {
            // With no packages, true is returned at once, and neither the definition files nor the
            // version fixes are touched.
            if (!_packages.Any())
            {
                return true;
            }

            foreach (var package in _packages.Where(d => d.Name != "Updater"))
            {
                // Each package must have a staged folder Updates/<Name>, for example Updates/Core
                // for a package named "Core".
                var updateFolder = Path.Combine(UpdatesFolder, package.Name);

                if (!Directory.Exists(updateFolder))
                {

                    // A missing staged folder stops the update at once; packages replaced earlier
                    // in this loop stay replaced.
                    return false;
                }

                var targetFolder = GetInstallPath(package);


                // The install folder is emptied before the copy, so files absent from the new
                // version do not survive.
                if (!_fileProcessor.CleanUpFolder(targetFolder))
                {
                    return false;
                }
                if (_fileProcessor.CopyFiles(updateFolder, targetFolder, true))
                {
                    var massage = string.Concat(package.Name, " has been updated");
                    _loggingChannel.Log(() => massage);
                    Console.WriteLine(massage);
                }
                else
                {
                    var message = string.Concat(package.Name, " update failed");
                    _loggingChannel.Log(() => message, Severity.Error);
                    Console.WriteLine(message);
                    // Waits three seconds before returning false after a failed copy.
                    Thread.Sleep(3000);
                    return false;
                }
            }

            // Runs only after every non-Updater package has been copied. Move failures are logged
            // inside and do not stop the fixes below.
            UpdateDefinitionFiles();

            if (!ApplyVersionFixes())
            {
                return false;
            }
            
            // With packages "Core" and "Updater", Core is copied above and Updater is only
            // scheduled here through the marker file.
            return ScheduleUpdaterToUpdate(_packages.FirstOrDefault(d => d.Name == "Updater"));
        }
        internal bool ApplyVersionFixes()
        {
            // Every registered IVersionFix is returned, and each one decides for itself through
            // IsMatch whether it applies.
            var versionFixes = _instanceFactory.GetAll<IVersionFix>();
            var startedVersionFixes = new List<IVersionFix>();
            try
            {
                _loggingChannel.Log(() => $"There are {versionFixes.Count()} version fixes");
                foreach (var fix in versionFixes.OrderBy(x => x.FixForVersion)) // start all fixes which are necessary between this versions
                {
                    if (fix.IsMatch())
                    {
                        _loggingChannel.Log(() => $"Executing the version fix: {fix}");
                        Console.WriteLine($"Executing the version fix :{fix}");
                        // The fix is recorded before Execute so a fix that throws halfway is still
                        // undone. A false result from Execute counts as failure like an exception.
                        startedVersionFixes.Add(fix);
                        if (!fix.Execute())
                        {
                            throw new InvalidOperationException($"Version fix {fix} failed");
                        }
                        fix.SetPermissionAfterExecute();
                        _loggingChannel.Log(() => $"Version fix: {fix} completed");
                    }
                    else
                    {
                        _loggingChannel.Log(() => $"Version fix: {fix} did not match.");
                    }
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Failed to executing the version fix");
                _loggingChannel.LogException(() => "Cannot fix the version",exp );

                UndoAppliedVersionFixes(startedVersionFixes);

                return false;
            }

            return true;
        }
        private void UndoAppliedVersionFixes(IEnumerable<IVersionFix> startedVersionFixes)
        {
            // Undoes in reverse start order, so the latest change is removed first.
            foreach (var fix in startedVersionFixes.Reverse())
            {
                // Each undo has its own try, so one failing undo does not stop the earlier fixes
                // from being undone.
                try
                {
                    fix.Undo();
                    fix.SetPermissionAfterUndo();
                    _loggingChannel.Log(() => "Undo the version fix of fix");
                }
                catch (Exception exception)
                {
                    _loggingChannel.LogException(() => "Cannot undo failed fix", exception);
                }
            }
        }
        public bool Restore()
        {
            var processService = new ProcessService(_loggingChannelFactory);
            // The client applications are stopped before any files are deleted or overwritten.
            processService.StopAllIoTClientApps();

            // If the configurations cannot be restored, no package folder is touched.
            if (!RestoreConfigurations())
            {
                return false;
            }

            var restored = true;
            // Contains is used here rather than equality, so a package named, for example,
            // "UpdaterTools" is also skipped.
            foreach (var package in _packages.Where(d => !d.Name.Contains("Updater")))
            {
                var targetFolder = GetInstallPath(package);

                if (!Directory.Exists(targetFolder))
                {
                    Directory.CreateDirectory(targetFolder);
                }

                // Reads the copy that Backup made under Backups/<Name>.
                var backupFolder = Path.Combine(BackupFolder,package.Name);
                // A failed cleanup or copy does not stop the other packages, but Restore then
                // returns false.
                if (!_fileProcessor.CleanUpFolder(targetFolder))
                {
                    restored = false;
                }
                if (_fileProcessor.CopyFiles(backupFolder, targetFolder, true,true))
                {
                    _loggingChannel.Log(() => package.Name + " restored", Severity.Warning);
                }
                else
                {
                    _loggingChannel.Log(() => "Update cannot undo", Severity.Error);
                    restored = false;
                }

            }
            return restored;
        }

        private bool ConfigurationsIsReadyForUpdate()
        {
            if (!Directory.Exists(ConfigurationFolder))
            {
                return true;
            }

            // Returns true when the folder is missing or none of its top-level files is locked.
            var fileNames = Directory.GetFiles(ConfigurationFolder);
            return !_fileProcessor.HasLockedFile(fileNames);
        }

        private bool BackupConfigurations()
        {
            // With no Configurations folder there is nothing to zip, and Backup carries on.
            if (!Directory.Exists(ConfigurationFolder))
            {
                return true;
            }

            try
            {
                var backupFile = Path.Combine(BackupFolder, "Configurations.zip");

                // ZipFile.CreateFromDirectory throws when the target file already exists, so an
                // old zip is removed first.
                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }

                ZipFile.CreateFromDirectory(ConfigurationFolder, backupFile);

                return true;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot backup configurations folder", e);
                return false;
            }
        }

        private bool RestoreConfigurations()
        {
            try
            {
                // The folder is deleted and recreated so that only the files from the archive
                // remain after extraction.
                if (Directory.Exists(ConfigurationFolder))
                {
                    Directory.Delete(ConfigurationFolder, true);
                }

                Directory.CreateDirectory(ConfigurationFolder);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Exception during creation of Configurations folder.", e);
                return false;
            }

            // The zip is the one written by BackupConfigurations, and the limits above are passed
            // to its extraction.
            var zipFile = Path.Combine(BackupFolder,"Configurations.zip");
            return _zipFileUtility.ExtractSafely(zipFile, ConfigurationFolder, MAX_ALLOWED_COMPRESSION_RATIO,
                MAX_ALLOWED_ARCHIVE_ENTRIES);
        }

        private static string GetInstallPath(IPackage package)
        {
            string rootPath;
            switch (package.TargetPathType)
            {
                case TargetPathType.ProgramFiles:
                    // On a 32-bit OS ProgramFilesX86 comes back as an empty string, so
                    // ProgramFiles is used instead.
                    rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    if (rootPath == string.Empty)
                    {
                        rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);//32bit os
                    }
                    break;
                case TargetPathType.ProgramData:
                    rootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    break;
                case TargetPathType.SystemDrive:
                    // Takes only the root of the system folder; for example "C:\Windows\System32"
                    // gives "C:\".
                    rootPath = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
                    break;
                default:
                    // Any other TargetPathType value throws instead of giving a path.
                    throw new ArgumentOutOfRangeException($"TargetPathType \"{package.TargetPathType}\" is invalid.");
            }

            // The root is followed by each InstallPath segment; for example, ProgramData with
            // segments "Garlario" and "Client" gives "C:\ProgramData\Garlario\Client".
            var paths = new List<string>() { rootPath };
            paths.AddRange(package.InstallPath);
            return Path.Combine(paths.ToArray());
        }


        private bool ScheduleUpdaterToUpdate(IPackage updater)
        {
            // True is returned with nothing written when there is no "Updater" package or no
            // staged Updates/Updater folder.
            if (updater == null || !Directory.Exists(Path.Combine(UpdatesFolder, "Updater")))
            {
                return true;
            }
            // An existing marker file is kept as it is and not rewritten with the new notification
            // id.
            if (File.Exists(Path.Combine(UpdatesFolder, "Updater_ReadyForUpdate.txt")))
            {
                return true;
            }
            try
            {
                // The marker file holds the notification message id.
                File.WriteAllText(Path.Combine(UpdatesFolder, "Updater_ReadyForUpdate.txt"), _notificationMessageId);
                return true;
            }
            catch (Exception exception)
            {
                _loggingChannel.LogException(() => "Cannot schedule updater to update", exception);
                return false;
            }
        }

        private void UpdateDefinitionFiles()
        {
            // Both groups of definition files are moved from Updates into Configurations, package
            // definitions first.
            try
            {
                MoveDefinitionFiles(Directory.GetFiles(Path.Combine(_rootFolder, "Updates"), "PackageDefinition*.xml").ToList(), ConfigurationFolder);
                MoveDefinitionFiles(Directory.GetFiles(Path.Combine(_rootFolder, "Updates"), "ParserParametersDefinition*.xml").ToList(), ConfigurationFolder);
            }
            catch (InvalidOperationException moveException)
            {
                _loggingChannel.LogException(() => "Cannot move package definition file", moveException);
            }
        }

        private void MoveDefinitionFiles(ICollection<string> files, string destinationPath)
        {
            // An empty match is logged as an error but not thrown, so the other group is still
            // moved.
            if (files.Count < 1)
            {
                _loggingChannel.Log(() => "Missing Package/Parser parameters definition file", Severity.Error);
                return;
            }
            try
            {

                // Creates ConfigurationFolder, which both calls pass in as destinationPath.
                if (!Directory.Exists(ConfigurationFolder))
                {
                    Directory.CreateDirectory(ConfigurationFolder);
                }

                foreach (var file in files)
                {
                    var fileInfo = new FileInfo(file);
                    // File.Move fails when the target exists, so any older copy is deleted first;
                    // File.Delete does nothing when the file is missing.
                    File.Delete(Path.Combine(destinationPath, fileInfo.Name));
                    File.Move(fileInfo.FullName, Path.Combine(destinationPath, fileInfo.Name));

                    _loggingChannel.Log(() => "Successfully moved " + fileInfo.Name + " file.");
                }
            }
            catch (Exception exception)
            {
                _loggingChannel.LogException(() => "Error moving definitions files to " + destinationPath + " folder", exception);
                throw new InvalidOperationException("Error moving definitions files to " + destinationPath + " folder");
            }
        }

    }
}
