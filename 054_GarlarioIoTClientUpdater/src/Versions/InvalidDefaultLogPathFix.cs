/*
 * Fills an empty DefaultLogPath in the D300e entry of the ISetupConfigurationRepository data-store
 * JSON with C:\. The JSON is read as a top-level array, and IsMatch and Execute both locate the
 * entry named D300e. Execute saves the raw text as FILE_NAME_Backup before parsing, edits the
 * parsed tree, then deletes and rewrites the original entry. Undo writes the backup text back
 * under the original name. IsMatch, Execute and Undo each catch and log exceptions instead of
 * throwing.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class InvalidDefaultLogPathFix : VersionFixBase
    {
        public override Version FixForVersion => new Version(2, 6, 0, 0);
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannel _loggingChannel;
        private const string FILE_NAME = "ISetupConfigurationRepository";

        public InvalidDefaultLogPathFix(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory)
        {
            _dataStore = dataStore;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(InvalidDefaultLogPathFix));
        }

        public override bool IsMatch()
        {
            try
            {
                _loggingChannel.Log(() => "Check if version fix matches");

                // Invalid JSON or an unreadable entry throws into the catch and yields false. So
                // does a missing D300e entry, because indexing the null token below throws.
                var jString = GetJsonStringFromDatastore();
                var jArray = JArray.Parse(jString);
                var d300EToken = GetD300EToken(jArray);
                var defaultLogPath = GetDefaultLogPathValue(d300EToken);
                // Both a JSON null and an empty string count as a match.
                if (string.IsNullOrEmpty(defaultLogPath))
                {
                    _loggingChannel.Log(() => "Version fix matches");

                    return true;
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Is match failed with exception", e);

                return false;
            }

            _loggingChannel.Log(() => "Version fix does not match");

            return false;
        }

        private static string GetDefaultLogPathValue(JToken platformToken)
        {
            // Value<string>() turns a JSON null into null, which IsMatch treats as a match.
            return platformToken["DefaultLogPath"].Value<string>();
        }

        private static JToken GetD300EToken(JArray jArray)
        {
            JToken d300E = null;
            // SelectToken("$") yields the array itself, so this walks each element. Entries
            // without a Name are skipped, and the comparison is ordinal and case-sensitive. When
            // several entries are named D300e the last one wins:
            // [{Name:"A"},{Name:"D300e"},{Name:"D300e"}] returns the third element.
            foreach (var platform in jArray.SelectToken("$"))
            {
                var name = platform.SelectToken("$.Name");
                if (name != null && name.Value<string>().Equals("D300e"))
                {
                    d300E = platform;
                }
            }

            return d300E;
        }

        private string GetJsonStringFromDatastore()
        {
            string jString;
            using (var inputStream = _dataStore.OpenToRead(FILE_NAME, typeof(ISetupConfigurationRepository)))
            {
                using (var reader = new StreamReader(inputStream))
                {
                    jString = reader.ReadToEnd();
                }
            }

            return jString;
        }

        public override bool Execute()
        {
            try
            {
                _loggingChannel.Log(() => "Execute Version fix");

                var jString = GetJsonStringFromDatastore();
                // The backup is written before parsing, so invalid JSON or a missing D300e entry
                // still leaves a backup. An earlier backup is replaced by this run's text.
                WriteJsonStringToDatastore(FILE_NAME + "_Backup", jString);

                var jArray = JArray.Parse(jString);

                var d300EToken = GetD300EToken(jArray);

                if (d300EToken == null)
                {
                    _loggingChannel.Log(() => "D300e entry in ISetupConfigurationRepository not found");

                    return false;
                }

                // Null here means the property is absent. A JSON null is still a token and is
                // handled by the empty check below.
                var defaultLogPath = d300EToken["DefaultLogPath"];

                if (defaultLogPath == null)
                {
                    _loggingChannel.Log(() => "DefaultLogPath in D300e entry in ISetupConfigurationRepository not found");

                    return false;
                }

                // The cast gives null for a JSON null, so both null and "" become C:\. A non-empty
                // path is kept, yet the entry is still rewritten below.
                if (string.IsNullOrEmpty((string)defaultLogPath))
                {
                    d300EToken["DefaultLogPath"] = "C:\\";
                }

                // Delete old Datastore File
                if (_dataStore.DoesNameExist(FILE_NAME, typeof(ISetupConfigurationRepository)))
                {
                    _dataStore.Delete(FILE_NAME, typeof(ISetupConfigurationRepository));
                }

                // Write new Json string to Datastore
                using (var readStream = _dataStore.OpenToWrite(FILE_NAME, typeof(ISetupConfigurationRepository)))
                {
                    using var writer = new StreamWriter(readStream);
                    // Writing the JArray writes its indented ToString() text, so the stored layout
                    // can differ from the original even when no value changed.
                    writer.Write(jArray);
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Error executing version fix", e);

                return false;
            }

            _loggingChannel.Log(() => "Version fix execution succeeded");

            return true;
        }

        private void WriteJsonStringToDatastore(string fileName, string jsonString)
        {
            // Any earlier entry under this name is removed first, so the text goes into a freshly
            // created entry.
            if (_dataStore.DoesNameExist(fileName, typeof(ISetupConfigurationRepository)))
            {
                _dataStore.Delete(fileName, typeof(ISetupConfigurationRepository));
            }

            using var writeStream = _dataStore.OpenToWrite(fileName, typeof(ISetupConfigurationRepository));

            using var writer = new StreamWriter(writeStream);

            writer.Write(jsonString);
        }

        public override void Undo()
        {
            try
            {
                _loggingChannel.Log(() => "Starting to undo version fix");

                const string backupFileName = FILE_NAME + "_Backup";

                string jsonString;
                // The read happens before the delete, so if the backup cannot be opened, the
                // original entry is left untouched and only the exception is logged.
                using (var readStream = _dataStore.OpenToRead(backupFileName, typeof(ISetupConfigurationRepository)))
                {
                    using var reader = new StreamReader(readStream);
                    jsonString = reader.ReadToEnd();
                }

                // Delete old Datastore File
                if (_dataStore.DoesNameExist(FILE_NAME, typeof(ISetupConfigurationRepository)))
                {
                    _dataStore.Delete(FILE_NAME, typeof(ISetupConfigurationRepository));
                }

                // Write new Json string to Datastore
                using (var writeStream = _dataStore.OpenToWrite(FILE_NAME, typeof(ISetupConfigurationRepository)))
                {
                    using var writer = new StreamWriter(writeStream);
                    writer.Write(jsonString);
                }

                // The backup entry is kept after the undo.
                _loggingChannel.Log(() => "Undo successful");
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Undo failed", e);
            }
        }
    }
}
