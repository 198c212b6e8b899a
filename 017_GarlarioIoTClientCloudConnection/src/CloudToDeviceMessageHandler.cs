using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.MessageHandlers.Converter;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoT.Client.CloudConnection.MessageHandlers
{
	/// <summary>
	/// The real implementation of the receive cloud to device message handling.
	/// </summary>
	public class CloudToDeviceMessageHandler : ICloudToDeviceMessageHandler, IDisposable
	{
		private const int PERSIST_MESSAGE_TIMEOUT = 500;
		private readonly ILoggingChannel _loggingChannel;
		private readonly ICloudMessageDataStore _cloudMessageDataStore;
		private readonly CancellationTokenSource _provideMessageCancellationTokenSource;
		private readonly List<ICloudModule> _cloudModules;
		private bool _alreadyDisposed;

		/// <summary>
		/// Constructor to create a real implementation for the <see cref="ICloudToDeviceMessageHandler"/> interface.
		/// </summary>
		/// <param name="loggingChannelFactory">The logging channel.</param>
		/// <param name="cloudMessageDataStore">The message data store.</param>
		/// <param name="cloudModules">List of all available cloud modules.</param>
		public CloudToDeviceMessageHandler([SingleInstance]ILoggingChannelFactory loggingChannelFactory, ICloudMessageDataStore cloudMessageDataStore, IEnumerable<ICloudModule> cloudModules)
		{
			_loggingChannel = loggingChannelFactory.CreateChannel(typeof(CloudToDeviceMessageHandler));
			_cloudMessageDataStore = cloudMessageDataStore;
			_provideMessageCancellationTokenSource = new CancellationTokenSource();
			_cloudModules = cloudModules.ToList();
		}

		/// <summary>
		/// Send the message to the listening cloud modules (which are inside this device).
		/// The messages will be transferred and it should be possible to handle the next one.
		/// </summary>
		public void SendMessageToAllCloudModules()
		{
			// The returned task is not awaited, and each call starts another polling loop sharing
			// the same token.
			Task.Factory.StartNew(async () =>
			{
				await PersistMessageInModuleDataStoreAsync(_provideMessageCancellationTokenSource.Token);
			});
		}

		/// <summary>
		/// Persist the given message to the <see cref="ICloudMessageDataStore"/>.
		/// </summary>
		/// <param name="message">The message to be persisted.</param>
		/// <returns>The ResourceId of the message, used to identify the message for this device.</returns>
		public string PersistMessageForModules(string message)
		{
			var convertedMessage = MessageConverter.ConvertToInternalMessage(message);
			_loggingChannel.Log(() => $"Receive message: {convertedMessage.Payload.ResourceId}");

			// An existing message is updated in place; a new one is added only when no update took
			// place.
			var messageAlreadyAvailableInDataStore = UpdateMessageIfPossible(convertedMessage);
			if (!messageAlreadyAvailableInDataStore)
			{
				messageAlreadyAvailableInDataStore = _cloudMessageDataStore.AddMessageToDataStore(convertedMessage, typeof(CloudToDeviceMessageHandler));
			}

			convertedMessage.MessagePersisted = true;
			_loggingChannel.Log(() => $"Message {convertedMessage.Payload.ResourceId} was persisted: {messageAlreadyAvailableInDataStore}");

			// An empty string signals that the message was neither updated nor added.
			if (!messageAlreadyAvailableInDataStore)
			{
				return string.Empty;
			}

			return convertedMessage.Payload.ResourceId;
		}

		/// <summary>
		/// Update the message in the data store, if there a message with the given CorrelationId is available.
		/// </summary>
		/// <param name="message">The message which will be update in the data store.</param>
		/// <returns>true if the message was update, else false.</returns>
		public bool UpdateMessageIfPossible(InternalMessage message)
		{
			return _cloudMessageDataStore.UpdateMessageIfPossible(message, typeof(CloudToDeviceMessageHandler));
		}

		/// <summary>
		/// Get all messages which are available in the message data store.
		/// </summary>
		/// <returns>All messages which are currently in the data store.</returns>
		public IList<InternalMessage> GetMessagesFromDataStore()
		{
			return _cloudMessageDataStore.GetMessagesFromDataStore(typeof(CloudToDeviceMessageHandler));
		}

		/// <summary>
		/// Delete the given message from the data store.
		/// </summary>
		/// <param name="message">The message which should be deleted.</param>
		/// <returns>true if the message was successfully deleted from the data store.</returns>
		public bool DeleteMessageFromDataStore(InternalMessage message)
		{
			return _cloudMessageDataStore.DeleteMessageFromDataStore(message, typeof(CloudToDeviceMessageHandler));
		}

		internal void StopSharingMessageToModules()
		{
			_provideMessageCancellationTokenSource?.Cancel();
			_provideMessageCancellationTokenSource?.Dispose();
		}

		private async Task PersistMessageInModuleDataStoreAsync(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				// On cancellation Delay throws, which ends the loop through an exception rather
				// than through the while condition.
				await Task.Delay(PERSIST_MESSAGE_TIMEOUT, token);

				// Without modules the cycle is skipped entirely, so no purging happens either.
				if (!_cloudModules.Any())
				{
					continue;
				}

				try
				{
					var messages = GetRemoteDeploymentMessagesFromDataStore();
					if (messages == null || !messages.Any())
					{
						continue;
					}

					var listOfAllProcessableMessages = CreateListOfProcessableMessages(messages);

					// Purging runs before delivery and only on messages that are not processable, so a
					// message that is about to be delivered is never aged out here.
					DeleteMessagesWhichPassLifeTime(messages, listOfAllProcessableMessages);
					PersistMessagesInModulesAndDeleteIfPersisted(listOfAllProcessableMessages);
				}
				catch (Exception ex)
				{
					_loggingChannel.Log(() => $"Providing messages to modules failed: {ex}");
				}
			}
		}

		private void DeleteMessagesWhichPassLifeTime(IEnumerable<InternalMessage> messages, IEnumerable<InternalMessage> allProcessableMessages)
		{
			var notProcessableMessages = messages.Except(allProcessableMessages).ToList();
			var toDeleteMessages = new List<InternalMessage>();
			foreach (var m in notProcessableMessages)
			{
				var messageSendTime = m.SendTime;
				// Today starts at midnight, so with a lifetime of 7 days a message sent 8 days ago
				// at noon is 7.5 days old and is deleted.
				if (DateTime.Today.Subtract(messageSendTime).TotalDays > _cloudMessageDataStore.MessageLifeTimeInDays)
				{
					toDeleteMessages.Add(m);
				}
			}

			toDeleteMessages.ForEach(x => DeleteMessageFromDataStore(x));
		}

		private List<InternalMessage> CreateListOfProcessableMessages(List<InternalMessage> messages)
		{
			var remoteDeploymentMessages = messages.Where(x => x.MessageType == MessageType.RemoteDeployment.ToString()).ToList();
			// Every message other than RemoteDeployment is processable at once; only RemoteDeployment
			// messages can be held back as part of a set.
			var allProcessableMessages = new List<InternalMessage>(messages.ToList().Except(remoteDeploymentMessages).ToList());

			var multipleMessages = new List<InternalMessage>();

			foreach (var message in remoteDeploymentMessages)
			{
				// A RemoteDeployment message declaring one part or fewer stands alone and is delivered
				// without waiting.
				if (message.Payload.NumberOfMessages <= 1)
				{
					allProcessableMessages.Add(message);
				}
				else
				{
					multipleMessages.Add(message);
				}
			}

			if (!multipleMessages.Any())
			{
				return allProcessableMessages;
			}

			// Only the set with the highest NumberOfMessages is considered per cycle, so smaller
			// sets wait until that set has been delivered or purged.
			var ordered = multipleMessages.OrderByDescending(x => x.Payload.NumberOfMessages).ToList();
			var highestNumberOfMessagesValue = ordered.First().Payload.NumberOfMessages;

			var candidateMessages = ordered.Where(x => x.Payload.NumberOfMessages == highestNumberOfMessagesValue).ToList();

			// A multi-part set is released only when the stored parts are a whole multiple of the count
			// each part declares, e.g. three messages each with NumberOfMessages 3; with two of them the set
			// keeps waiting for the third.
			if (candidateMessages.Count % highestNumberOfMessagesValue == 0)
			{
				var listOfMessagesWithTheirDependencies = ReturnListOfMessagesWithTheirDependencies(candidateMessages);
				allProcessableMessages.AddRange(listOfMessagesWithTheirDependencies);
			}

			return allProcessableMessages;
		}

		private List<InternalMessage> ReturnListOfMessagesWithTheirDependencies(List<InternalMessage> listOfAllMessages)
		{
			var finallyAllProcessableMessages = new List<InternalMessage>();

			var withDependencies = listOfAllMessages.Where(x => x.Payload.Manifest.Dependencies != null && x.Payload.Manifest.Dependencies.Any()).ToList();
			var withoutDependencies = listOfAllMessages.Except(withDependencies).ToList();

			finallyAllProcessableMessages.AddRange(withoutDependencies);

			foreach (var message in withDependencies)
			{
				if (DependencyTreeIsComplete(message, listOfAllMessages, new List<InternalMessage>()))
				{
					finallyAllProcessableMessages.Add(message);
				}
			}

			return finallyAllProcessableMessages;
		}

		private bool DependencyTreeIsComplete(InternalMessage messageToCheck, List<InternalMessage> allMessages, List<InternalMessage> allVisitedMessages)
		{
			var allDependenciesToCheck = messageToCheck.Payload.Manifest.Dependencies;

			// A message without dependencies is a complete leaf, which ends the recursion.
			if (allDependenciesToCheck == null || !allDependenciesToCheck.Any())
			{
				return true;
			}

			allVisitedMessages.Add(messageToCheck);

			var leafCounter = 0;
			foreach (var dependency in allDependenciesToCheck)
			{
				// Dependencies are looked up by UpgradeCode within the candidate set only, so a
				// dependency stored elsewhere counts as missing.
				var dependencyToCheck = allMessages.FirstOrDefault(x => x.Payload.Manifest.UpgradeCode.Equals(dependency.UpgradeCode, StringComparison.InvariantCulture));
				//in this case we have to break and do nothing with the messages. 
				var dependencyTreeIsComplete = false;

				if (dependencyToCheck is not null)
				{
					// Each branch gets its own copy of the visited path, so only a message reached
					// again along the same path ends the whole check with false.
					if (!allVisitedMessages.Contains(dependencyToCheck))
					{
						dependencyTreeIsComplete = DependencyTreeIsComplete(dependencyToCheck, allMessages, new List<InternalMessage>(allVisitedMessages));
					}
					else
					{
						//circle dependency
						return false;
					}
				}

				if (dependencyTreeIsComplete)
				{
					leafCounter++;
				}
			}

			// The tree is complete only if every dependency was found and is itself complete; one
			// missing dependency blocks the message.
			return leafCounter == allDependenciesToCheck.Count;
		}

		private void PersistMessagesInModulesAndDeleteIfPersisted(List<InternalMessage> listOfAllProcessableMessages)
		{
			if (!listOfAllProcessableMessages.Any())
			{
				return;
			}

			var activeCloudModules = _cloudModules.Where(x => x.ModuleIsActive).ToList();

			foreach (var cloudModule in activeCloudModules)
			{
				var validatedMessages = cloudModule.Validate(listOfAllProcessableMessages).ToList();

				if (!validatedMessages.Any())
				{
					continue;
				}

				cloudModule.PersistMessages(validatedMessages);
			}

			// With no active module nothing was delivered, so the messages stay stored for a later
			// cycle.
			if (!activeCloudModules.Any())
			{
				return;
			}

			// Once any module is active, all processable messages are deleted, including those
			// that no module validated.
			foreach (var message in listOfAllProcessableMessages)
			{
				DeleteMessageFromDataStore(message);
			}
		}

		private List<InternalMessage> GetRemoteDeploymentMessagesFromDataStore()
		{
			var messages = GetMessagesFromDataStore();
			if (messages == null)
			{
				return null;
			}

			return messages.Where(xx =>
				xx.MessageType == MessageType.RemoteDeployment.ToString() ||
				xx.MessageType == MessageType.DeviceRemoteDeployment.ToString() ||
				xx.MessageType == MessageType.PropertyUpdate.ToString() ||
				xx.MessageType == MessageType.RemoteUpdate.ToString()).ToList();
		}

        public void Dispose()
		{
			Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
		{
			// Only the explicit Dispose call releases the token source; there is no finalizer
			// work.
			if (!disposing)
			{
				return;
			}

			if (_alreadyDisposed)
			{
				return;
			}

			_alreadyDisposed = true;

			_provideMessageCancellationTokenSource?.Cancel();
			_provideMessageCancellationTokenSource?.Dispose();
		}
	}
}
