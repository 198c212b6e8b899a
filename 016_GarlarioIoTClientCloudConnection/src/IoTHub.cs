/*
 * Serialized messages go into two repositories and file paths into an in-memory queue. The send
 * loop started by the constructor drains them, one item per pass, through the device client. Both
 * loops share _deviceClient: an exception in the send loop disposes and clears it, so the send
 * loop reconnects and the old receive loop leaves at its next check that its client is still
 * current. Dispose cancels the shared token, waits a bounded time for both loops, and then
 * disconnects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.PipeService;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

/// <summary>
/// One loop connects to the hub and sends: live data first, then the remaining messages (archived
/// entries before current ones), then the queued file uploads. An entry leaves its queue only after
/// the hub took it, so a lost connection keeps it for the next attempt. While connected, a second
/// loop hands cloud-to-device messages to the cloud modules.
/// </summary>
internal class IoTHub : IIoTHub
{
    /// <summary>
    /// The wait before reconnecting grows by CloudConnectionTimeoutIncrement per failed attempt, up to
    /// this many increments.
    /// </summary>
    private const int MAX_RECONNECT_INCREMENTS = 12;

    private readonly IDeviceClientFactory _deviceClientFactory;
    private readonly IIoTHubRepositories _repositories;
    private readonly INamedPipeService _namedPipeService;
    private readonly ICloudToDeviceMessageHandler _cloudToDeviceMessageHandler;
    private readonly IFileUploader _fileUploader;
    private readonly IIotHubTimeoutSettings _timeoutSettings;
    private readonly ILoggingChannel _loggingChannel;
    /// <summary>
    /// Lives in memory only; a path is removed once its upload returned or the file turned out to
    /// be missing.
    /// </summary>
    private readonly ConcurrentQueue<string> _filesToUpload = new ConcurrentQueue<string>();
    private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    private readonly Task _sendTask;
    /// <summary>
    /// Null while there is no connection; the send loop sets it and Disconnect clears it.
    /// </summary>
    private IDeviceClient _deviceClient;
    private Task _receiveTask;
    private bool _alreadyDisposed;

    public IoTHub(IDeviceClientFactory deviceClientFactory, IIoTHubRepositories repositories,
        ILoggingChannelFactory loggingChannelFactory, INamedPipeService namedPipeService,
        ICloudToDeviceMessageHandler cloudToDeviceMessageHandler, IFileUploader fileUploader,
        IIotHubTimeoutSettings timeoutSettings)
    {
        _deviceClientFactory = deviceClientFactory;
        _repositories = repositories;
        _namedPipeService = namedPipeService;
        _cloudToDeviceMessageHandler = cloudToDeviceMessageHandler;
        _fileUploader = fileUploader;
        _timeoutSettings = timeoutSettings;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(IoTHub));

        // Called before the send loop is started, so it runs ahead of any connection attempt.
        _cloudToDeviceMessageHandler.SendMessageToAllCloudModules();
        _sendTask = Task.Run(() => SendLoopAsync(_cancellationTokenSource.Token));
    }

    public Dictionary<string, string> LastKnownPropertyValues { get; } = new Dictionary<string, string>();

    public void EnqueueMessageToSend(object message, MessageType messageType)
    {
        var instrumentId = _repositories.ConfigurationManagementRepository.InstrumentId;
        // SendTime is the moment of enqueueing in UTC, not of sending; InstrumentId reads e.g.
        // "X-123.4" for Type "X", SerialNumber "123" and Size "4".
        var telemetryDataString = JsonConvert.SerializeObject(new Message
        {
            MessageType = messageType.ToString(),
            Payload = message,
            SendTime = DateTime.Now.ToUniversalTime(),
            Version = 1,
            InstrumentId = $"{instrumentId.Type}-{instrumentId.SerialNumber}.{instrumentId.Size}"
        });

        // Only LiveData goes to the live repository; every other type shares the remaining one.
        ICloudMessageRepository repository = messageType == MessageType.LiveData
            ? _repositories.LiveDataCloudMessageRepository
            : _repositories.RemainingCloudMessageRepository;
        repository.EnqueueSave(telemetryDataString);
    }

    public void EnqueueFileToUpload(string absoluteFilePath)
    {
        _filesToUpload.Enqueue(absoluteFilePath);
    }

    private async Task SendLoopAsync(CancellationToken token)
    {
        // Reset to 0 after each successful connect, so backoff restarts from one increment.
        var reconnectDelay = 0;
        while (!token.IsCancellationRequested)
        {
            try
            {
                if (_deviceClient == null)
                {
                    _deviceClient = await _deviceClientFactory.CreateDeviceClientWithConnectionMessageAsync();
                    if (_deviceClient == null)
                    {
                        // With the 5000 ms increment the waits are 5000, 10000, 15000 ms and so
                        // on, capped at 12 × 5000 = 60000 ms.
                        reconnectDelay = Math.Min(reconnectDelay + _timeoutSettings.CloudConnectionTimeoutIncrement,
                            MAX_RECONNECT_INCREMENTS * _timeoutSettings.CloudConnectionTimeoutIncrement);
                        _loggingChannel.Log(() => $"No connection to IoT Hub, next attempt in {reconnectDelay} ms.", Severity.Warning);
                        await Task.Delay(reconnectDelay, token);
                        continue;
                    }

                    reconnectDelay = 0;
                    // The local copy lets the receive loop compare its own client with the field
                    // and stop once a reconnect replaced it.
                    var connectedClient = _deviceClient;
                    _receiveTask = Task.Run(() => ReceiveLoopAsync(connectedClient, token));
                }

                // The && chain sends at most one item per pass and checks live data again before
                // anything else, so new live data overtakes a backlog of remaining messages and
                // files.
                if (!await SendNextMessageAsync(_repositories.LiveDataCloudMessageRepository) &&
                    !await SendNextMessageAsync(_repositories.RemainingCloudMessageRepository) &&
                    !await UploadNextFileAsync())
                {
                    // Only reached when all three sources were empty; the token lets Dispose end
                    // this wait early.
                    await Task.Delay(_timeoutSettings.CommunicationWithCloudTimeout, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Communication with IoT Hub failed, the connection is established again.", e);
                // Clearing the client makes the next pass reconnect; an entry whose send failed
                // was never dequeued and is sent again.
                Disconnect();
            }
        }
    }

    private async Task<bool> SendNextMessageAsync(ICloudMessageRepository repository)
    {
        // DequeueSave takes from the archive first, so the message is peeked from the same queue.
        var archiveData = repository.GetNextArchiveData();
        var queue = archiveData.Any() ? archiveData : repository.Data;
        // An empty queue returns false so the caller moves on to the next source.
        if (!queue.TryPeek(out var telemetryDataString))
        {
            return false;
        }

        var sendTask = _deviceClient.SendEventAsync(MessageConverter.ConvertToMessage(telemetryDataString));
        // A timeout throws into the send loop's catch, which disconnects; DequeueSave is skipped,
        // so the message stays queued.
        if (await Task.WhenAny(sendTask, Task.Delay(_timeoutSettings.TimeOutIoTHub)) != sendTask)
        {
            throw new TimeoutException($"Sending a message to IoT Hub took longer than {_timeoutSettings.TimeOutIoTHub} ms.");
        }

        // Awaiting the finished task rethrows its exception, if any, before the entry is removed.
        await sendTask;
        repository.DequeueSave();
        return true;
    }

    private async Task<bool> UploadNextFileAsync()
    {
        if (!_filesToUpload.TryPeek(out var absoluteFilePath))
        {
            return false;
        }

        // A missing file is logged and still dequeued below, and true is returned so the loop goes
        // on without the idle wait.
        if (File.Exists(absoluteFilePath))
        {
            var sasUriResponse = await _deviceClient.GetFileUploadSasUriAsync(Path.GetFileName(absoluteFilePath));
            // An exception here leaves the path queued and, through the send loop, forces a
            // reconnect.
            await _fileUploader.UploadFileAsync(absoluteFilePath, _deviceClient, sasUriResponse);
        }
        else
        {
            _loggingChannel.Log(() => $"File {absoluteFilePath} to upload does not exist.", Severity.Warning);
        }

        _filesToUpload.TryDequeue(out _);
        return true;
    }

    private async Task ReceiveLoopAsync(IDeviceClient deviceClient, CancellationToken token)
    {
        // Ends on cancellation or as soon as Disconnect or a reconnect replaced the client this
        // loop was started with.
        while (!token.IsCancellationRequested && deviceClient == _deviceClient)
        {
            try
            {
                var receiveTask = deviceClient.ReceiveAsync();
                // A poll that times out only starts the next receive; the delay takes the token,
                // so cancellation wakes the loop.
                if (await Task.WhenAny(receiveTask, Task.Delay(_timeoutSettings.CloudToDeviceTimeout, token)) != receiveTask)
                {
                    continue;
                }

                var message = await receiveTask;
                if (message == null)
                {
                    continue;
                }

                try
                {
                    var resourceId = _cloudToDeviceMessageHandler.PersistMessageForModules(Encoding.UTF8.GetString(message.GetBytes()));
                    _loggingChannel.Log(() => $"Cloud to device message {resourceId} received.", Severity.Debug);
                }
                catch (Exception e)
                {
                    // A message that cannot be read never will be, so it is completed all the same.
                    _loggingChannel.LogException(() => "Cloud to device message could not be handled.", e);
                }

                // Reached whether handling succeeded or not, so a message is completed once it was
                // received.
                await deviceClient.CompleteAsync(message);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // The loop keeps running; a disposed client makes the condition above false and
                // ends it.
                _loggingChannel.LogException(() => "Receiving cloud to device messages failed.", e);
            }
        }
    }

    private void Disconnect()
    {
        _namedPipeService.IoTHubIsConnected = false;
        var deviceClient = _deviceClient;
        // The field is cleared before disposing, so the receive loop already sees its client
        // replaced.
        _deviceClient = null;
        deviceClient?.Dispose();
    }

    public void Dispose()
    {
        // A second call returns here, so the shutdown steps run once.
        if (_alreadyDisposed)
        {
            return;
        }

        _alreadyDisposed = true;
        _cancellationTokenSource.Cancel();
        try
        {
            // Wait returns false after the timeout instead of throwing; only faulted tasks cause
            // the AggregateException.
            Task.WhenAll(new[] { _sendTask, _receiveTask }.Where(x => x != null))
                .Wait(_timeoutSettings.CloudCommunicationTaskDispose);
        }
        catch (AggregateException e)
        {
            _loggingChannel.LogException(() => "IoT Hub tasks ended with an exception.", e);
        }

        Disconnect();
        // The hub is told that the instrument goes offline.
        using (_deviceClientFactory.CreateDeviceClientWithDisconnectMessageAsync().Result)
        {
        }

        // Disposed last, after both loops have stopped or the wait ran out.
        _cancellationTokenSource.Dispose();
    }
}
