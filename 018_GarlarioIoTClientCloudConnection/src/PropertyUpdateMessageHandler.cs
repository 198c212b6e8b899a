/*
 * Nothing runs until ListenPropertyUpdateCloudMessages starts the background loop; a second call
 * finds the task already set and does nothing. Each pass reads the property update messages kept
 * under ICloudModule, possibly writes the alias into the connection settings, and deletes each
 * message it handles. Dispose only cancels the token, and the loop ends at its next check.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.PropertyUpdater
{
    /// <summary>
    /// Every 500 ms applies the stored property updates to the connection settings and removes them
    /// from the store. The alias is the one property the cloud updates; an update older than the
    /// stored alias is dropped.
    /// </summary>
    internal class PropertyUpdateMessageHandler : IPropertyUpdateMessageHandler, IDisposable
    {
        private const int CHECK_FOR_MESSAGES_DELAY = 500;
        private const string ALIAS_PROPERTY_TYPE = "Alias";

        private readonly ILoggingChannel _loggingChannel;
        private readonly ICloudMessageDataStore _cloudMessageDataStore;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private Task _listenTask;

        public PropertyUpdateMessageHandler(ILoggingChannelFactory loggingChannelFactory,
            ICloudMessageDataStore cloudMessageDataStore,
            IConnectionSettingsRepository connectionSettingsRepository)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PropertyUpdateMessageHandler));
            _cloudMessageDataStore = cloudMessageDataStore;
            _connectionSettingsRepository = connectionSettingsRepository;
        }

        public void ListenPropertyUpdateCloudMessages()
        {
            if (_listenTask != null)
            {
                return;
            }

            var token = _cancellationTokenSource.Token;
            _listenTask = Task.Run(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        // An exception is logged and the loop continues; messages not yet deleted
                        // are handled again on the next pass.
                        ApplyPropertyUpdates();
                    }
                    catch (Exception e)
                    {
                        _loggingChannel.LogException(() => "Applying property updates failed.", e);
                    }

                    // Waiting on the token's wait handle returns at once when Dispose cancels,
                    // instead of sleeping the full 500 ms.
                    token.WaitHandle.WaitOne(CHECK_FOR_MESSAGES_DELAY);
                }
            });
        }

        private void ApplyPropertyUpdates()
        {
            // Ascending by LastUpdatedOn, so with several alias updates the newest one is applied
            // last.
            var propertyUpdates = _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule))
                .Where(x => x.MessageType == MessageType.PropertyUpdate.ToString())
                .OrderBy(x => x.Payload.LastUpdatedOn)
                .ToList();

            foreach (var message in propertyUpdates)
            {
                var payload = message.Payload;
                var settings = _connectionSettingsRepository.Data;
                // The type match ignores case, so "alias" counts; an update with the same
                // timestamp as the stored one is dropped.
                if (string.Equals(payload.Type, ALIAS_PROPERTY_TYPE, StringComparison.OrdinalIgnoreCase) &&
                    payload.LastUpdatedOn > settings.AliasLastUpdatedOn)
                {
                    settings.Alias = payload.Value;
                    settings.AliasLastUpdatedOn = payload.LastUpdatedOn;
                    _connectionSettingsRepository.TrySaveChanges(1);
                    _loggingChannel.Log(() => $"Alias updated by property update {payload.ResourceId}.", Severity.Info);
                }

                // Every property update is deleted after its turn, whether applied, stale, or of
                // another type.
                _cloudMessageDataStore.DeleteMessageFromDataStore(message, typeof(ICloudModule));
            }
        }

        public void Dispose()
        {
            _cancellationTokenSource.Cancel();
        }
    }
}
