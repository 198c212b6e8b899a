/*
 * Before download, compares each message's required disk space with the free space on the drive
 * holding the common application data folder, giving one result per message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    internal class DiskSpaceValidator : IValidator
    {
        private const int ORDER_NUMBER = 5;

        public int Order => ORDER_NUMBER;

        public ValidationTime ValidationTime => ValidationTime.PRE_DOWNLOAD;

        public List<IValidationResult> IsValid(List<InternalMessage> messages)
        {
            List<IValidationResult> results = new List<IValidationResult>();

            foreach (InternalMessage message in messages)
            {
                bool hasAvailableSpace = HasAvailableFreeSpace(message.Payload.Manifest.Requirements.DiskSpace);

                IValidationResult result = new ValidationResult { RelatedMessage = message };

                if (hasAvailableSpace)
                {
                    result.Valid = true;
                }
                else
                {
                    result.Valid = false;
                    result.Message = "No available free disc space";
                }

                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Returns false when no drive's name matches the folder's root. Requiring strictly more
        /// space than needed means exactly equal space fails, e.g. 1000 bytes required with 1000
        /// available is invalid.
        /// </summary>
        private static bool HasAvailableFreeSpace(long requiredSpace)
        {
            // The drive of the common application data folder, where packages are downloaded; on
            // Windows the system drive, and Mono has no system directory.
            var systemDrive = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).Root;

            // Drive names are compared case-insensitively, so a root of "c:\" still matches a
            // drive named "C:\".
            var drive = DriveInfo.GetDrives().FirstOrDefault(d =>
                d.Name.Equals(systemDrive.Name, StringComparison.InvariantCultureIgnoreCase));

            return drive != null && drive.AvailableFreeSpace > requiredSpace;
        }
    }
}
