/*
 * Makes the SHA512 variants of two XML definition files the default ones. IsMatch holds while
 * either _SHA512 file exists. Execute replaces PackageDefinition.xml and then
 * ParserParametersDefinition.xml with their _SHA512 files, each only when that variant exists; the
 * move consumes the variant, so the fix stops matching. Failures surface as a logged and rethrown
 * InvalidOperationException. Undo and both permission hooks do nothing.
 */
using System;
using System.IO;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class Sha512DefinitionFileFix : IVersionFix
    {
        private readonly ILoggingChannel _loggingChannel;

        private static string DefinitionFilesPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Garlario",
                "IoT Client",
                "Configurations");

        private static string PackageDefinitionFile => Path.Combine(DefinitionFilesPath, "PackageDefinition.xml");
        private static string PackageDefinitionSha512File => Path.Combine(DefinitionFilesPath, "PackageDefinition_SHA512.xml");

        private static string ParserParametersDefinitionFile => Path.Combine(DefinitionFilesPath, "ParserParametersDefinition.xml");
        private static string ParserParametersDefinitionSha512File => Path.Combine(DefinitionFilesPath, "ParserParametersDefinition_SHA512.xml");

        public Sha512DefinitionFileFix(ILoggingChannelFactory channelFactory)
        {
            _loggingChannel = channelFactory.CreateChannel(typeof(Sha512DefinitionFileFix));
        }

        public Version FixForVersion => new Version(2, 6, 2, 0);

        public bool Execute()
        {
            try
            {
                // Returns true or throws; false is never returned.
                return MakeSha512DefinitionFilesToDefault();
            }
            catch (InvalidOperationException e)
            {
                _loggingChannel.LogException(() => "Error executing Definition File for Sha512 fix", e);
                throw;
            }
        }

        public bool IsMatch()
        {
            return File.Exists(PackageDefinitionSha512File) ||
                   File.Exists(ParserParametersDefinitionSha512File);
        }

        public void SetPermissionAfterExecute()
        {
        }

        public void SetPermissionAfterUndo()
        {
        }

        /// <summary>
        /// Execute keeps no copy of the replaced default files, so there is nothing here to
        /// restore.
        /// </summary>
        public void Undo()
        {
        }

        private bool MakeSha512DefinitionFilesToDefault()
        {
            try
            {
                if (File.Exists(PackageDefinitionSha512File))
                {
                    // File.Delete does not throw when the default file is missing. The delete is
                    // needed because the two-argument File.Move does not overwrite an existing
                    // file.
                    File.Delete(PackageDefinitionFile);
                    File.Move(PackageDefinitionSha512File, PackageDefinitionFile);

                    _loggingChannel.Log(() => $"Successfully moved {PackageDefinitionSha512File} file to default");
                }

                // The two pairs are handled independently. If this step fails, the package
                // definition has already been replaced and stays replaced.
                if (File.Exists(ParserParametersDefinitionSha512File))
                {
                    File.Delete(ParserParametersDefinitionFile);
                    File.Move(ParserParametersDefinitionSha512File, ParserParametersDefinitionFile);

                    _loggingChannel.Log(() => $"Successfully moved {ParserParametersDefinitionSha512File} file to default");
                }

                return true;
            }
            catch (Exception e)
            {
                // Every failure is wrapped, so Execute can catch only InvalidOperationException.
                throw new InvalidOperationException("Error making Sha512 definition files to default", e);
            }
        }
    }
}
