/*
 * Persists a flat set of string key/value pairs as one indented JSON list in the data store under
 * a fixed name. Each write reads the whole list, changes one entry in memory, deletes the stored
 * item and saves the full list back. Get turns the stored list into a dictionary, and Delete
 * removes the item. Two fixed strings are also exposed through the repository interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoT.Client.Parser.Data
{
    public class ConfigurationFileRepository: IConfigurationFileRepository
    {
        private readonly IDataStore _dataStore;
        /// <summary>
        /// Name the list is stored under; Get repeats the same literal instead of using this
        /// constant, so both must stay equal.
        /// </summary>
        private const string FILE_NAME = "ConfigurationTool_context";

        public ConfigurationFileRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;
        }

        #region IConfigurationFileRepository
        /// <summary>
        /// Sets the value for key, adding an entry if none exists. Keys compare by ordinal string
        /// equality. Example: with stored [{a,1}], ("b","2") gives [{a,1},{b,2}], while ("a","9")
        /// gives [{a,9}].
        /// </summary>
        public void AddOrUpdateKeyValuePair(string key, string value)
        {
            var configurationItems = new List<ConfigurationEntry>();

            // With nothing stored yet, the list holds only the new entry and no read is needed.
            if (!_dataStore.DoesNameExist(FILE_NAME, typeof(ConfigurationEntry)))
            {
                configurationItems.Add(new ConfigurationEntry {Key = key, Value = value});
                Save(configurationItems);
                return;
            }

            using (var inputStream = _dataStore.OpenToRead(FILE_NAME, typeof(ConfigurationEntry)))
            {
                using (var reader = new StreamReader(inputStream))
                {
                    // A stored JSON null becomes an empty list, so the lookup below still has a
                    // list to search.
                    configurationItems = JsonConvert.DeserializeObject<List<ConfigurationEntry>>(reader.ReadToEnd()) ?? new List<ConfigurationEntry>();

                    // Search for specific key
                    var item = configurationItems.FirstOrDefault(d => d.Key == key);

                    // Update existing entry or add new entry
                    if (item != null) item.Value = value;
                    else configurationItems.Add(new ConfigurationEntry {Key = key, Value = value});
                }
            }

            // The read stream has been disposed by this point; the old item is removed and Save
            // then writes the whole updated list under the same name.
            _dataStore.Delete(FILE_NAME, typeof(ConfigurationEntry));

            Save(configurationItems);

        }

        /// <summary>
        /// Treats the value for key as an integer counter and adds one, starting at "1" for a new
        /// key or an empty store. Example: a stored "4" becomes "5", and a value that does not
        /// parse leaves res at 0, so it becomes "1".
        /// </summary>
        public void IncrementKeyValuePair(string key)
        {
            var configurationItems = new List<ConfigurationEntry>();

            if (!_dataStore.DoesNameExist(FILE_NAME, typeof(ConfigurationEntry)))
            {
                configurationItems.Add(new ConfigurationEntry { Key = key, Value = "1" });
                Save(configurationItems);
                return;
            }

            using (var inputStream = _dataStore.OpenToRead(FILE_NAME, typeof(ConfigurationEntry)))
            {
                using (var reader = new StreamReader(inputStream))
                {
                    configurationItems = JsonConvert.DeserializeObject<List<ConfigurationEntry>>(reader.ReadToEnd());
                    // Search for specific key
                    var item = configurationItems.FirstOrDefault(d => d.Key == key);

                    // Update existing entry or add new entry
                    if (item != null)
                    {
                        try
                        {
                            int.TryParse(item.Value, out var res);
                            res = res + 1;
                            // Invariant culture keeps the stored digits free of culture-specific
                            // formatting.
                            item.Value = res.ToString(CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                    }
                    else
                    {
                        configurationItems.Add(new ConfigurationEntry {Key = key, Value = "1"});
                    }
                }
            }

            _dataStore.Delete(FILE_NAME, typeof(ConfigurationEntry));
            Save(configurationItems);
        }

        /// <summary>
        /// Writes the full list as indented JSON. The using declarations dispose the writer before
        /// the stream at method end, which flushes the text.
        /// </summary>
        private void Save(List<ConfigurationEntry> data)
        {
            using var outputStream = _dataStore.OpenToWrite(FILE_NAME, typeof(ConfigurationEntry));
            using var file = new StreamWriter(outputStream);
            var serializer = new JsonSerializer { Formatting = Formatting.Indented };
            serializer.Serialize(file, data);
        }

        /// <summary>
        /// Returns all stored pairs, or an empty dictionary when nothing is stored. Dictionary.Add
        /// throws on a repeated key; the write methods update existing keys in place, so lists they
        /// produce hold each key once.
        /// </summary>
        public Dictionary<string, string> Get()
        {
            Dictionary<string,string> resultSet = new Dictionary<string, string>();
            if (!_dataStore.DoesNameExist("ConfigurationTool_context", typeof(ConfigurationEntry)))
            {
                return resultSet;
            }
            using (var inputStream = _dataStore.OpenToRead("ConfigurationTool_context", typeof(ConfigurationEntry)))
            {
                using (var reader = new StreamReader(inputStream))
                {
                    var configurationItems = JsonConvert.DeserializeObject<List<ConfigurationEntry>>(reader.ReadToEnd());
                    foreach (ConfigurationEntry configurationEntry in configurationItems)
                    {
                        resultSet.Add(configurationEntry.Key,configurationEntry.Value);
                    }
                }
            }

            return resultSet;
        }

        /// <summary>
        /// Returns true only if a stored list existed and was deleted.
        /// </summary>
        public bool Delete()
        {
            var doesNameExist = _dataStore.DoesNameExist(FILE_NAME, typeof(ConfigurationEntry));

            if (doesNameExist)
            {
                _dataStore.Delete(FILE_NAME, typeof(ConfigurationEntry));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fixed strings required by the interface; they are not read from the store.
        /// </summary>
        public string UnexpectedError => "UnexpectedError";
        public string ConnectionLost => "ConnectionLost";

        #endregion
    }
}
