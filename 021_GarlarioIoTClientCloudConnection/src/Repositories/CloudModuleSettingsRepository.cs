/*
 * Persists the cloud module settings as indented JSON in the data store under a fixed entry name.
 * On construction it writes defaults if the entry is missing, then always reads the entry back, so
 * Data reflects what is stored. Callers change properties on Data and call SaveChanges, which
 * replaces the stored entry with the current values.
 */
using Newtonsoft.Json;
using System.IO;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories
{
    internal class CloudModuleSettingsRepository : ICloudModuleSettingsRepository
    {
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// Set by SetDefault and by the constructor's load. After construction it holds the
        /// deserialized object rather than the default instance.
        /// </summary>
        public ICloudModuleSettings Data { get; private set; }

        public CloudModuleSettingsRepository(IDataStore dataStore,
            ILoggingChannelFactory loggingChannelFactory)
        {
            _dataStore = dataStore;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CloudModuleSettingsRepository));

            // The entry is keyed by the string produced by nameof(ICloudModuleSettingsRepository).
            // Renaming that interface would make existing stored settings unreachable and cause
            // defaults to be written again.
            if (!_dataStore.DoesNameExist(nameof(ICloudModuleSettingsRepository), typeof(ICloudModuleSettingsRepository)))
            {
                _loggingChannel.Log(() => $"{nameof(ICloudModuleSettingsRepository)} not existing in datastore.", Severity.Debug);
                SetDefault();
                SaveChanges();
            }

            // The entry is read back even right after defaults were written, so both constructor
            // paths produce Data the same way.
            using (Stream stream = dataStore.OpenToRead(nameof(ICloudModuleSettingsRepository), typeof(ICloudModuleSettingsRepository)))
            {
                using (var reader = new StreamReader(stream))
                {
                    Data = JsonConvert.DeserializeObject<CloudModuleSettings>(reader.ReadToEnd());
                    _loggingChannel.Log(() => $"Load {nameof(CloudModuleSettingsRepository)} data.", Severity.Debug);
                }
            }
        }

        public void SaveChanges()
        {
            // The existing entry is deleted before a new one is opened for writing, so the write
            // always starts from a fresh entry.
            if (_dataStore.DoesNameExist(nameof(ICloudModuleSettingsRepository), typeof(ICloudModuleSettingsRepository)))
            {
                _dataStore.Delete(nameof(ICloudModuleSettingsRepository), typeof(ICloudModuleSettingsRepository));
                _loggingChannel.Log(() => $"Delete current {nameof(ICloudModuleSettingsRepository)} file.", Severity.Debug);
            }

            // SaveChanges serializes whatever Data currently holds, including property changes
            // callers made on it.
            using (Stream stream = _dataStore.OpenToWrite(nameof(ICloudModuleSettingsRepository), typeof(ICloudModuleSettingsRepository)))
            {
                using (var streamWriter = new StreamWriter(stream))
                {
                    var serializer = new JsonSerializer { Formatting = Formatting.Indented };
                    serializer.Serialize(streamWriter, Data);
                    _loggingChannel.Log(() => $"Save new changes to {nameof(ICloudModuleSettingsRepository)} file.", Severity.Debug);
                }
            }
        }

        /// <summary>
        /// Defaults: the module is inactive, the token refresh timeout is 10000, the ping interval
        /// is 60000, and a public key address is set.
        /// </summary>
        private void SetDefault()
        {
            Data = new CloudModuleSettings
            {
                RemoteDeploymentModuleIsActive = false,
                TokenRefreshTimeout = 10000,
                PingIntervalTimeout = 60000,
                PublicKeyAddress = "https://remotedeployment-dev.example/iotclient-public-key/key.json"
            };
            _loggingChannel.Log(() => $"Default data for {nameof(ICloudModuleSettingsRepository)} file is set.", Severity.Debug);
        }
    }
}
