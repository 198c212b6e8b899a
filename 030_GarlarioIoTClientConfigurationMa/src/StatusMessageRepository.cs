/*
 * Keeps a list of status messages and mirrors it into the data store as StatusMessages.json, keyed
 * by this class's type. The constructor loads the file when it exists and has content. AddMessage
 * and DeleteMessages change the in-memory list and then rewrite the whole file through
 * SaveChanges. Clear deletes only the stored file and leaves Messages as it is in memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    public class StatusMessageRepository : IStatusMessageRepository
    {
        private readonly IDataStore _dataStore;
        private const string FILE_NAME = "StatusMessages.json";

        /// <summary>
        /// Part of the data store key together with FILE_NAME.
        /// </summary>
        private readonly System.Type _type = typeof(StatusMessageRepository);

        public StatusMessageRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;
            
            if (!_dataStore.DoesNameExist(FILE_NAME, _type))
            {
                return;
            }

            using (Stream stream = dataStore.OpenToRead(FILE_NAME, _type))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    var content = sr.ReadToEnd();
                    // An empty file leaves the default empty list.
                    if (string.IsNullOrWhiteSpace(content))
                    {
                        return;
                    }

                    try
                    {
                        // Deserializes to the concrete StatusMessage because JSON cannot create an
                        // interface. A literal "null" makes Cast throw, which the catch also turns
                        // into an empty list.
                        Messages = JsonConvert.DeserializeObject<List<StatusMessage>>(content).Cast<IStatusMessage>().ToList();
                    }
                    catch
                    {
                        // Unreadable content is discarded; the file is overwritten on the next
                        // save.
                        Messages = new List<IStatusMessage>();
                    }
                }
            }
        }

        public void Clear()
        {
            if (_dataStore.DoesNameExist(FILE_NAME, _type))
            {
                _dataStore.Delete(FILE_NAME, _type);
            }
        }

        /// <summary>
        /// The initializer keeps Messages non-null even when the constructor returns early.
        /// </summary>
        public List<IStatusMessage> Messages { get; private set; } = new List<IStatusMessage>();

        public void AddMessage(IStatusMessage statusMessage)
        {
            Messages.Add(statusMessage);
            SaveChanges();
        }

        private void SaveChanges()
        {
            // The old entry is removed first, so the write starts from a new entry and does not
            // depend on overwriting.
            if (_dataStore.DoesNameExist(FILE_NAME, _type))
            {
                _dataStore.Delete(FILE_NAME, _type);
            }

            using (Stream stream = _dataStore.OpenToWrite(FILE_NAME, _type))
            {
                // When the store returns no stream, the list stays changed in memory but nothing
                // is persisted and no error is raised.
                if (stream != null)
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        JsonSerializer serializer = new JsonSerializer { Formatting = Formatting.Indented };
                        serializer.Serialize(sw, Messages);
                    }
                }
            }
        }

        public void DeleteMessages(List<IStatusMessage> sentItems)
        {
            bool change = false;
            foreach (var statusMessage in sentItems)
            {
                // Matching is by InternalId rather than reference, so copies of a message also
                // match; ids not in the list are ignored.
                var m = Messages.FirstOrDefault(d => d.InternalId == statusMessage.InternalId);
                if (m != null)
                {
                    change = true;
                    Messages.Remove(m);
                }
            }

            // The file is rewritten only if at least one message was removed.
            if (change)
            {
                SaveChanges();
            }
        }
    }
}
