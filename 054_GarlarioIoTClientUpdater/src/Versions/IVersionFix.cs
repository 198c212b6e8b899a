using System;

namespace Garlario.IoT.Client.Updater.Versions
{
    /// <summary>
    /// A data migration for the version it names; the Updater runs every matching one in version
    /// order and undoes the started ones when one fails.
    /// </summary>
    public interface IVersionFix
    {
        Version FixForVersion { get; }

        bool IsMatch();

        bool Execute();

        void Undo();

        void SetPermissionAfterExecute();

        void SetPermissionAfterUndo();
    }
}
