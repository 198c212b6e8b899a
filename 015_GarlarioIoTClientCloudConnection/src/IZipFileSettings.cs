/*
 * Zip extraction limits: uncompressed size, entry count, compression ratio, buffer size, remaining
 * capacity.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IZipFileSettings
    {
        long UncompressedMaxSizeInBytes { get; set; }
        int MaxEntries { get; set; }
        double CompressionRatioThreshold { get; set; }
        int BufferSize { get; set; }
        long RemainingCapacityAfterUnzipInBytes { get; set; }
    }
}
