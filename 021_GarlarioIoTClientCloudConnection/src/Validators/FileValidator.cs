/*
 * After download, checks each message's folder (download path plus resource id) against the
 * manifest's file list in three stages. First the manifest must have no duplicate names. Next, the
 * folder must hold one more file than the manifest lists. Finally, each listed file's SHA-256 must
 * match its recorded hash. The first failing stage supplies the message's result and later stages
 * are skipped; passing all three gives a success result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    internal class FileValidator : IValidator
    {
        private readonly IDownloadPath _downloadPath;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// The downloaded folder holds one file beyond those the manifest lists, which is
        /// subtracted before the counts are compared.
        /// </summary>
        private const int COUNT_OF_MANIFEST_FILE = 1;
        public int Order => 2;

        public ValidationTime ValidationTime => ValidationTime.POST_DOWNLOAD;

        public FileValidator(IDownloadPath downloadPath, ILoggingChannelFactory loggingChannelFactory)
        {
            _downloadPath = downloadPath;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(FileValidator));
        }

        public List<IValidationResult> IsValid(List<InternalMessage> messages)
        {
            List<IValidationResult> results = new List<IValidationResult>();

            foreach (InternalMessage message in messages)
            {
                InternalMessagePayloadBase payload = message.Payload;
                string resourceId = payload.ResourceId;
                List<RemoteDeploymentFile> allManifestFiles = payload.Manifest.Files;

                // Enumeration is recursive, so files in subfolders count too; a missing folder
                // makes EnumerateFiles throw out of IsValid rather than produce a result.
                var allLocalFiles =
                    Directory.EnumerateFiles(Path.Combine(_downloadPath.FolderPath, resourceId), "*", SearchOption.AllDirectories).ToList();

                // Keeps the first entry per name; this list is shorter than the manifest list
                // exactly when names repeat.
                var distinctList = allManifestFiles
                    .GroupBy(x => x.Name)
                    .Select(x => x.First())
                    .ToList();

                var validationResult = CheckForDuplicates(distinctList, allManifestFiles);

                if (validationResult != null)
                {
                    validationResult.RelatedMessage = message;
                    results.Add(validationResult);

                    continue;
                }

                // Example: a manifest listing 3 distinct files requires exactly 4 files under the
                // resource folder.
                var matchingResult = CheckForMatchingCount(distinctList, allLocalFiles);
                if (matchingResult != null)
                {
                    matchingResult.RelatedMessage = message;
                    results.Add(matchingResult);

                    continue;
                }

                // The full list is safe to use here because the duplicate check has already made
                // it equal in size to the distinct list.
                var hashResult = CheckIfAllFilesAvailableAndForHash(allManifestFiles, resourceId);
                if (hashResult != null)
                {
                    hashResult.RelatedMessage = message;
                    results.Add(hashResult);

                    continue;
                }

                _loggingChannel.Log(()=> $"Hash validation finished successfully", Severity.Debug);
                results.Add(new ValidationResult { Valid = true, Message = "File validator finished successfully.", RelatedMessage = message});
            }

            return results;
        }

        /// <summary>
        /// Returns null when every file exists and matches, and null tells IsValid to go on. A
        /// missing or unreadable file raises an exception that is turned into a failure result.
        /// </summary>
        private ValidationResult CheckIfAllFilesAvailableAndForHash(List<RemoteDeploymentFile> allManifestFiles, string messageResourceId)
        {
            foreach (RemoteDeploymentFile file in allManifestFiles)
            {
                try
                {
                    if (!IsValidFile(file, messageResourceId))
                    {
                        _loggingChannel.Log(() => $"Hash validation for file {file.Name} failed!", Severity.Error);
                        return new ValidationResult
                            { Message = "Hash validation for file failed", Valid = false };
                    }
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => $"Exception during validation of file {file.Name}", ex);
                    return new ValidationResult
                    { Exception = ex, Message = "Manifest file not valid.", Valid = false };
                }
            }

            return null;
        }

        private ValidationResult CheckForMatchingCount(List<RemoteDeploymentFile> distinctList, List<string> allLocalFiles)
        {
            if (distinctList.Count != allLocalFiles.Count - COUNT_OF_MANIFEST_FILE)
            {
                _loggingChannel.Log(() => $"Count of files in ddp does not match count of files in manifest!", Severity.Error);
                return new ValidationResult
                    { Message = "Files in ddp not matching with files in manifest.", Valid = false };
            }

            return null;
        }

        private ValidationResult CheckForDuplicates(List<RemoteDeploymentFile> distinctList, List<RemoteDeploymentFile> allManifestFiles)
        {
            if (distinctList.Count != allManifestFiles.Count)
            {
                _loggingChannel.Log(() => $"Manifest file list contains duplicates!", Severity.Error);
                return new ValidationResult
                    { Message = "Manifest file list contains duplicates", Valid = false };
            }
            return null;
        }

        private bool IsValidFile(RemoteDeploymentFile remoteDeploymentFile, string resourceIdOfMessage)
        {
            var actualHashOfFile = CalculateSha256(Path.Combine(_downloadPath.FolderPath, resourceIdOfMessage,
                remoteDeploymentFile.Name));
            // string.Equals is ordinal and case-sensitive, and the computed hash is lowercase hex,
            // so the manifest hash must also be lowercase.
            return !string.IsNullOrWhiteSpace(actualHashOfFile) && actualHashOfFile.Equals(remoteDeploymentFile.Hash);
        }

        private static string CalculateSha256(string filename)
        {
            using (var sha256 = SHA256.Create())
            using (var fileStream = File.OpenRead(filename))
            {
                // Produces 64 lowercase hex characters: the 32-byte digest with BitConverter's
                // hyphens removed.
                return BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
