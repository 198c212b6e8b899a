/*
 * Stores one pending update record as PendingUpdates.json in the data store, keyed by the
 * IUpdateManager type, and exposes its notification flag. SavePendingUpdates replaces any stored
 * record with the given one. GetPendingUpdates reads the record back as UpdateInfo, or returns
 * null when none is stored. Dismiss and RemindMeLater load the record, set ShowNotification, and
 * save it again. Both use the loaded record directly, so they need a saved record to exist.
 */
using System.IO;
using Newtonsoft.Json;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Updater.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    public class UpdateManager : IUpdateManager
    {
        private readonly IDataStore _dataStore;
        private const string FILENAME = "PendingUpdates.json";

        public UpdateManager(IDataStore dataStore)
        {
            _dataStore = dataStore;
        }

        /// <summary>
        /// Returns true only when a stream was opened and the update was serialized into it.
        /// </summary>
        public bool SavePendingUpdates(IUpdateInfo update)
        {
            // The previous record is deleted first, so only the latest update is kept.
            if (_dataStore.DoesNameExist(FILENAME, typeof(IUpdateManager)))
            {
                _dataStore.Delete(FILENAME, typeof(IUpdateManager));
            }

            using (Stream stream = _dataStore.OpenToWrite(FILENAME, typeof(IUpdateManager)))
            {
                if (stream != null)
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        JsonSerializer serializer = new JsonSerializer { Formatting = Formatting.Indented };
                        serializer.Serialize(sw, update);
                        // Returning from inside the using blocks still disposes the writer and the
                        // stream, which flushes the JSON.
                        return true;
                    }
                }
            }

            return false;
        }

        public IUpdateInfo GetPendingUpdates()
        {
            if (!_dataStore.DoesNameExist(FILENAME, typeof(IUpdateManager)))
            {
                return null;
            }

            using (Stream stream = _dataStore.OpenToRead(FILENAME, typeof(IUpdateManager)))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    JsonSerializer serializer = new JsonSerializer { Formatting = Formatting.Indented };
                    // Deserializes to the concrete UpdateInfo because an interface cannot be
                    // created; the Formatting setting affects only writing.
                    return serializer.Deserialize(sr, typeof(UpdateInfo)) as IUpdateInfo;
                }
            }
        }

        public bool ShowNotification()
        {
            var update = GetPendingUpdates();
            // With no stored record, false is returned.
            return update?.ShowNotification ?? false;
        }

        public void Dismiss()
        {
            var update = GetPendingUpdates();
            update.ShowNotification = false;
            SavePendingUpdates(update);
        }

        public void RemindMeLater()
        {
            var update = GetPendingUpdates();
            // If the flag is already true, nothing is written.
            if (update.ShowNotification)
            {
                return;
            }

            update.ShowNotification = true;
            SavePendingUpdates(update);
        }
    }
}
