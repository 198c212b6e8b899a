using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.IoT.Client.LiveData.WcfReader.Messages;
using Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter;
using Garlario.MAP.Contracts.Instrument;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.WcfReader
{
    /// <summary>
    /// Reads the live data of the TELDARA driver through a duplex session with its events service
    /// (client endpoint from the configuration file) and queues every callback as a live message.
    /// A lost session is opened again every few seconds; while there is none, no instrument is
    /// connected.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class WcfReader : IFeedReader, ISystemAdapterEventsCallback
    {
        // The events service is the TELDARA driver inside EVOware.
        private const string DEVICE_TYPE = "EVO";
        /// <summary>
        /// This is in milliseconds: the session is checked every 5 s, so a lost session is opened
        /// again within about that time.
        /// </summary>
        private const int RECONNECT_DELAY = 5000;

        private readonly IWCFLiveMessageSender _messageSender;
        private readonly IWCFLiveMessagesFactory _messagesFactory;
        private readonly InstrumentConnection _instrumentConnection;
        private readonly ILoggingChannel _loggingChannel;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private DuplexChannelFactory<ISystemAdapterEvents> _channelFactory;
        private ISystemAdapterEvents _channel;
        private Task _connectTask;
        private bool _alreadyDisposed;

        public WcfReader(IWCFLiveMessageSender messageSender, IWCFLiveMessagesFactory messagesFactory, IInstrumentConnection instrumentConnection, ILoggingChannelFactory loggingChannelFactory)
        {
            _messageSender = messageSender;
            _messagesFactory = messagesFactory;
            // The concrete InstrumentConnection is needed for Connect and Disconnect. Any other
            // IInstrumentConnection implementation throws InvalidCastException here.
            _instrumentConnection = (InstrumentConnection)instrumentConnection;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(WcfReader));
        }

        public void StartReadingFeed(InstrumentId instrumentId)
        {
            _loggingChannel.Log(() => $"Start reading the feed of instrument {instrumentId.Id}", Severity.Information);
            // The task is kept so that Dispose can wait until the loop has ended.
            _connectTask = Task.Run(() => KeepConnected(instrumentId, _cancellationTokenSource.Token));
        }

        public void StopReadingFeed(InstrumentId instrumentId)
        {
            Dispose();
        }

        public void Dispose()
        {
            // Dispose runs at most once. StopReadingFeed calls it too.
            if (_alreadyDisposed)
                return;
            _alreadyDisposed = true;

            // The loop is cancelled and waited for first, so it cannot open a new session after
            // the one below is closed.
            _cancellationTokenSource.Cancel();
            // KeepConnected swallows the cancellation of its delay, so this Wait does not throw
            // because of cancellation.
            _connectTask?.Wait();
            try
            {
                // A failed unsubscribe is only logged, so the session is still closed and the
                // token source disposed.
                _channel?.UnsubscribeEvents();
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Unsubscribing from the events service failed", ex);
            }
            CloseSession();
            _cancellationTokenSource.Dispose();
        }

        private async Task KeepConnected(InstrumentId instrumentId, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // A null channel gives a null state, which also differs from Opened, so the first
                // pass opens a session.
                if (((ICommunicationObject)_channel)?.State != CommunicationState.Opened)
                {
                    // Closing first aborts any old factory, so it is not left beside the new one.
                    CloseSession();
                    OpenSession(instrumentId);
                }

                try
                {
                    // Cancellation ends the delay at once. The loop condition then stops the loop.
                    await Task.Delay(RECONNECT_DELAY, token).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        private void OpenSession(InstrumentId instrumentId)
        {
            try
            {
                // "*" takes the single client endpoint for this contract from the configuration
                // file. InstanceContext(this) routes the service's callbacks to the Publish
                // methods below.
                _channelFactory = new DuplexChannelFactory<ISystemAdapterEvents>(new InstanceContext(this), "*");
                _channel = _channelFactory.CreateChannel();
                _channel.SubscribeEvents(false);
                // The instrument is marked connected only after the subscription succeeded.
                _instrumentConnection.Connect(instrumentId);
                _loggingChannel.Log(() => "Subscribed to the events service", Severity.Information);
            }
            catch (Exception ex)
            {
                _loggingChannel.Log(() => $"Events service not reachable: {ex.Message}", Severity.Debug);
                // After any failure there is no factory, no channel and no connected instrument.
                // The next attempt comes after the delay.
                CloseSession();
            }
        }

        private void CloseSession()
        {
            // Abort does not wait for the service, which may already be gone.
            _instrumentConnection.Disconnect();
            _channelFactory?.Abort();
            _channelFactory = null;
            _channel = null;
        }

        /// <summary>
        /// Callbacks run without a synchronization context and may run in parallel, so
        /// EnqueueMessage can be called from several threads at once.
        /// </summary>
        public void PublishMessage(Message newMessage)
        {
            _messageSender.EnqueueMessage(_messagesFactory.CreatePublishMessage(newMessage));
        }

        public void PublishTELDARAMessage(TELDARAMessage newMessage)
        {
            _messageSender.EnqueueMessage(_messagesFactory.CreatePublishTELDARA(newMessage));
        }

        public void PublishJob(Job changedJob)
        {
            _messageSender.EnqueueMessage(_messagesFactory.CreatePublishJob(changedJob));
        }

        public void PublishUser(string newUserName)
        {
            _messageSender.EnqueueMessage(_messagesFactory.CreatePublishUser(newUserName));
        }

        public void PublishRun(Run changedRun)
        {
            // Runs are the only messages tagged with DEVICE_TYPE.
            _messageSender.EnqueueMessage(_messagesFactory.CreatePublishRun(changedRun, DEVICE_TYPE));
        }

        public void PublishInstrumentId(string newInstrumentId)
        {
            // The reported id is only logged. No message is queued for it.
            _loggingChannel.Log(() => $"Events service reports instrument {newInstrumentId}", Severity.Debug);
        }

        public void ResetMessageAndJobLists()
        {
        }

        public List<string> GetAvailableChannels()
        {
            return new List<string>();
        }

        public List<string> GetRecipientNamesOfChannel(string p_channelName)
        {
            return new List<string>();
        }

        public List<string> GetDisplaySystemURIs()
        {
            return new List<string>();
        }
    }
}
