/*
 * Holds the limits that ZIP extraction checks against. The defaults can be overwritten by a stored
 * settings file through the public setters.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    [ImplementsDIType(typeof(IZipFileSettings))]
    public class ZipFileSettings : IZipFileSettings
    {
        #region Constant

        /// <summary>
        /// The long cast makes the product 64-bit: 15 GiB is 16,106,127,360 bytes, which is beyond
        /// int's range.
        /// </summary>
        private const long MAX_SIZE_DEFAULT = (long)15 * 1024 * 1024 * 1024;
        private const int MAX_ENTRIES_DEFAULT = 1000;
        private const int COMPRESSION_RATIO_THRESHOLD_DEFAULT = 10;
        private const int BUFFER_SIZE = 1024;
        /// <summary>
        /// The leading zero still means 5 in C#, so this is 5 GiB, or 5,368,709,120 bytes.
        /// </summary>
        private const long REMAINING_CAPACITY_AFTER_UNZIP = (long)05 * 1024 * 1024 * 1024;

        #endregion

        #region Properties

        public long UncompressedMaxSizeInBytes { get; set; } = MAX_SIZE_DEFAULT;
        public int MaxEntries { get; set; } = MAX_ENTRIES_DEFAULT;
        public double CompressionRatioThreshold { get; set; } = COMPRESSION_RATIO_THRESHOLD_DEFAULT;
        public int BufferSize { get; set; } = BUFFER_SIZE;
        public long RemainingCapacityAfterUnzipInBytes { get; set; } = REMAINING_CAPACITY_AFTER_UNZIP;

        #endregion
    }
}
