/*
 * Holds the data store, logging channel factory and zip utility it receives in its constructor,
 * and passes them, with the caller's folder and limits, to each new ZippedRepository<T>.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    public class ZippedRepositoryFactory : IZippedRepositoryFactory
    {
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannelFactory _loggingChannelFactory;
        private readonly IZipFileUtility _zipFileUtility;

        public ZippedRepositoryFactory(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory, IZipFileUtility zipFileUtility)
        {
            _dataStore = dataStore;
            _loggingChannelFactory = loggingChannelFactory;
            _zipFileUtility = zipFileUtility;
        }

        /// <summary>
        /// Builds a new repository on each call. Its constructor loads the stored queue for T at
        /// once, creating an empty one if none exists, so every call reads from the data store.
        /// </summary>
        public IZippedRepository CreateZippedRepository<T>(string repositoryRootFolder, int maxAllowedCompressionRatio, int maxAllowedArchiveEntries)
        {
            return new ZippedRepository<T>(_dataStore, repositoryRootFolder, _loggingChannelFactory, _zipFileUtility, maxAllowedCompressionRatio, maxAllowedArchiveEntries);
        }
    }
}
