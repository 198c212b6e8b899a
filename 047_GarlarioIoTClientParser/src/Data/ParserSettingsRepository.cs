/*
 * Keeps one ParserSettings object persisted as indented JSON in the data store. Construction
 * writes defaults if no item exists and then always loads Data from the store. Callers change Data
 * and call SaveChanges, which deletes and rewrites the stored item. Delete resets both the store
 * and Data to defaults.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoT.Client.Parser.Data
{
    public class ParserSettingsRepository : IParserSettingsRepository
    {
        private readonly IDataStore _dataStore;
        public IParserSettings Data { get; set; }

        public ParserSettingsRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;

            if (!dataStore.DoesNameExist(nameof(IParserSettings), typeof(IParserSettings)))
            {
                SetDefault();
                SaveChanges();
            }

            using var inputStream = dataStore.OpenToRead(nameof(IParserSettings), typeof(IParserSettings));
            using var reader = new StreamReader(inputStream);
            // Data is always replaced by what is read, so the default object also passes through
            // serialization first.
            Data = JsonConvert.DeserializeObject<ParserSettings>(reader.ReadToEnd());
        }

        /// <summary>
        /// These mirror the class initializers, and also set SoftwareVersion, LastParsedMessageID
        /// and RestartMode, which have no initializer there.
        /// </summary>
        private void SetDefault()
        {
            Data = new ParserSettings()
            {
                ParseIntervalMin = (int) TimeSpan.FromMinutes(15).TotalMinutes,
                AggregationIntervalMin = 5,
                SoftwareVersion = "2.0.0",
                LastParsedMessageID = -1,
                InitialParseDelayMin = 3,
                InitialConnectTimOutMs = TimeSpan.FromMinutes(2).TotalMilliseconds,
                RestartMode = RestartMode.None,
                RetryParsingOnErrorAfterOneMinute = true,
                ContinuousUpdateIntervalMin = 15
            };
        }

        /// <summary>
        /// Removes any stored item first, then writes Data as indented JSON under the interface
        /// name.
        /// </summary>
        public void SaveChanges()
        {
            if (_dataStore.DoesNameExist(nameof(IParserSettings), typeof(IParserSettings)))
            {
                _dataStore.Delete(nameof(IParserSettings), typeof(IParserSettings));
            }

            using var outputStream = _dataStore.OpenToWrite(nameof(IParserSettings), typeof(IParserSettings));
            using var file = new StreamWriter(outputStream);
            var serializer = new JsonSerializer { Formatting = Formatting.Indented };
            serializer.Serialize(file, Data);
        }

        /// <summary>
        /// Returns whether a stored item existed. In both cases defaults are written afterwards, so
        /// the store holds the defaults again.
        /// </summary>
        public bool Delete()
        {
            var didDeleteSucceed = false;

            if (_dataStore.DoesNameExist(nameof(IParserSettings), typeof(IParserSettings)))
            {
                _dataStore.Delete(nameof(IParserSettings), typeof(IParserSettings));
                didDeleteSucceed = true;
            }

            SetDefault();
            SaveChanges();

            return didDeleteSucceed;
        }
    }
}
