/*
 * Extracts an archive to a directory, with the ratio and entry limits passed per call.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IZipFileUtility
    {
        bool ExtractSafely(
            string fullPathOfArchiveToExtract,
            string fullPathOfDestinationDirectory,
            double maxCompressionRatio,
            double maxArchiveEntries);
    }
}
