/*
 * Creates a zipped repository for type T under a root folder, with integer ratio and entry limits.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IZippedRepositoryFactory
    {
        IZippedRepository CreateZippedRepository<T>(string repositoryRootFolder, 
            int maxAllowedCompressionRatio,
            int maxAllowedArchiveEntries);
    }
}
