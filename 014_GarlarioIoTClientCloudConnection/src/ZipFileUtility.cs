/*
 * Extracts a ZIP archive into a directory only after it passes checks against zip bombs and path
 * traversal, using limits from the settings repository. ExtractSafely validates its arguments,
 * opens the archive and runs ExecutePreUnzipValidations, which checks free disk space, entry
 * count, per-entry compression ratio and total uncompressed size. It then runs
 * ExtractArchiveEntries, which refuses any entry that resolves outside the destination. A failed
 * check logs and returns false, while an unexpected exception is logged and rethrown. The ratio
 * check decompresses every entry once to measure it, so extraction reads the archive a second
 * time.
 */
using System;
using System.IO;
using System.IO.Compression;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    [ImplementsDIType(typeof(IZipFileUtility))]
    public class ZipFileUtility : IZipFileUtility
    {
        private readonly IDriveInfoFactory _driveInfoFactory;
        private readonly ILoggingChannel _loggingChannel;
        private readonly IZipFileSettings _settingsFileData;

        public ZipFileUtility(
            ILoggingChannelFactory loggingChannelFactory,
            IZipFileSettingsRepository settingsRepository,
            IDriveInfoFactory driveInfoFactory)
        {
            _driveInfoFactory = driveInfoFactory;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ZipFileUtility));
            _settingsFileData = settingsRepository.Data;
        }

        public bool ExtractSafely(
            string fullPathOfArchiveToExtract,
            string fullPathOfDestinationDirectory,
            double maxCompressionRatio,
            double maxArchiveEntries)
        {
            if (string.IsNullOrWhiteSpace(fullPathOfArchiveToExtract))
            {
                _loggingChannel.Log(() => "Full path to given archive is null or empty.", Severity.Error);
                return false;
            }

            if (string.IsNullOrWhiteSpace(fullPathOfDestinationDirectory))
            {
                _loggingChannel.Log(() => "Full path of destination directory is null or empty.", Severity.Error);
                return false;
            }

            if (maxCompressionRatio <= 0)
            {
                _loggingChannel.Log(() => "Given compression ratio is invalid.", Severity.Error);
                return false;
            }

            // The caller's limits can only loosen the configured ones. A ratio below the threshold
            // is raised to it, so passing 5 with the default of 10 checks against 10. The same
            // applies to the entry count below.
            if (maxCompressionRatio < _settingsFileData.CompressionRatioThreshold)
            {
                maxCompressionRatio = _settingsFileData.CompressionRatioThreshold;
            }

            if (maxArchiveEntries < _settingsFileData.MaxEntries)
            {
                maxArchiveEntries = _settingsFileData.MaxEntries;
            }

            try
            {
                using (var fileStream = new FileStream(fullPathOfArchiveToExtract, FileMode.Open))
                using (var archiveToExtract = new ZipArchive(fileStream, ZipArchiveMode.Read))
                {
                    // Validation finishes before extraction starts, so nothing is written for an
                    // archive that fails a check.
                    if (!ExecutePreUnzipValidations(archiveToExtract, fullPathOfDestinationDirectory, maxCompressionRatio, maxArchiveEntries))
                    {
                        return false;
                    }

                    if (!ExtractArchiveEntries(archiveToExtract, fullPathOfDestinationDirectory))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions rethrown by the ratio check, which are logged a
                // second time here before being rethrown.
                _loggingChannel.LogException(() => $"Exception has been thrown during Unzip and validation of file '{fullPathOfArchiveToExtract}'.", ex);
                throw;
            }

            return true;
        }


        #region Private Members

        private bool ExecutePreUnzipValidations(
            ZipArchive archiveToValidate,
            string fullPathOfDestinationToValidate,
            double compressionRatioToValidate,
            double maxArchiveEntries)
        {
            // Free space is checked on the root of the destination's full path, so a relative
            // destination is first resolved against the current directory.
            var driveInfo = _driveInfoFactory.CreateDriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(fullPathOfDestinationToValidate)));
            // This requires the maximum uncompressed size plus the reserve to be free, whatever
            // the archive's real size; with the defaults that is 20 GiB. A drive with 18 GiB free
            // gives 18 − 5 = 13 GiB, which is under 15, so the check fails.
            if ((driveInfo.AvailableFreeSpace - _settingsFileData.RemainingCapacityAfterUnzipInBytes) < _settingsFileData.UncompressedMaxSizeInBytes)
            {
                _loggingChannel.Log(() => $"{driveInfo} drive is out of space", Severity.Error);
                return false;
            }

            // With the default limit of 1000, an archive of 1001 entries fails.
            if (archiveToValidate.Entries.Count > maxArchiveEntries)
            {
                _loggingChannel.Log(() => "Too much entries in this archive, can lead to exhaustion of the system", Severity.Error);
                return false;
            }

            // This runs before the size check because it produces sizeOfArchive, the summed
            // decompressed bytes of all entries.
            if (!CompressionRatioIsValid(archiveToValidate, compressionRatioToValidate, out var sizeOfArchive))
            {
                return false;
            }

            if (!UncompressedDataSizeIsValid(sizeOfArchive))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validating the compression ratio of the archive to avoid zip bomb attack
        /// </summary>
        private bool CompressionRatioIsValid(ZipArchive archiveToValidate, double maxAllowedCompressionRatioForEntries, out long sizeOfArchiveAfterUnzip)
        {
            // The loop stops at the first entry that fails. The partial total passed out at that
            // point goes unused, since false is returned.
            sizeOfArchiveAfterUnzip = 0;
            foreach (var entry in archiveToValidate.Entries)
            {
                if (!IsCompressionRatioValidForEntry(entry, maxAllowedCompressionRatioForEntries, ref sizeOfArchiveAfterUnzip))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsCompressionRatioValidForEntry(ZipArchiveEntry entry, double maxAllowedCompressionRatioForEntries, ref long sizeOfArchiveAfterUnzip)
        {

            try
            {
                // The entry is decompressed in BufferSize chunks and the ratio is checked after
                // every chunk. A bomb is therefore stopped once its output passes the limit, not
                // after it has fully expanded.
                using (var entryStream = entry.Open())
                {
                    byte[] buffer = new byte[_settingsFileData.BufferSize];
                    long totalBytesRead = 0;
                    long bytesRead;
                    do
                    {
                        bytesRead = entryStream.Read(buffer, 0, _settingsFileData.BufferSize);
                        totalBytesRead += bytesRead;
                        // This total is shared across entries through the ref parameter, and the
                        // read that returns 0 adds nothing to it.
                        sizeOfArchiveAfterUnzip += bytesRead;
                        long compressionRatio = 0;
                        if (totalBytesRead > 0 && entry.CompressedLength > 0)
                        {
                            // Integer division truncates. With CompressedLength 1000 and a limit
                            // of 10, reading 10,999 bytes gives a ratio of 10 and continues, while
                            // 11,000 bytes gives 11 and fails. An entry with zero compressed
                            // length keeps a ratio of 0 and is never rejected here.
                            compressionRatio = totalBytesRead / entry.CompressedLength;
                        }

                        if (compressionRatio > maxAllowedCompressionRatioForEntries)
                        {
                            _loggingChannel.Log(() => "Ratio between compressed and uncompressed data is highly suspicious, looks like a Zip Bomb Attack", Severity.Error);
                            return false;
                        }
                    }
                    while (bytesRead > 0);
                }
            }
            catch (Exception ex)
            {
                // Corrupt entry data surfaces here. It is logged and rethrown, and ExtractSafely
                // logs it again before rethrowing.
                _loggingChannel.LogException(() => $"Exception has been thrown while calculating the compression ratio of '{entry}'", ex);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Check whether the uncompressed data size validation
        /// </summary>
        /// <param name="sizeOfArchive">size of the archive after unzip</param>
        private bool UncompressedDataSizeIsValid(long sizeOfArchive)
        {
            // A total exactly at the limit passes.
            if (sizeOfArchive <= _settingsFileData.UncompressedMaxSizeInBytes)
            {
                return true;
            }

            _loggingChannel.Log(() => "The uncompressed data size is too much for the application resource capacity", Severity.Error);
            return false;
        }

        /// <summary>
        /// Extract the Archive entries
        /// </summary>
        /// <param name="archiveToExtract">Archive to extract</param>
        private bool ExtractArchiveEntries(ZipArchive archiveToExtract, string destinationDirectoryName)
        {
            if (!System.IO.Directory.Exists(destinationDirectoryName))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(destinationDirectoryName);
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => "Exception during creation of destination directory " + destinationDirectoryName, ex);
                    return false;
                }
            }

            // The root is normalized to end in exactly one separator, so the prefix test can't
            // match a sibling directory. For destination C:\out the root is C:\out\, and
            // C:\out2\a.txt does not start with it.
            string destinationRoot = Path.GetFullPath(destinationDirectoryName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

            foreach (var entry in archiveToExtract.Entries)
            {
                try
                {
                    // GetFullPath resolves ".." segments, and Path.Combine returns a rooted entry
                    // name unchanged. Entries such as ..\x or an absolute path therefore land
                    // outside destinationRoot and fail the prefix test.
                    string fullyqualifiedPathToBeExtracted = Path.GetFullPath(Path.Combine(destinationDirectoryName, entry.FullName));

                    if (!fullyqualifiedPathToBeExtracted.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        // Entries handled before this one have already been written and stay in
                        // place.
                        _loggingChannel.Log(() => "Archive entry points outside of the destination directory.", Severity.Error);
                        return false;
                    }
                        
                    // in the case that there are any subdirectories in the entry that don't exist
                    // in the extraction path, they must be created.
                    string entryDir = Path.GetDirectoryName(fullyqualifiedPathToBeExtracted);
                    if (!string.IsNullOrEmpty(entryDir) && !System.IO.Directory.Exists(entryDir))
                    {
                        System.IO.Directory.CreateDirectory(entryDir);
                    }

                    // directory entries have no file name and only need the directory created above
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        continue;
                    }

                    // extracting to file
                    entry.ExtractToFile(fullyqualifiedPathToBeExtracted);
                }
                catch (Exception ex)
                {
                    // ExtractToFile does not overwrite, so an existing file at the target throws.
                    // That, like any other failure for an entry, ends extraction with false here.
                    _loggingChannel.LogException(() => "Extraction of archive entry failed.", ex);
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
