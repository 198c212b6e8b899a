/*
 * Loads and stores the per-property hiding settings as one JSON item in the data store, named
 * after the settings interface. Construction first makes sure a stored item exists, writing
 * built-in defaults on first run, and then always reads Data back from the store. SetConfiguration
 * only replaces Data in memory, so SaveConfiguration must be called afterwards to persist it. Save
 * failures are logged, not thrown.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser.Data
{
    public class ObfuscationConfigurationRepository : IObfuscationConfigurationRepository
    {
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// After construction this holds what was deserialized from the store, so the defaults also
        /// go through a JSON round trip.
        /// </summary>
        public IObfuscationConfiguration Data { get; set; }

        public ObfuscationConfigurationRepository(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory)
        {
            _dataStore = dataStore;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ObfuscationConfigurationRepository));

            // On first run, defaults are created and saved so that the read below finds an item.
            if (!dataStore.DoesNameExist(nameof(IObfuscationConfiguration), typeof(IObfuscationConfiguration)))
            {
                SetDefaultConfiguration();
                SaveConfiguration();
            }

            using var inputStream = dataStore.OpenToRead(nameof(IObfuscationConfiguration), typeof(IObfuscationConfiguration));
            using var reader = new StreamReader(inputStream);
            // Deserialized into the concrete class, because the JSON reader cannot create an
            // instance of an interface.
            Data = JsonConvert.DeserializeObject<ObfuscationConfiguration>(reader.ReadToEnd());
        }

        /// <summary>
        /// Builds a new settings object from the arguments. The list is copied into an array, so
        /// later edits to the caller's list do not reach Data. Nothing is written until
        /// SaveConfiguration runs.
        /// </summary>
        public void SetConfiguration(bool isObfuscationEnabled, System.Collections.Generic.List<ObfuscationConfigurationProperty> properties)
        {
            Data = new ObfuscationConfiguration()
            {
                IsObfuscationEnabled = isObfuscationEnabled,
                Properties = properties.ToArray()
            };
        }

        /// <summary>
        /// Replaces the stored item with the current Data as indented JSON. A failed delete is
        /// logged and the write is still attempted. A failed write is logged and swallowed, so
        /// callers get no exception in either case.
        /// </summary>
        public void SaveConfiguration()
        {
            if (_dataStore.DoesNameExist(nameof(IObfuscationConfiguration), typeof(IObfuscationConfiguration)))
            {
                try
                {
                    _dataStore.Delete(nameof(IObfuscationConfiguration), typeof(IObfuscationConfiguration));
                }
                catch (Exception exception)
                {
                    _loggingChannel.LogException(() => $"Failed to delete obfuscation configuration", exception);
                }
            }

            try
            {
                using var outputStream = _dataStore.OpenToWrite(nameof(IObfuscationConfiguration), typeof(IObfuscationConfiguration));
                using var file = new StreamWriter(outputStream);
                var serializer = new JsonSerializer { Formatting = Formatting.Indented };
                serializer.Serialize(file, Data);
                _loggingChannel.Log(() => $"Updated obfuscation configuration", Severity.Information);
            }
            catch (Exception exception)
            {
                _loggingChannel.LogException(() => "Failed to write obfuscation configuration", exception);
            }
        }

        /// <summary>
        /// Master switch off, and three properties that each have mode Off, mask "XX-XX" and no
        /// replacements, so values pass through unchanged until the settings are edited.
        /// </summary>
        private void SetDefaultConfiguration()
        {
            Data = new ObfuscationConfiguration
            {
                IsObfuscationEnabled = false,
                Properties = new []
                {
                    new ObfuscationConfigurationProperty
                    {
                        Name = "RunName",
                        ObfuscationMode = ObfuscationModes.Off,
                        Mask = "XX-XX",
                        Replacements = new ObfuscationConfigurationPropertyEntry[0]
                    },
                    new ObfuscationConfigurationProperty
                    {
                        Name = "User",
                        ObfuscationMode = ObfuscationModes.Off,
                        Mask = "XX-XX",
                        Replacements = new ObfuscationConfigurationPropertyEntry[0]
                    },
                    new ObfuscationConfigurationProperty
                    {
                        Name = "MethodName",
                        ObfuscationMode = ObfuscationModes.Off,
                        Mask = "XX-XX",
                        Replacements = new ObfuscationConfigurationPropertyEntry[0]
                    }
                }
            };
        }
    }
}
