/*
 * Keeps a JSON list of InternalMessage objects in the data store, with one entry per message
 * category named after the passed Type. It offers add, read, update and delete on that list, keyed
 * by Payload.ResourceId. Every change follows the same cycle: read the whole list, change it in
 * memory, delete the stored entry, then serialize the full list back as indented JSON. All reads
 * and writes take one lock object, and because C# locks are re-entrant, the private helpers can
 * lock again while a public method already holds it. Add, update and get catch and log exceptions;
 * delete lets them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using static Newtonsoft.Json.JsonConvert;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    public class CloudMessageDataStore : ICloudMessageDataStore
    {
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Only exposed through MessageLifeTimeInDays; no method in this class uses it to expire
        /// messages.
        /// </summary>
        private const int LIFE_TIME_IN_DAYS_FOR_MESSAGES = 14;
        /// <summary>
        /// Shared by every read and write, so one read-modify-write cycle in this instance cannot
        /// interleave with another.
        /// </summary>
        private readonly object _dataStoreLockObject = new object();

        public CloudMessageDataStore(ILoggingChannelFactory loggingChannelFactory, IDataStore dataStore)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CloudMessageDataStore));
            _dataStore = dataStore;
            MessageLifeTimeInDays = LIFE_TIME_IN_DAYS_FOR_MESSAGES;
        }

        public int MessageLifeTimeInDays { get; }

        public bool AddMessageToDataStore(InternalMessage message, Type type)
        {
            lock (_dataStoreLockObject)
            {
                try
                {
                    // The out list is never null when the check returns false: a null read result
                    // becomes a new empty list, so the Add below can append. A message whose
                    // ResourceId is already stored is rejected, not replaced.
                    if (CheckIfMessageExistInDataStore(message, type, out var currentlyAvailableData))
                    {
                        return false;
                    }

                    currentlyAvailableData.Add(message);
                    // The whole list, including the new message, is rewritten rather than the
                    // message being appended.
                    ClearDataStoreFile(type);
                    SaveMessageToDataStore(currentlyAvailableData, type);

                    return true;
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Message {message.Payload.ResourceId} could not persisted!", e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the entry is missing, blank, or reading or deserializing
        /// throws, so callers see these cases the same as an empty store.
        /// </summary>
        public List<InternalMessage> GetMessagesFromDataStore(Type type)
        {
            try
            {
                return ReadMessagesFromDataStore(type);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Error while trying to get messages", e);
                return new List<InternalMessage>();
            }
        }

        /// <summary>
        /// Callers must handle null as well as an empty list, because DeserializeObject yields null
        /// when the stored text is the JSON literal null.
        /// </summary>
        private List<InternalMessage> ReadMessagesFromDataStore(Type type)
        {
            lock (_dataStoreLockObject)
            {
                if (!_dataStore.DoesNameExist(type.Name, type))
                {
                    return new List<InternalMessage>();
                }

                using (var readStream = _dataStore.OpenToRead(type.Name, type))
                using (StreamReader reader = new StreamReader(readStream))
                {
                    var fileData = reader.ReadToEnd();

                    if (string.IsNullOrWhiteSpace(fileData))
                    {
                        return new List<InternalMessage>();
                    }

                    return DeserializeObject<List<InternalMessage>>(fileData);
                }
            }
        }

        public bool UpdateMessageIfPossible(InternalMessage message, Type type)
        {
            lock (_dataStoreLockObject)
            {
                try
                {
                    var messagesFromDataStore = ReadMessagesFromDataStore(type);
                    if (messagesFromDataStore == null)
                    {
                        return false;
                    }

                    // SingleOrDefault throws when two stored messages share the ResourceId; the
                    // catch below then logs the exception and the update reports false.
                    var messageToOverwrite =
                        messagesFromDataStore.SingleOrDefault(dataStoreMsg =>
                            dataStoreMsg.Payload.ResourceId.Equals(message.Payload.ResourceId));

                    if (messageToOverwrite == null)
                    {
                        // With no exact ResourceId match, a module message whose MessageType
                        // starts with "RD_" may instead replace an older version of the same
                        // module, matched by manifest UpgradeCode.
                        if (type == typeof(ICloudModule) &&
                            message.MessageType.StartsWith("RD_", StringComparison.InvariantCulture))
                        {
                            return UpdateOlderVersionsIfPossible(message, type, messagesFromDataStore);
                        }
                        
                        return false;
                    }

                    // For push-package commands the stored message is kept and only its access
                    // token and token expiry are refreshed; message then points at the stored
                    // object, so the overwrite below writes it back into its own slot.
                    if (message.MessageType == MessageType.RemoteCommandPushPackage.ToString())
                    {
                        messageToOverwrite.Payload.AccessToken = message.Payload.AccessToken;
                        messageToOverwrite.TokenExpireTime = message.TokenExpireTime;
                        message = messageToOverwrite;
                    }

                    OverwriteMessageInDataStore(message, type, messagesFromDataStore, messageToOverwrite);
                    return true;
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => "UpdateMessageIfPossible, exception during updating message: " + message.Payload.ResourceId + "!", e);
                    return false;
                }
            }
        }

        /// <summary>
        /// IndexOf finds the slot of messageToOverwrite in the list just read, so the replacement
        /// keeps the list order before the full list is rewritten.
        /// </summary>
        private void OverwriteMessageInDataStore(InternalMessage newMessage, Type type, List<InternalMessage> allMessagesFromDataStore, InternalMessage messageToOverwrite)
        {
            var indexOfMessageToOverwrite = allMessagesFromDataStore.IndexOf(messageToOverwrite);
            allMessagesFromDataStore[indexOfMessageToOverwrite] = newMessage;

            ClearDataStoreFile(type);
            SaveMessageToDataStore(allMessagesFromDataStore, type);
        }

        /// <summary>
        /// Picks a stored message with the same UpgradeCode to replace, skipping any version that a
        /// stored message of another UpgradeCode lists as a dependency. Example: stored A 1.0 and A
        /// 2.0 share UpgradeCode U, and stored B depends on U at 1.0; 1.0 is excluded, A 2.0 is
        /// replaced by the new message, and true is returned. If every candidate is a dependency,
        /// nothing changes and false is returned.
        /// </summary>
        private bool UpdateOlderVersionsIfPossible(InternalMessage message, Type type, List<InternalMessage> allMessagesFromDataStore)
        {
            var olderVersionsOfCurrentMessage = allMessagesFromDataStore.Where(dataStoreMsg => 
                dataStoreMsg.Payload.Manifest.UpgradeCode.Equals(message.Payload.Manifest.UpgradeCode)).ToList();

            var versionsForDeletion = new List<string>();
            if (!olderVersionsOfCurrentMessage.Any())
            {
                return false;
            }

            foreach (var internalMessage in allMessagesFromDataStore.Except(olderVersionsOfCurrentMessage))
            {
                foreach (var dependency in internalMessage.Payload.Manifest.Dependencies ?? Enumerable.Empty<Dependency>())
                {
                    if (dependency.UpgradeCode.Equals(message.Payload.Manifest.UpgradeCode))
                    {
                        versionsForDeletion.Add(dependency.Version);
                    }
                }
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            versionsForDeletion = versionsForDeletion.Distinct().ToList();
            // Duplicate versions are dropped first, then each version string removes every
            // candidate whose Version equals it exactly (ordinal string comparison).
            versionsForDeletion.ForEach(x => olderVersionsOfCurrentMessage.RemoveAll(y => y.Payload.Manifest.Version == x));

            // When several candidates remain, the first one in stored order is replaced.
            var messageToOverwrite = olderVersionsOfCurrentMessage.FirstOrDefault();
            if (messageToOverwrite == null)
            {
                return false;
            }

            OverwriteMessageInDataStore(message, type, allMessagesFromDataStore, messageToOverwrite);
            return true;
        }

        /// <summary>
        /// Removes every stored entry that has this ResourceId. Like the other operations, the
        /// read and the write here are wrapped in a single lock.
        /// </summary>
        public bool DeleteMessageFromDataStore(InternalMessage message, Type type)
        {
            lock (_dataStoreLockObject)
            {
                // There is no try/catch here, so a read or write exception reaches the caller
                // instead of being logged.
                var doesMessageExist = CheckIfMessageExistInDataStore(message, type, out var currentlyAvailableData);

                if (!doesMessageExist)
                {
                    return false;
                }

                currentlyAvailableData.RemoveAll(x => x.Payload.ResourceId.Equals(message.Payload.ResourceId));

                ClearDataStoreFile(type);
                SaveMessageToDataStore(currentlyAvailableData, type);
                return true;
            }
        }

        /// <summary>
        /// Serializes the whole list as indented JSON; the inner using disposes the StreamWriter
        /// first, which flushes the text before the stream closes.
        /// </summary>
        private void SaveMessageToDataStore(List<InternalMessage> messages, Type type)
        {
            lock (_dataStoreLockObject)
            {
                using (var writeStream = _dataStore.OpenToWrite(type.Name, type))
                using (StreamWriter writer = new StreamWriter(writeStream))
                {
                    var serializer = new JsonSerializer
                    {
                        Formatting = Formatting.Indented
                    };
                    serializer.Serialize(writer, messages);
                }
            }
        }

        /// <summary>
        /// Removes the entry only when it exists, so the first write for a type skips the delete.
        /// </summary>
        private void ClearDataStoreFile(Type type)
        {
            lock (_dataStoreLockObject)
            {
                if (_dataStore.DoesNameExist(type.Name, type))
                {
                    _dataStore.Delete(type.Name, type);
                }
            }
        }

        /// <summary>
        /// Reads the current list and reports whether any entry shares the ResourceId; a null read
        /// result is replaced by a new empty list that callers can add to.
        /// </summary>
        private bool CheckIfMessageExistInDataStore(InternalMessage message, Type type, out List<InternalMessage> currentlyAvailableData)
        {
            currentlyAvailableData = ReadMessagesFromDataStore(type);
            if (currentlyAvailableData != null)
            {
                return currentlyAvailableData.Any(x => x.Payload.ResourceId.Equals(message.Payload.ResourceId));
            }

            currentlyAvailableData = new List<InternalMessage>();
            return false;
        }
    }
}
