/*
 * Loads ServerAddress in the constructor. When the data store has no entry under this class's
 * name, a default DTO is written first; then the entry is read back and deserialized. A
 * deserialization failure is only logged and leaves ServerAddress unset.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Garlario.IoTClient.Contracts.Settings;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.PropertyUpdaterClient
{
    /// <summary>
    /// Reads the address of the property updater server from the data store; a missing file is
    /// written with the default address first.
    /// </summary>
    public class PropertyUpdaterClientConfiguration : IPropertyUpdaterClientConfiguration
    {
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannel _loggingChannel;

        public Uri ServerAddress { get; set; }

        public PropertyUpdaterClientConfiguration(IDataStore dataStore, ILoggingChannelFactory loggingFactory)
        {
            _dataStore = dataStore;
            _loggingChannel = loggingFactory.CreateChannel(typeof(PropertyUpdaterClientConfiguration));

            // The same key, the class name plus its type, is used by the existence check, the read
            // and the initial write.
            if (!_dataStore.DoesNameExist(nameof(PropertyUpdaterClientConfiguration), typeof(PropertyUpdaterClientConfiguration)))
            {
                SaveInitial();
            }

            using (var stream = _dataStore.OpenToRead(nameof(PropertyUpdaterClientConfiguration), typeof(PropertyUpdaterClientConfiguration)))
            {
                using (var reader = new StreamReader(stream))
                {
                    try
                    {
                        // A JSON null gives a null dto; the access on the next line then throws
                        // and is caught below, leaving ServerAddress unset.
                        var dto = JsonConvert.DeserializeObject<PropertyUpdaterClientConfigDto>(reader.ReadToEnd());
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
            using (var stream = _dataStore.OpenToWrite(nameof(PropertyUpdaterClientConfiguration), typeof(PropertyUpdaterClientConfiguration)))
            {
                using (var writer = new StreamWriter(stream))
                {
                    var serializer = new JsonSerializer { Formatting = Formatting.Indented };
                    serializer.Serialize(writer, new PropertyUpdaterClientConfigDto());
                }
            }
        }

        private class PropertyUpdaterClientConfigDto
        {
            /// <summary>
            /// The default that applies when the stored JSON omits ServerAddress and when
            /// SaveInitial writes a fresh entry.
            /// </summary>
            public Uri ServerAddress { get; set; } = new Uri("http://localhost:44355");
        }
    }
}
