/*
 * Settable implementation of IUpdateInfo whose release notes path is computed on each read rather
 * than stored, and whose notification flag defaults to true.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Garlario.IoT.Client.Updater.Contracts
{
    public class UpdateInfo : IUpdateInfo
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string Identifier { get; set; }

        public string ReleaseNotesFilePath
        {
            get 
            {
                // The path is fixed under the machine-wide application data folder and ignores
                // Name, Version and Identifier.
                var fullFilePath = Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData),
                    @"Garlario",
                    @"IoT Client",
                    @"Updates",
                    @"ReleaseNotes.html");

                // Callers get null rather than a path when no notes file exists at that moment.
                if (!File.Exists(fullFilePath))
                {
                    return null;
                }

                return fullFilePath;
            }
        }

        public string Description { get; set; }

        public bool ShowNotification { get; set; } = true;

        public IEnumerable<Package> Packages { get; set; }
    }
}
