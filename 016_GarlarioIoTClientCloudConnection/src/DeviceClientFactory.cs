/*
 * Builds a device client for the IoT hub and proves the connection works by sending one test
 * message before returning the client. Both public methods serialise an instrument message to JSON
 * and pass it to TryCreateDeviceClientAsync. That method picks a connection string, logs and
 * swallows any exception, and calls CreateDeviceClientAsync. CreateDeviceClientAsync creates the
 * client through the injected IDeviceClient, races the send against the configured initial
 * timeout, and on success marks the named pipe service as connected. A null result means each
 * transport that was tried failed or timed out.
 */
using System;
using Microsoft.Azure.Devices.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.PipeService;
using Newtonsoft.Json;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.IoTHub
{
    internal class DeviceClientFactory : IDeviceClientFactory
    {
        private readonly INamedPipeService _namedPipeService;
        private readonly IIotHubTimeoutSettings _iotHubTimeoutSettings;
        /// <summary>
        /// Used here only for its CreateFromConnectionString method, which produces the client that
        /// is tested and returned.
        /// </summary>
        private readonly IDeviceClient _myDeviceClient;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly IInstrumentId _instrumentId;
        private readonly ILoggingChannel _logChannel;

        internal DeviceClientFactory(IConfigurationManagementRepository configurationManagementRepository, ILoggingChannelFactory loggingChannelFactory, INamedPipeService namedPipeService, IIotHubTimeoutSettings iotHubTimeoutSettings, IDeviceClient deviceClient, IConnectionSettingsRepository connectionSettingsRepository)
        {
            _namedPipeService = namedPipeService;
            _iotHubTimeoutSettings = iotHubTimeoutSettings;
            _myDeviceClient = deviceClient;
            _connectionSettingsRepository = connectionSettingsRepository;
            // The instrument id is read once here and reused both as the message InstrumentId and
            // as the device id in a derived connection string.
            _instrumentId = configurationManagementRepository.InstrumentId;
            _logChannel = loggingChannelFactory.CreateChannel(typeof(DeviceClientFactory));
        }

        public async Task<IDeviceClient> CreateDeviceClientWithDisconnectMessageAsync()
        {
            // The disconnect notice is a warning-level live message whose payload is a one-element
            // list, unlike the plain "Connected" string sent by the connection variant.
            var disconnectMessage = new LiveMessagePayload
            {
                DateTime = DateTime.Now,
                MessageType = LiveDataTypes.IoTHubConnectionChanged.ToString(),
                Content = "NotConnected",
                MessageSeverity = MessageSeverity.Warning.ToString()
            };
            var disconnectMessages = new List<LiveMessagePayload> { disconnectMessage };
            // The id is formatted as Type-SerialNumber.Size, e.g. Type "A", serial 12 and size 3
            // give "A-12.3"; TryCreateDeviceClientAsync builds the same string as the device id.
            var myTestMessage = new Contracts.Message
            {
                MessageType = Contracts.MessageType.ConnectionMessages.ToString(),
                Payload = disconnectMessages,
                SendTime = DateTime.Now.ToUniversalTime(),
                Version = 1,
                InstrumentId = $"{_instrumentId.Type}-{_instrumentId.SerialNumber}.{_instrumentId.Size}"
            };
            var telemetryDataString = JsonConvert.SerializeObject(myTestMessage);

            // Only HTTP is tried here, and a null result is passed straight to the caller.
            return await TryCreateDeviceClientAsync(TransportType.Http1, telemetryDataString);
        }

        public async Task<IDeviceClient> CreateDeviceClientWithConnectionMessageAsync()
        {
            var myTestMessage = new Contracts.Message
            {
                MessageType = Contracts.MessageType.ApplicationToHost.ToString(),
                Payload = "Connected",
                SendTime = DateTime.Now.ToUniversalTime(),
                Version = 1,
                InstrumentId = $"{_instrumentId.Type}-{_instrumentId.SerialNumber}.{_instrumentId.Size}"
            };
            var telemetryDataString = JsonConvert.SerializeObject(myTestMessage);
            // MQTT over WebSocket is tried first and HTTP only when that attempt returns null, so
            // in the worst case the caller waits through two initial timeouts.
            var deviceClient = await TryCreateDeviceClientAsync(TransportType.Mqtt_WebSocket_Only, telemetryDataString);
            if (deviceClient == null)
            {
                deviceClient = await TryCreateDeviceClientAsync(TransportType.Http1, telemetryDataString);
            }

            return deviceClient;
        }

        private static string ComputeDerivedSymmetricKey(string guid, string deviceId)
        {
            // The GUID string is the HMAC-SHA256 key and the device id is the hashed message; the
            // Base64 form of the hash becomes the device's shared access key.
            using var hmac = new System.Security.Cryptography.HMACSHA256(System.Text.Encoding.UTF8.GetBytes(guid));

            return Convert.ToBase64String(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(deviceId)));
        }

        private async Task<IDeviceClient> TryCreateDeviceClientAsync(TransportType transportType, string testMessageToSend)
        {
            IDeviceClient deviceClient = null;
            var connectionString = _connectionSettingsRepository.Data.OrgManagementInstrumentConnectionString;

            // When both Guid and AppKey are set, the stored connection string is replaced by one
            // built from the hub URI host and the derived key; otherwise the stored string is used
            // unchanged.
            if (!string.IsNullOrEmpty(_connectionSettingsRepository.Data.Guid) && !string.IsNullOrEmpty(_connectionSettingsRepository.Data.AppKey))
            {
                // UriBuilder accepts a bare host name as well as a full URI, and Authority keeps
                // the host plus any non-default port.
                var myUri = new UriBuilder(_connectionSettingsRepository.Data.IoTHubUri).Uri;
                var deviceId = $"{_instrumentId.Type}-{_instrumentId.SerialNumber}.{_instrumentId.Size}";
                connectionString = $"HostName={myUri.Authority};DeviceId={deviceId};SharedAccessKey={ComputeDerivedSymmetricKey(_connectionSettingsRepository.Data.Guid, deviceId)}";
            }
            
            // Failures while converting the message or creating the client are logged and turned
            // into a null result, so the caller can fall back to another transport.
            try
            {
                _logChannel.Log(() => $"Try establish cloud connection with {transportType}", Severity.Debug);
                var testMessage = MessageConverter.ConvertToMessage(testMessageToSend);
                deviceClient = await CreateDeviceClientAsync(connectionString, transportType, testMessage);
            }
            catch (Exception e)
            {
                _logChannel.LogException(() => $"Exception during establishing connection to cloud with {transportType} protocol", e);
            }

            return deviceClient;
        }

        private async Task<IDeviceClient> CreateDeviceClientAsync(string connectionString, TransportType transportType, Microsoft.Azure.Devices.Client.Message testMessageToSend)
        {
            var deviceClient = _myDeviceClient.CreateFromConnectionString(connectionString, transportType);
            var senderTask = deviceClient.SendEventAsync(testMessageToSend);

            // Waits for whichever finishes first, the send or the initial timeout; the send task
            // is not cancelled when the timeout wins.
            await Task.WhenAny(senderTask, Task.Delay(_iotHubTimeoutSettings.TimeOutIoTHubInitial));

            // Only a send that has completed successfully counts; a faulted, cancelled or
            // still-running send leads to null without throwing.
            if (senderTask.Status == TaskStatus.RanToCompletion)
            {
                _logChannel.Log(() => $"Cloud connection established with {transportType} protocol", Severity.Info);
                // This class only ever sets the flag to true and never clears it.
                _namedPipeService.IoTHubIsConnected = true;

                return deviceClient;
            }

            _logChannel.Log(() => $"Establishing cloud connection with {transportType} protocol timed out", Severity.Debug);
            return null;
        }
    }
}
