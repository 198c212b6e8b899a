/*
 * Lets tests use fixed machine-wide paths without losing what was there. The constructor renames
 * each existing file or folder to the path plus a per-instance suffix. Dispose deletes whatever
 * the test created at each path and renames the backup back. A path that did not exist at
 * construction is only cleared at Dispose. The suffix lives only in this instance, so the same
 * object must do both steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Garlario.IoT.Client.CloudConnection.Tests
{
    /// <summary>
    /// Moves the files and folders a test uses at fixed places under %ProgramData% aside; Dispose
    /// deletes what the test left there and puts the originals back.
    /// </summary>
    internal sealed class PathsSetAside : IDisposable
    {
        /// <summary>
        /// With a new suffix per instance, such as ".tests-" followed by 32 hex digits, two
        /// instances backing up the same path get different names.
        /// </summary>
        private readonly string _backupSuffix = ".tests-" + Guid.NewGuid().ToString("N");
        private readonly List<string> _paths;

        public PathsSetAside(IEnumerable<string> paths)
        {
            // The paths are copied once, so Dispose walks exactly the paths the constructor
            // handled.
            _paths = paths.ToList();
            foreach (var path in _paths)
            {
                if (Directory.Exists(path))
                {
                    Directory.Move(path, path + _backupSuffix);
                }
                else if (File.Exists(path))
                {
                    File.Move(path, path + _backupSuffix);
                }
            }
        }

        public void Dispose()
        {
            foreach (var path in _paths)
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                else if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // This runs after the delete above. Directory.Move and File.Move fail when the
                // target still exists, so the test's copy must be gone first.
                if (Directory.Exists(path + _backupSuffix))
                {
                    Directory.Move(path + _backupSuffix, path);
                }
                else if (File.Exists(path + _backupSuffix))
                {
                    File.Move(path + _backupSuffix, path);
                }
            }
        }
    }
}
