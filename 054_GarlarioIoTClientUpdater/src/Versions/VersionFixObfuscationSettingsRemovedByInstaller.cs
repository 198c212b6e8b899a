/*
 * Restores a settings file from the DataStore_Backup tree into the matching DataStore path when
 * the target is missing. Execute creates the two target folders as needed and records in three
 * flags which of the file and folders were already there. Undo reads those flags to delete only
 * what Execute created, so it must run on the same instance after Execute.
 * SetPermissionAfterExecute grants access on the file and both folders.
 */
using System;
using System.IO;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class VersionFixObfuscationSettingsRemovedByInstaller : VersionFixBase
    {
        private readonly string _obfuscationSettingsBackup = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore_Backup",
            "IoT-Client",
            "IoT.Client.Parser.Contracts",
            "IObfuscationConfiguration",
            "IObfuscationConfiguration");

        private readonly string _obfuscationSettingsTarget = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore",
            "IoT-Client",
            "IoT.Client.Parser.Contracts",
            "IObfuscationConfiguration",
            "IObfuscationConfiguration");

        private readonly string _parserContractsFolderTarget = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore",
            "IoT-Client",
            "IoT.Client.Parser.Contracts");

        private readonly string _obfuscationFolderTarget = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore",
            "IoT-Client",
            "IoT.Client.Parser.Contracts",
            "IObfuscationConfiguration");

        /// <summary>
        /// All three start false and are set only by Execute. False means Execute created the item,
        /// so Undo deletes it.
        /// </summary>
        private bool _targetFileExisted;
        private bool _targetParserContractsFolderExisted;
        private bool _targetObfuscationFolderExisted;

        public override Version FixForVersion => new Version(2, 1, 3, 0);

        public override bool IsMatch()
        {
            // Only the backup's presence is checked; Execute decides whether the target actually
            // needs it.
            return File.Exists(_obfuscationSettingsBackup);
        }

        public override bool Execute()
        {
            // Example: backup present, Parser.Contracts folder present, inner folder absent. The
            // inner folder is created and the file is copied, leaving the flags as file false,
            // outer true, inner false, so Undo removes only the file and the inner folder.
            if (!File.Exists(_obfuscationSettingsTarget))
            {
                if (!Directory.Exists(_parserContractsFolderTarget))
                {
                    Directory.CreateDirectory(_parserContractsFolderTarget);
                }
                else
                {
                    _targetParserContractsFolderExisted = true;
                }

                if (!Directory.Exists(_obfuscationFolderTarget))
                {
                    Directory.CreateDirectory(_obfuscationFolderTarget);
                }
                else
                {
                    _targetObfuscationFolderExisted = true;
                }

                // No overwrite flag is needed because the target was just found missing.
                File.Copy(_obfuscationSettingsBackup, _obfuscationSettingsTarget);
            }
            else
            {
                // An existing target is kept as is; it is never replaced by the backup. Its folders
                // exist too, so Undo leaves all three.
                _targetFileExisted = true;
                _targetParserContractsFolderExisted = true;
                _targetObfuscationFolderExisted = true;
            }

            return true;
        }

        public override void Undo()
        {
            if (!_targetFileExisted)
            {
                // Deletion runs from the file to the inner folder to the Parser.Contracts folder,
                // because Directory.Delete without recursion needs each folder to be empty.
                File.Delete(_obfuscationSettingsTarget);
            }

            if (!_targetObfuscationFolderExisted)
            {
                Directory.Delete(_obfuscationFolderTarget);
            }

            if (!_targetParserContractsFolderExisted)
            {
                Directory.Delete(_parserContractsFolderTarget);
            }
        }

        public override void SetPermissionAfterExecute()
        {
            // These calls run even when the target file existed before Execute, so its permissions
            // and those of its folders change too.
            SetAccessControl(_obfuscationSettingsTarget);
            SetAccessControl(_obfuscationFolderTarget);
            SetAccessControl(_parserContractsFolderTarget);
        }
    }
}
