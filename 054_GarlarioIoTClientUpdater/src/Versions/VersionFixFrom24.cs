/*
 * Moves the InstrumentId folder from the IoT.Client.ConfigurationManagement data-store folder into
 * IoT.Client.ConfigurationManagement.Contracts.Models, and moves it back on Undo. IsMatch requires
 * the source to exist and the destination not to, since Directory.Move fails when the destination
 * already exists.
 */
using System;
using System.IO;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class VersionFixFrom24 : VersionFixBase
    {
        public override Version FixForVersion => new Version(2, 1, 2, 0);

        private readonly string _currentVersionPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore",
            "IoT-Client",
            "IoT.Client.ConfigurationManagement",
            "InstrumentId");

        private static readonly string _newVersionRoot = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore",
            "IoT-Client",
            "IoT.Client.ConfigurationManagement.Contracts.Models");

        public string _newVersionPath = Path.Combine(_newVersionRoot, "InstrumentId");

        public override bool IsMatch()
        {
            return Directory.Exists(_currentVersionPath) && !Directory.Exists(_newVersionPath);
        }

        public override bool Execute()
        {
            // Directory.Move needs the destination's parent to exist, so the Models folder is
            // created first.
            if (!Directory.Exists(_newVersionRoot))
            {
                Directory.CreateDirectory(_newVersionRoot);
            }

            Directory.Move(_currentVersionPath, _newVersionPath);

            return true;
        }

        public override void Undo()
        {
            // No exceptions are caught here, so a failed move reaches the caller.
            Directory.Move(_newVersionPath, _currentVersionPath);

            if (Directory.Exists(_newVersionRoot) && Directory.GetFileSystemEntries(_newVersionRoot).Length == 0)
            {
                // Deletes the Models folder only when nothing else is stored there.
                Directory.Delete(_newVersionRoot, false);
            }
        }

        public override void SetPermissionAfterExecute()
        {
            // The root is included because Execute may have just created it.
            SetAccessControl(_newVersionRoot);
            SetAccessControl(_newVersionPath);
        }

        public override void SetPermissionAfterUndo()
        {
            // Only the moved-back folder is set; Undo has already removed the root if it ended up
            // empty.
            SetAccessControl(_currentVersionPath);
        }
    }
}
