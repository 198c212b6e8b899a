/*
 * Receives live-data messages for one instrument over a local named pipe and routes them to the
 * instrument-info, message and system-status feeds. StartReadingFeed starts a background loop that
 * connects as a pipe client, reads each connection's text to its end and passes it to ProcessLine,
 * which tries the prefix parsers in turn. A five-second timer publishes a Stopped system state
 * whenever no message has arrived for over 60 seconds. Dispose and StopReadingFeed cancel the loop
 * and wait on the reading task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.IoT.Client.LiveData.PipeReader.Properties;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Instrument;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.PipeReader
{
	/// <summary>
	///     PipeReader for Live Data
	/// </summary>
	public class PipeReader : IFeedReader
	{
		/// <summary>
		/// Milliseconds each Connect attempt waits for the pipe server before the loop retries.
		/// </summary>
		private const int CONNECT_TIMEOUT = 500;
		/// <summary>
		/// Separator between the message text and the comma-separated recipient list in Custom*
		/// lines.
		/// </summary>
		private const string RECIPIENTS = "Recipients:";
		private const string PING_MESSAGE = "Ping";
		private readonly IInstrumentInfoFeed _infoFeed;
		private readonly IMessageFeed _messageFeed;
		private readonly ISystemStatusFeed _systemFeed;
		private readonly ILoggingChannel _loggingChannel;
		private bool _alreadyDisposed;
		private readonly CancellationTokenSource _readingFromPipeTokenSource;
		private Task _readingTask;
		/// <summary>
		/// Written by the reading loop and read by the timer's Elapsed handler on another thread;
		/// DateTime.MinValue means nothing has been received yet.
		/// </summary>
		private DateTime _lastMessageRecieveDateTime;


		/// <summary>
		///     Init pipeReader, read message types
		/// </summary>
		public PipeReader(IInstrumentInfoFeed infoFeed, IMessageFeed messageFeed, ISystemStatusFeed systemFeed, ILoggingChannelFactory logging)
		{
			_infoFeed = infoFeed;
			_messageFeed = messageFeed;
			_systemFeed = systemFeed;
			_readingFromPipeTokenSource = new CancellationTokenSource();
			_loggingChannel = logging.CreateChannel(typeof(PipeReader));
		}

		/// <summary>
		///     Dispose
		/// </summary>
		public void Dispose()
		{
			if (_alreadyDisposed)
				return;
			_alreadyDisposed = true;
			// Cancellation is signalled before the wait so the read loop's condition can turn
			// false, and the token source is disposed only after the wait.
			_readingFromPipeTokenSource.Cancel();
			_readingTask?.Wait();
			_readingFromPipeTokenSource.Dispose();
			_readingTask?.Dispose();
		}

		/// <summary>
		///     Start reading pipe and send commands to corresponding interface
		/// </summary>
		public void StartReadingFeed(InstrumentId instrumentId)
		{
			// The pipe name uses only the text after the last comma of the instrument id, e.g.
			// "Lab,42" gives "TELDARA_42"; with no comma the whole id is used.
			var pipeName = "TELDARA_" + instrumentId.Id.Substring(instrumentId.Id.LastIndexOf(',') + 1);
			_loggingChannel.Log(() => $"Enter StartReadingFeed, name of Pipe: {pipeName}", Severity.Debug);

			// The loop runs on a task-pool task, and Dispose waits on the stored task.
			_readingTask = Task.Factory.StartNew(() => StartReadingFromNamedPipe(pipeName));
		}

		/// <summary>
		///     Cancel reading Pipe
		/// </summary>
		public void StopReadingFeed(InstrumentId instrumentId)
		{
			// The instrument id is ignored, and a second call returns at once through
			// _alreadyDisposed.
			Dispose();
		}

		private async Task StartReadingFromNamedPipe(string pipeName)
		{
			try
			{
				_loggingChannel.Log(() => "Waiting for server...", Severity.Debug);
				// Starting at MinValue makes the first timer tick publish Stopped unless a message
				// has already arrived, because the gap then far exceeds 60 seconds.
				_lastMessageRecieveDateTime = DateTime.MinValue;
				var heartBeatTimer = new System.Timers.Timer();
				heartBeatTimer.Interval = 5000;
				heartBeatTimer.Elapsed += CheckIfControlApplicationIsRunning;
				heartBeatTimer.Start();
				// Cancellation is checked only between connections. A failed Connect costs up to
				// CONNECT_TIMEOUT before the next check, and ReadToEndAsync takes no token, so an
				// open connection ends only when the writer closes it.
				while (!_readingFromPipeTokenSource.IsCancellationRequested)
				{
					using (var pipeServerStream = new NamedPipeClientStream(".", pipeName, PipeDirection.In, PipeOptions.Asynchronous))
					{
						try
						{
							pipeServerStream.Connect(CONNECT_TIMEOUT);
						}
						catch
						{
							continue; //Lets try again
						}
 
						using (var sr = new StreamReader(pipeServerStream))
						{
							string line;
							try
							{
								// Each connection carries one message: everything written until
								// the writer closes is processed as a single line.
								line = await sr.ReadToEndAsync().ConfigureAwait(false);
							}
							catch (IOException)
							{
								// On Unix a connect can land on the writer's previous pipe instance
								// while it closes; that connection is reset unread, so connect again.
								continue;
							}
							_lastMessageRecieveDateTime = DateTime.Now;
							ProcessLine(line);
						}

						pipeServerStream.Close();
					}
				}

				heartBeatTimer.Stop();
				heartBeatTimer.Close();
			}
			catch (Exception e)
			{
				_loggingChannel.LogException(() => "Exception during StartReadingFromNamedPipe", e);
			}
		}

		private void CheckIfControlApplicationIsRunning(object sender, System.Timers.ElapsedEventArgs e)
		{
			var diff = DateTime.Now.Subtract(_lastMessageRecieveDateTime);
			// Example: a last message 61 s ago gives TotalSeconds 61 > 60, so Stopped is
			// published, and again on every 5 s tick until a new message resets the time.
			if (diff.TotalSeconds > 60)
			{
				_systemFeed.PublishSystemState(SystemState.Stopped);
			}
		}

		private bool StartsWith(string line, string pattern, out string remainder)
		{
			if (line.StartsWith(pattern))
			{
				// The pattern is stripped and each "&lf;" marker in the rest becomes a line break,
				// so multi-line values survive the single-line framing.
				remainder = line.Substring(pattern.Length).Replace("&lf;", Environment.NewLine);
				return true;
			}
			remainder = null;
			return false;
		}

		private bool TryProcessInstrumentInfo(string line)
		{
			string value;
			if (StartsWith(line, "Alias:", out value))
			{
				_infoFeed.SetInstrumentAlias(value);
				return true;
			}
			if (StartsWith(line, "Uri:", out value))
			{
				// A relative or malformed URI returns false, so ProcessLine tries the remaining
				// parsers and logs the line as unparsed.
				if (!Uri.TryCreate(value, UriKind.Absolute, out var webcamUri))
					return false;
				_infoFeed.SetWebcamUri(webcamUri);
				return true;
			}
			return false;
		}

		private bool TryProcessMessage(string line)
		{
			string remainder;
			if (StartsWith(line, "CustomComment:", out remainder))
			{
				// Expected shape is "<text>Recipients:<a,b>"; e.g. "CustomInfo:Hi
				// Recipients:ann,bob" sends "Hi " to ann and bob. Without the marker the method
				// returns false and the line ends up reported as unparsed.
				var offset = remainder.IndexOf(RECIPIENTS, StringComparison.Ordinal);
				if (offset < 0)
					return false;
				var message = remainder.Substring(0, offset);
				_messageFeed.SendComment(message, GetRecipients(remainder.Substring(offset + RECIPIENTS.Length)));
			}
			else if (StartsWith(line, "CustomInfo:", out remainder))
			{
				var offset = remainder.IndexOf(RECIPIENTS, StringComparison.Ordinal);
				if (offset < 0)
					return false;
				var message = remainder.Substring(0, offset);
				_messageFeed.SendInfo(message, GetRecipients(remainder.Substring(offset + RECIPIENTS.Length)));

			}
			else if (StartsWith(line, "CustomWarning:", out remainder))
			{
				var offset = remainder.IndexOf(RECIPIENTS, StringComparison.Ordinal);
				if (offset < 0)
					return false;
				var message = remainder.Substring(0, offset);
				_messageFeed.SendWarning(message, GetRecipients(remainder.Substring(offset + RECIPIENTS.Length)));

			}
			else if (StartsWith(line, "CustomError:", out remainder))
			{
				var offset = remainder.IndexOf(RECIPIENTS, StringComparison.Ordinal);
				if (offset < 0)
					return false;
				var message = remainder.Substring(0, offset);
				_messageFeed.SendError(message, GetRecipients(remainder.Substring(offset + RECIPIENTS.Length)));
			}
			else
			{
				return false;
			}

			return true;
		}

		private void ProcessLine(string line)
		{
			// Ping matches case-insensitively, so "PING" counts too. The parsers below run in
			// order and stop at the first one that accepts the line.
			if (string.Compare(line, PING_MESSAGE, StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				//just a heartBeat message to check if the server is still running -->Nothing to do
				_loggingChannel.Log(() => $"'{PING_MESSAGE}' received.", Severity.Debug);
			}
			else if (TryProcessInstrumentInfo(line) || TryProcessMessage(line) || TryProcessSystemStatus(line))
			{
			}
			else
			{
				_loggingChannel.Log(() => $"Could not parse line: '{line}'", Severity.Error);
			}
		}

		private bool TryProcessSystemStatus(string line)
		{
			string value;
			if (StartsWith(line, "CurrentUserName/Id:", out value))
			{
				_systemFeed.PublishCurrentUser(value);
			}
			else if (StartsWith(line, "SystemState:", out value))
			{
				ReadSystemState(value);
			}
			else if (StartsWith(line, "SystemMessage:", out value))
			{
				ReadSystemMessage(value);
			}
			else if (StartsWith(line, "RunName:", out value))
			{
				ReadRunInfo(value);
			}
			else
			{
				return false;
			}
			return true;
		}

		private void ReadRunInfo(string remainder)
		{
			// Expected shape is "<name>StartTime:<start>EstimatedEndTime:<end>RunState:<state>";
			// e.g. for "Run7StartTime:..." the name is "Run7", startTimePrefixOffset is 4 and
			// startTimeOffset is 14.
			var startTimePrefixOffset = remainder.IndexOf("StartTime:", StringComparison.Ordinal);
			var startTimeOffset = startTimePrefixOffset + "StartTime:".Length;
			var endTimePrefixOffset = remainder.IndexOf("EstimatedEndTime:", StringComparison.Ordinal);
			var endTimeOffset = endTimePrefixOffset + "EstimatedEndTime:".Length;
			var runStatePrefixOffset = remainder.IndexOf("RunState:", StringComparison.Ordinal);
			var stateOffset = runStatePrefixOffset + "RunState:".Length;

			// Requires all three markers in order without overlap; a missing marker gives -1,
			// which fails these comparisons.
			if (startTimePrefixOffset < 0 || endTimePrefixOffset < startTimeOffset || runStatePrefixOffset < endTimeOffset)
			{
				_loggingChannel.Log(() => $"{remainder} could not be parsed as a run.", Severity.Error);
				return;
			}

			var name = remainder.Substring(0, startTimePrefixOffset);
			var startString = remainder.Substring(startTimeOffset, endTimePrefixOffset - startTimeOffset);
			var endString = remainder.Substring(endTimeOffset, runStatePrefixOffset - endTimeOffset);
			var stateString = remainder.Substring(stateOffset);
			// State names match case-insensitively, and both times are parsed with invariant
			// culture, so their format does not depend on the machine's locale.
			if (Enum.TryParse(stateString, true, out RunState state) && DateTime.TryParse(startString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None ,out var startTime)
			    && DateTime.TryParse(endString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var endTime))
			{
				_systemFeed.PublishRun(new RunInfo(name, startTime, endTime, state));
			}
			else
			{
				_loggingChannel.Log(() => $"{remainder} could not be parsed as a run.", Severity.Error);
			}


		}

		private void ReadSystemState(string value)
		{
			if (Enum.TryParse(value, true, out SystemState systemState))
			{
				_systemFeed.PublishSystemState(systemState);
			}
			else
			{
				_loggingChannel.Log(() => $"{value} is not a recognized system state", Severity.Error);
			}
		}

		private void ReadSystemMessage(string line)
		{
			// Expected shape is "<text>MessageType:<type>MessageSeverity:<severity>"; a missing
			// MessageSeverity gives -1, which is below typeOffset and is rejected.
			var splitOffset = line.IndexOf("MessageType:", StringComparison.Ordinal);
			var typeOffset = splitOffset + "MessageType:".Length;
			var severityOffset = line.IndexOf("MessageSeverity:", StringComparison.Ordinal);
			if (splitOffset < 0 || severityOffset < typeOffset)
			{
				_loggingChannel.Log(() => $"{line} could not be parsed as a system message.", Severity.Error);
				return;
			}
			var typeString = line.Substring(typeOffset, severityOffset - typeOffset);
			var severityString = line.Substring(severityOffset + "MessageSeverity:".Length);
			if (Enum.TryParse(typeString, true, out MessageType messageType) && Enum.TryParse(severityString, true, out MessageSeverity severity))
			{
				var messageText = line.Substring(0, splitOffset);
				_systemFeed.SendSystemMessage(messageText, messageType, severity);
			}
			else
			{
				_loggingChannel.Log(() => $"{typeString} is not a recognized message type.", Severity.Error);
			}

		}

		/// <summary>
		///     Get recipients list from string
		/// </summary>
		private IEnumerable<string> GetRecipients(string recipients)
		{
			// Entries are not trimmed, so "ann, bob" yields " bob", and an empty tail gives no
			// recipients.
			return string.IsNullOrEmpty(recipients) ? Enumerable.Empty<string>() : recipients.Split(',');
		}
	}
}
