/*
 * Deletes, on a separate thread of below-normal priority, each direct subfolder of the system temp
 * folder that itself holds a subfolder named exactly "IoTClient". Scheduling returns at once. The
 * thread first gathers the matching folders and then deletes each one with everything inside it.
 * When inspecting or deleting a single folder fails, the error is logged and the remaining folders
 * are still handled. A failure to list the temp folder itself ends the pass, and the completion
 * message is logged in either case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser
{
    internal class OldTemporaryLogFileRemover : IOldTemporaryLogFileRemover
    {
        private readonly ILoggingChannel _loggingChannel;

        public OldTemporaryLogFileRemover(ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(OldTemporaryLogFileRemover));
        }

        public void ScheduleDeletionOfOldTemporaryLogFiles()
        {
            // IsBackground is left at its default of false, so a pass still running can keep the
            // process alive until it finishes.
            var deletionThread = new Thread(FindAndDeleteOldTemporaryLogFiles) { Priority = ThreadPriority.BelowNormal };
            deletionThread.Start();
        }

        private void FindAndDeleteOldTemporaryLogFiles()
        {
            try
            {
                var iotClientTempFolders = FindAbandonedDirectories();
                DeleteAbandonedDirectories(iotClientTempFolders);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Deletion of abandoned log file copies failed", e);
            }

            // This is reached after the catch as well, so "completed" does not mean every folder
            // was removed.
            _loggingChannel.Log(() => "Deletion of abandoned log files completed.", Severity.Info);
        }

        private void DeleteAbandonedDirectories(IReadOnlyList<string> iotClientTempFolders)
        {
            foreach (var iotClientTempFolder in iotClientTempFolders)
            {
                _loggingChannel.Log(() => "Deleting folder " + iotClientTempFolder, Severity.Info);
                try
                {

                    // The recursive flag removes the folder's contents too; a file in use makes
                    // this throw, and only this folder is skipped.
                    Directory.Delete(iotClientTempFolder, true);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Deletion of log folder {iotClientTempFolder} failed.", e);
                }
            }
        }

        private IReadOnlyList<string> FindAbandonedDirectories()
        {
            var tempDirectory = Path.GetTempPath();
            _loggingChannel.Log(() => "Start searching for abandoned log file copies in " + tempDirectory, Severity.Info);
            var abandonedFolders = new List<DirectoryInfo>();
            var directories = Directory.GetDirectories(tempDirectory).Select(d => new DirectoryInfo(d));
            foreach (var directory in directories)
            {
                try
                {
                    // string.Equals compares ordinally and by case, so a folder named "iotclient"
                    // does not match; only direct children are checked. GetDirectories can throw
                    // on a folder that cannot be read, which the catch below logs.
                    var iotClientFolderNotFound = !directory.GetDirectories().Any(e => e.Name.Equals("IoTClient"));
                    if (iotClientFolderNotFound)
                    {
                        continue;
                    }

                    abandonedFolders.Add(directory);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => "Exception thrown during searching : " + directory.FullName, e);
                }
            }

            _loggingChannel.Log(() => $"Found {abandonedFolders.Count} abandoned log file copy folders", Severity.Info);
            // Full paths are returned so the deletion step does not depend on the current
            // directory.
            return abandonedFolders.Select(element => element.FullName).ToList();
        }
    }
}
