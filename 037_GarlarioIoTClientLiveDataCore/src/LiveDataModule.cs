/*
 * Announces an instrument's live-data session and runs its feed reader for the module's lifetime.
 * On construction it puts three metadata messages in one batch on the IoT hub send queue:
 * controlling application, alias and webcam URL. It then starts the feed reader for the instrument
 * ID taken from the settings. Dispose stops that same feed and disposes the reader, once only.
 */
using System;
using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.MAP.Contracts.Instrument;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.Core
{
    public class LiveDataModule : IClientModule
    {
        private readonly IFeedReader _feedReader;
        private readonly InstrumentId _instrumentId;
        private readonly IIoTHub _iotHub;

        /// <summary>
        /// Makes every Dispose call after the first a no-op.
        /// </summary>
        private bool _alreadyDisposed;
        private string _currentTimeZone = string.Empty;

        /// <summary>
        /// Construction has side effects: the metadata messages are enqueued and feed reading
        /// starts here, so the instance must be disposed to stop the feed.
        /// </summary>
        public LiveDataModule(ILoggingChannelFactory loggingChannelFactory, IFeedReader feedReader, ILiveDataSettings liveDataSettings, IIoTHub iotHub)
        {
            if (feedReader == null)
                throw new ArgumentNullException(nameof(feedReader));

            _iotHub = iotHub;
            _feedReader = feedReader;

            ILoggingChannel Logger = loggingChannelFactory.CreateChannel(typeof(LiveDataModule));
            Logger.Log(() => "Starting LiveDataModule", Severity.Information);

            // Metadata is enqueued before the feed reader is started.
            SendMetaData(liveDataSettings);

            // Kept in a field so Dispose stops the same instrument that was started.
            _instrumentId = new InstrumentId(liveDataSettings.InstrumentId);
            _feedReader.StartReadingFeed(_instrumentId);

            Logger.Log(() => "LiveDataModule started", Severity.Information);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #region Helpers

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path does any work.
            if (!disposing)
                return;

            if (_alreadyDisposed)
                return;

            // Set before stopping the feed, so a later call returns early even if StopReadingFeed
            // throws.
            _alreadyDisposed = true;

            _feedReader.StopReadingFeed(_instrumentId);
            _feedReader?.Dispose();
        }

        private void SendMetaData(ILiveDataSettings liveDataSettings)
        {
            // One UTC timestamp is shared by all three messages.
            DateTime now = DateTime.Now.ToUniversalTime();


            List<LiveMessagePayload> messages = new List<LiveMessagePayload>()
            {
                new LiveMessagePayload()
                {
                    DateTime = now,
                    MessageType = LiveMessageType.ControlApplicationName.ToString(),
                    Content = liveDataSettings.ControllingApplication,
                    MessageSeverity = MessageSeverity.Other.ToString(),
                },
                new LiveMessagePayload()
                {
                    DateTime = now,
                    MessageType = LiveMessageType.InstrumentName.ToString(),
                    Content = liveDataSettings.Alias,
                    MessageSeverity = MessageSeverity.Other.ToString()
                },
                new LiveMessagePayload()
                {
                    DateTime = now,
                    MessageType =LiveMessageType.Webcam.ToString(),
                    Content = liveDataSettings.WebcamUrl,
                    MessageSeverity = MessageSeverity.Other.ToString()
                }
            };

            // All three messages go to the hub in one call, tagged as LiveData.
            _iotHub.EnqueueMessageToSend(messages, MessageType.LiveData);
        }
        #endregion
    }
}
