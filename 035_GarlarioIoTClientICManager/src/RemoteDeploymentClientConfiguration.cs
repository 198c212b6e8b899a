/*
 * Loads the deployment server address from a JSON entry in the data store, whose name and type are
 * those of this class. If no entry exists, the constructor first writes an indented default entry
 * through SaveInitial. It then always reads the entry back, so ServerAddress comes from storage on
 * every path.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Garlario.MAP.Contracts.Application.Deployment;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.IC.Manager
{
    public class RemoteDeploymentClientConfiguration : IRemoteDeploymentClientConfiguration
    {
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannel _loggingChannel;

        public Uri ServerAddress { get; set; }

        public RemoteDeploymentClientConfiguration(IDataStore dataStore, ILoggingChannelFactory loggingFactory)
        {
            _dataStore = dataStore;
            _loggingChannel = loggingFactory.CreateChannel(typeof(RemoteDeploymentClientConfiguration));

            // On first run this writes the default entry, so the read below has an entry to open.
            if (!_dataStore.DoesNameExist(nameof(RemoteDeploymentClientConfiguration), typeof(RemoteDeploymentClientConfiguration)))
            {
                SaveInitial();
            }

            using (var stream = _dataStore.OpenToRead(nameof(RemoteDeploymentClientConfiguration), typeof(RemoteDeploymentClientConfiguration)))
            {
                using (var reader = new StreamReader(stream))
                {
                    try
                    {
                        // A JSON object without ServerAddress keeps the DTO's localhost default;
                        // any failure, including a null DTO from a "null" document, is logged and
                        // leaves ServerAddress null.
                        var dto = JsonConvert.DeserializeObject<ClientConfigRepoDto>(reader.ReadToEnd());
                        ServerAddress = dto.ServerAddress;
                    }
                    catch (Exception exception)
                    {
                        _loggingChannel.LogException(() => "Exception during deserializing of repository file.", exception);
                    }
                }
            }
        }

        private void SaveInitial()
        {
            using (var stream = _dataStore.OpenToWrite(nameof(RemoteDeploymentClientConfiguration), typeof(RemoteDeploymentClientConfiguration)))
            {
                using (var writer = new StreamWriter(stream))
                {
                    var serializer = new JsonSerializer { Formatting = Formatting.Indented };
                    serializer.Serialize(writer, new ClientConfigRepoDto());
                }
            }
        }
    }
}
