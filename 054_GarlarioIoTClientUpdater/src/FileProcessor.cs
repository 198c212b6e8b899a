using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater
{
    /// <summary>
    ///     For manipulating files for the IoT Client
    /// </summary>
    public class FileProcessor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="loggingChannelFactory">Logger</param>
        public FileProcessor(ILoggingChannelFactory loggingChannelFactory)
        {
            _processService = new ProcessService(loggingChannelFactory);
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(FileProcessor));
        }

        /// <summary>
        ///     Number of retries upon file locking check
        /// </summary>
        protected int RetryCheck { get; set; } = 10;

        #region internals

        /// <summary>
        /// Cleaning up a folder
        /// </summary>
        /// <param name="targetFolder">Target folder</param>
        /// <param name="deleteItSelf">Is the folder only being cleaned or deleted too</param>
        /// <returns>Cleaning success</returns>
        internal bool CleanUpFolder(string targetFolder, bool deleteItSelf = false)
        {
            // A missing folder counts as already clean, so callers get true.
            if (!Directory.Exists(targetFolder))
            {
                return true;
            }

            // One failed file does not stop the loop; the remaining files are still tried and the
            // result turns false.
            var success = true;
            string[] files = Directory.GetFiles(targetFolder);
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Cannot delete {file}", e);
                    success = false;
                }
            }

            foreach (string folder in Directory.GetDirectories(targetFolder))
            {
                // Subfolder results are not folded into success, so a failure below only shows in
                // the log.
                CleanUpFolder(folder, true);
            }


            // With deleteItSelf false the top folder stays in place, while its subfolders are
            // still removed.
            if (!deleteItSelf)
            {
                return success;
            }

            try
            {
                // Recursive delete catches anything the per-file pass left behind.
                Directory.Delete(targetFolder, true);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => $"Cannot delete {targetFolder}", e);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Deletes all files in a folder
        /// </summary>
        /// <param name="targetFolder">Target folder</param>
        /// <returns>Successful deletion</returns>
        /// <exception cref="InvalidOperationException">In case deletion goes wrong</exception>
        internal bool CleanUpFolderFiles(string targetFolder)
        {
            if (!Directory.Exists(targetFolder))
            {
                return true;
            }

            // Unlike CleanUpFolder, subfolders are untouched and the first failure throws instead
            // of returning false.
            foreach (string file in Directory.GetFiles(targetFolder))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Cannot clean files for folder {targetFolder}", e);
                    throw new InvalidOperationException(e.Message, e);
                }
            }

            return true;
        }

        /// <summary>
        /// Copy one folder from source to target.
        /// </summary>
        /// <param name="sourcePath">Source folder</param>
        /// <param name="targetPath">Target folder</param>
        /// <param name="overwrite">Overwrite existing files</param>
        /// <param name="continueOnError">Continue after error</param>
        /// <returns>Successful copy</returns>
        internal bool CopyFiles(string sourcePath, string targetPath, bool overwrite = true, bool continueOnError = false)
        {
            //check targetPath
            if (!Directory.Exists(targetPath))
            {
                // CreateDirectory also builds any missing parent folders.
                Directory.CreateDirectory(targetPath);
            }

            // With continueOnError set, the copy goes on after a failure but the result turns false.
            var success = true;

            //copy files
            foreach (var file in Directory.GetFiles(sourcePath).Select(e => new FileInfo(e)))
            {
                try
                {
                    File.Copy(file.FullName, Path.Combine(targetPath, file.Name), overwrite);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => "Cannot copy file", e);
                    // With continueOnError false, files copied before the failure stay in the
                    // target.
                    if (!continueOnError)
                    {
                        return false;
                    }

                    success = false;
                }
            }

            //copy subfolders
            foreach (var folder in Directory.GetDirectories(sourcePath).Select(d => new DirectoryInfo(d)))
            {
                // Subfolders are copied with the default overwrite true and continueOnError false,
                // so the caller's flags apply only to the top level; a failed subfolder makes the
                // result false and ends the copy unless continueOnError is set.
                if (!CopyFiles(folder.FullName, Path.Combine(targetPath, folder.Name)))
                {
                    if (!continueOnError)
                    {
                        return false;
                    }

                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Returns true in case of locked files
        /// </summary>
        /// <param name="files">List of file paths</param>
        internal virtual bool HasLockedFile(IReadOnlyCollection<string> files)
        {
            // Waits up to RetryCheck rounds; at the default of 10 with a 3 s sleep, that is about
            // 30 s plus the stop calls.
            for (var i = 0; i < RetryCheck; i++)
            {
                if (files.All(f => !IsFileLocked(f)))
                {
                    return false;
                }

                Console.Write(i == 0 ? "Updater is waiting for shutdown of Client" : ".");

                // Each round tries to kill the client apps again, since a file may still be held
                // by a process that started meanwhile.
                _processService.StopAllIoTClientApps();
                Thread.Sleep(3000);
            }

            // Ends the line of progress dots before the caller writes more output.
            Console.WriteLine();
            return true;
        }
        #endregion

        #region privates

        private readonly ILoggingChannel _loggingChannel;
        private readonly ProcessService _processService;

        /// <summary>
        /// Checks if a file is locked or in use
        /// </summary>
        /// <param name="filePath">Path to file</param>
        /// <returns>true if file is locked or in use</returns>
        private bool IsFileLocked(string filePath)
        {
            var locked = false;
            try
            {
                // OpenOrCreate creates a file that does not exist, so a missing path is reported
                // as unlocked but leaves an empty file behind.
                var fs = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                fs.Dispose();
            }
            catch (Exception e)
            {
                // Any failure, including missing rights or a bad path, is treated as locked.
                _loggingChannel.LogException(() => $"Cannot delete file {filePath}", e);
                locked = true;
            }

            return locked;
        }


        #endregion
    }
}
