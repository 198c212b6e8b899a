/*
 * Base for version fixes. Subclasses must supply IsMatch and Execute, inherit no-op Undo and
 * permission hooks, and can call SetAccessControl to grant access after moving files.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal abstract class VersionFixBase : IVersionFix
    {
        /// <summary>
        /// Has no setter, so it is null unless a subclass overrides it.
        /// </summary>
        public virtual Version FixForVersion { get; }
        public abstract bool IsMatch();

        public abstract bool Execute();

        public virtual void Undo()
        {
        }

        public virtual void SetPermissionAfterExecute()
        {
        }

        public virtual void SetPermissionAfterUndo()
        {
        }

        public void SetAccessControl(string fullPathOfFile)
        {
            var directoryInfo = new DirectoryInfo(fullPathOfFile);
            var directorySecurity = directoryInfo.GetAccessControl();
            // Keeps the existing rules and adds an allow rule giving Authenticated Users full
            // control. NoPropagateInherit limits inheritance to child folders and files one level
            // down.
            directorySecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow));
            directoryInfo.SetAccessControl(directorySecurity);
        }
    }
}
