/*
 * Turns instrument, run, user and message updates into flat text records and passes them one at a
 * time to a named-pipe client. Every public publish or send method formats a string and hands it
 * to EnqueueMessage. EnqueueMessage escapes newlines, adds the record to a concurrent queue and
 * restarts a keep-alive timer, which queues "Ping" after 15 seconds with nothing sent. A
 * background loop started in the constructor peeks the oldest record while an instrument is
 * connected, opens a fresh output pipe, waits for a reader, writes the record and only then
 * removes it from the queue. Dispose cancels that loop, which stops and closes the timer when it
 * exits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Instrument;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.MAP.LiveData
{
    /// <summary>
    /// The three feed interfaces share one queue, so records from all of them go out in the order
    /// they were enqueued.
    /// </summary>
    internal class PipeWriter : IInstrumentInfoFeed, IMessageFeed, ISystemStatusFeed, IDisposable
    {
        private readonly IInstrumentConnection _instrumentConnection;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// The head record stays queued until its write succeeds, so a failed write is retried with
        /// the same record and later records wait behind it.
        /// </summary>
        private readonly ConcurrentQueue<string> _writeQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Milliseconds the loop sleeps when no instrument is connected or the queue is empty.
        /// </summary>
        private const int DEQUE_DELAY = 500;
        /// <summary>
        /// Milliseconds without an enqueue before a "Ping" is queued; every enqueue restarts this
        /// countdown.
        /// </summary>
        private const int KEEP_ALIVE_PING_INTERVAL = 15000;
        /// <summary>
        /// Placed between the text and the comma-joined recipient list in the Custom* records.
        /// </summary>
        private const string RECIPIENTS = "Recipients:";

        /// <summary>
        /// Computed from the first connected instrument on the first send and reused from then on.
        /// </summary>
        private string? _pipeServerName;
        /// <summary>
        /// StartNew with an async delegate yields a task whose result is the inner loop task.
        /// </summary>
        private readonly Task<Task> _emptyQueTask;
        private readonly CancellationTokenSource _emptyQueCancellationTokenSource;
        private System.Timers.Timer? _keepAlivePingTimer;
        /// <summary>
        /// Makes the disposing cleanup run at most once.
        /// </summary>
        private bool _alreadyDisposed;

        internal PipeWriter(IInstrumentConnection instrumentConnection,
            ILoggingChannelFactory loggingChannelFactory)
        {
            _instrumentConnection = instrumentConnection;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PipeWriter));

            _emptyQueCancellationTokenSource = new CancellationTokenSource();
            // The loop runs on the thread pool until the cancellation source is cancelled.
            _emptyQueTask = Task.Factory.StartNew(EmptyQueueAsync);
            StartKeepAlivePing();
        }

        private void StartKeepAlivePing()
        {
            _keepAlivePingTimer = new System.Timers.Timer();
            _keepAlivePingTimer.Interval = KEEP_ALIVE_PING_INTERVAL;
            _keepAlivePingTimer.Elapsed += KeepAlivePingTimer_Elapsed;
            _keepAlivePingTimer.Start();
        }

        /// <summary>
        /// The ping goes through EnqueueMessage, which restarts the timer, so pings repeat every 15
        /// s while nothing else is sent.
        /// </summary>
        private void KeepAlivePingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _loggingChannel.Log(() => $"PipeWriter 'KeepAlivePingTimer_Elapsed()' called. 'Ping' will be send.", Contracts.Services.Logging.Severity.Debug);
            EnqueueMessage("Ping");
        }

        public void PublishCurrentUser(string userId)
        {
            EnqueueMessage($"CurrentUserName/Id:{userId}");
        }

        public void PublishRun(RunInfo run)
        {
            // The fields are joined without separators, so the reader must split on the labels;
            // invariant culture keeps the time format independent of the machine locale.
            EnqueueMessage($"RunName:{run.Name}StartTime:{run.StartTime.ToString(CultureInfo.InvariantCulture)}" +
                $"EstimatedEndTime:{run.EstimatedEndTime.ToString(CultureInfo.InvariantCulture)}" +
                $"RunState:{run.State.ToString()}");
        }

        public void PublishSystemState(SystemState state)
        {
            EnqueueMessage($"SystemState:{state.ToString()}");
        }

        /// <summary>
        /// Sends message and uses a default severity based on the message type
        /// </summary>
        public void SendSystemMessage(string message, MessageType messageType)
        {
            // Listed types get a default severity and unlisted types get Undefined, while
            // Undefined itself throws.
            MessageSeverity severity;
            switch (messageType)
            {
                // Info
                case MessageType.NewLot:
                case MessageType.CustomInfo:
                case MessageType.UserLogIn:
              case MessageType.CarrierPositionUpdate:
                case MessageType.MeasurementDataUpdate:
                case MessageType.ResultsUpdate:
                    severity = MessageSeverity.Information;
                    break;
                // Warning
                case MessageType.ErrorLog:
                case MessageType.SupplyLevelsUpdate:
                case MessageType.SafetyEvent:
                case MessageType.HotelStatus:
                case MessageType.InstrumentStatusUpdate:
                    severity = MessageSeverity.Warning;
                    break;
                // Error
                case MessageType.CustomError:
                case MessageType.ProtocolEvent:
                case MessageType.SystemEvent:
                    severity = MessageSeverity.Error;
                    break;
                case MessageType.Undefined:
                    throw new ArgumentException("Default severity can not be determined.", nameof(messageType));
                default:
                    severity = MessageSeverity.Undefined;
                    break;
            }
            EnqueueMessage($"SystemMessage:{message}MessageType:{messageType.ToString()}MessageSeverity:{severity.ToString()}");
        }

        public void SendSystemMessage(string message, MessageType messageType, MessageSeverity messageSeverity)
        {
            EnqueueMessage($"SystemMessage:{message}MessageType:{messageType.ToString()}MessageSeverity:{messageSeverity.ToString()}");
        }

        public void SetInstrumentAlias(string alias)
        {
            EnqueueMessage($"Alias:{alias}");
        }

        public void SetWebcamUri(Uri webcamUri)
        {
            // A null Uri gives "Uri:" with an empty value.
            EnqueueMessage($"Uri:{webcamUri?.ToString()}");
        }

        public void SendComment(string message, IEnumerable<string> recipients = null)
        {
            EnqueueMessage($"CustomComment:{message}{RECIPIENTS}{GetRecipientsAsString(recipients)}");
        }

        public void SendInfo(string message, IEnumerable<string> recipients = null)
        {
            EnqueueMessage($"CustomInfo:{message}{RECIPIENTS}{GetRecipientsAsString(recipients)}");
        }

        public void SendWarning(string message, IEnumerable<string> recipients = null)
        {
            EnqueueMessage($"CustomWarning:{message}{RECIPIENTS}{GetRecipientsAsString(recipients)}");
        }

        public void SendError(string message, IEnumerable<string> recipients = null)
        {
            EnqueueMessage($"CustomError:{message}{RECIPIENTS}{GetRecipientsAsString(recipients)}");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cancellation is requested before the wait so that the loop can see it and leave its
        /// while condition.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;

            _emptyQueCancellationTokenSource.Cancel();
            _emptyQueTask.Wait();
            _emptyQueCancellationTokenSource.Dispose();
            _emptyQueTask.Dispose();
        }

        /// <summary>
        /// For ["a","b"] the result is "a,b"; null gives an empty string, so the record ends with
        /// "Recipients:" and nothing after it.
        /// </summary>
        private static string? GetRecipientsAsString(IEnumerable<string> recipients)
        {
            if (recipients == null)
            {
                return string.Empty;
            }

            return string.Join(",", recipients);
        }

        private void EnqueueMessage(string message)
        {
            // Only the platform newline sequence is replaced: on Windows "a\r\nb" becomes
            // "a&lf;b", but a lone "\n" is left as it is.
            _writeQueue.Enqueue(message.Replace(Environment.NewLine, "&lf;"));
            // Stop followed by Start restarts the full interval.
            _keepAlivePingTimer!.Stop(); // reset time
            _keepAlivePingTimer.Start();
        }

        private async Task EmptyQueueAsync()
        {
            _loggingChannel.Log(() => $"Start emptying the queue", Contracts.Services.Logging.Severity.Debug);

            while (!_emptyQueCancellationTokenSource.IsCancellationRequested)
            {
                // Peek rather than dequeue, so the record is removed only after it has been
                // flushed.
                if (_instrumentConnection.ConnectedInstrument != null && _writeQueue.TryPeek(out var message))
                {
                    SetupServerName();
                    // Each record is awaited to completion, including the wait for a client, and
                    // cancellation is not checked during that wait.
                    await SendMessageToClientAsync(message!).ConfigureAwait(false);
                }
                else
                {
                    // don't thight loop, let's delay the next check
                    await Task.Delay(DEQUE_DELAY);
                }
            }
            // The timer is shut down only after the loop observes cancellation.
            _keepAlivePingTimer!.Stop();
            _keepAlivePingTimer.Close();
        }

        private void SetupServerName()
        {
            if (_pipeServerName != null)
            {
                return;
            }
            // If we get here there is always connected instrument:
            var instrumentId = _instrumentConnection.ConnectedInstrument.InstrumentId;
            var idx = instrumentId.Id.LastIndexOf(',');
            // Takes the text after the last comma, e.g. Id "A,B,123" gives "TELDARA_123"; with no
            // comma LastIndexOf is -1 and the whole Id is used.
            _pipeServerName = "TELDARA_" + instrumentId.Id.Substring(idx + 1);
        }

        private async Task SendMessageToClientAsync(string message)
        {
            try
            {
                // A new single-instance server is created for each record, so a reader must
                // connect once per record.
                using (var pipeServer =
                    new NamedPipeServerStream(_pipeServerName!, PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    // No cancellation token is passed, so this wait ends only when a client
                    // connects or the call fails.
                    await pipeServer.WaitForConnectionAsync().ConfigureAwait(false);
                    // Disposing the writer at the end of this block also disposes the pipe stream.
                    using (var writer = new StreamWriter(pipeServer))
                    {
                        await writer.WriteAsync(message).ConfigureAwait(false);
                        await writer.FlushAsync().ConfigureAwait(false);
                        // Message was successfully flushed, can be removed
                        _writeQueue.TryDequeue(out _);
                    }
                    pipeServer.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the record stays at the head, so the next
                // iteration retries it without the delay.
                _loggingChannel.LogException(() => $"Exception during Flush of dequeued value", ex);
            }
        }
    }
}
