/*
 * Keeps notification messages in memory and in one JSON file in the data store. The constructor
 * loads the file, or starts with an empty list if the file is missing or does not parse.
 * AddMessages, Delete and SaveChanges all rewrite the file from the in-memory list. The lookups
 * sort by id, so the newest id wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    public class NotificationMessageRepository : INotificationMessageRepository
    {
        private readonly IDataStore _dataStore;
        private const string FILE_NAME = "NotificationMessages.json";
        /// <summary>
        /// All entries of this repository are scoped by this type in the data store.
        /// </summary>
        private readonly Type _type = typeof(NotificationMessageRepository);

        public List<INotificationMessage> Messages { get; set; } = new List<INotificationMessage>();

        public NotificationMessageRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;

            if (!dataStore.DoesNameExist(FILE_NAME, _type))
            {
                return;
            }

            using (Stream stream = dataStore.OpenToRead(FILE_NAME, _type))
            {
                using (var reader = new StreamReader(stream))
                {
                    try
                    {
                        // Stored content "null" deserializes to null, which makes Cast throw. The
                        // catch then gives an empty list.
                        Messages = JsonConvert.DeserializeObject<List<NotificationMessage>>(reader.ReadToEnd()).Cast<INotificationMessage>().ToList();
                    }
                    catch
                    {
                        // Any unreadable content is treated as having no messages. The file itself
                        // is left as it is until the next save.
                        Messages = new List<INotificationMessage>();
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
        /// Incoming messages are checked against the list as it grows, so duplicates within one
        /// call are also dropped.
        /// </summary>
        public void AddMessages(List<INotificationMessage> messages)
        {
            foreach (INotificationMessage message in messages)
            {
                // A message whose id is already stored is skipped. Stored content is not replaced.
                if (Messages.Any(m => m.Id == message.Id))
                {
                    continue;
                }

                // Only one ResetProperty message is kept. Later ones are dropped while one is
                // stored.
                if (message.Type == MessageType.ResetProperty.ToString())
                {
                    if (Messages.Any(m=>m.Type == MessageType.ResetProperty.ToString()))
                    {
                        continue;
                    }
                }

                Messages.Add(message);
            }

            // The file is rewritten even when nothing was added.
            SaveChanges();
        }

        public void SaveChanges()
        {
            // The old file is deleted, then the whole list is written again.
            if (_dataStore.DoesNameExist(FILE_NAME, _type))
            {
                _dataStore.Delete(FILE_NAME, _type);
            }
            using (Stream stream = _dataStore.OpenToWrite(FILE_NAME, _type))
            {
                // With no stream, the old file has already been deleted and nothing is written.
                if (stream == null)
                {
                    return;
                }
                using (var writer = new StreamWriter(stream))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Formatting = Formatting.Indented;
                    serializer.Serialize(writer, Messages);
                }
            }
        }

        /// <summary>
        /// The newest message of that type that carries the field wins. Returns null when none
        /// does.
        /// </summary>
        public string GetMessageByTypeAndField(string type, string field)
        {
            var message = MessagesLatestFirst().FirstOrDefault(d => d.Type == type && d.Payload.ContainsKey(field));

            return message?.Payload.FirstOrDefault(f => f.Key == field).Value;
        }

        /// <summary>
        /// Returns null when no message of that type exists.
        /// </summary>
        public string GetLastMessageIdForType(MessageType type)
        {
            var message = MessagesLatestFirst().FirstOrDefault(d => d.Type == type.ToString());

            return message?.Id;
        }

        /// <summary>
        /// Numeric ids are compared as numbers, so "10" comes before "9"; other ids follow in
        /// descending string order.
        /// </summary>
        private IEnumerable<INotificationMessage> MessagesLatestFirst()
        {
            // Ids that do not parse get long.MinValue, so they come after all numeric ids: "9",
            // "10", "x" sort as "10", "9", "x".
            return Messages.OrderByDescending(d => long.TryParse(d.Id, out long n) ? n : long.MinValue).ThenByDescending(d => d.Id);
        }

        /// <summary>
        /// An unknown id removes nothing, but the file is still rewritten.
        /// </summary>
        public void Delete(string id)
        {
            INotificationMessage toRemove = Messages.FirstOrDefault(d => d.Id == id);
            // List.Remove with null returns false and leaves the list unchanged.
            Messages.Remove(toRemove);
            SaveChanges();
        }
    }
}
