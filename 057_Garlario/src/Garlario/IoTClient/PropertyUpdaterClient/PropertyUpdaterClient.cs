/*
 * Wraps the property updater's consumer calls behind an async client. Each call goes through the
 * injected wrapper as a server stream, but only its first response message is read. That read is
 * gated by a single cancellation source, which DisposeAsync cancels. Values move between
 * ClientProperty and the protocol's PropertyMessage by matching enum names and by formatting or
 * parsing the timestamp text. Updates are checked against the alias length rule before anything is
 * sent.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Garlario.IoT.Client.PropertyUpdater.Proto;
using Garlario.IoTClient.Contracts.Settings;
using Garlario.IoTClient.Contracts.Settings.Exceptions;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.PropertyUpdaterClient
{
    /// <summary>
    /// Client class which represents Property Updater
    /// </summary>
    public class PropertyUpdaterClient : IClientSettings, IAsyncDisposable
    {
        /// <summary>
        /// This is the inclusive upper bound on a property value's length: a 50-character value
        /// passes, and a 51-character value is rejected by ValidateProperty.
        /// </summary>
        private const int ALIAS_PROPERTY_LENGTH = 50;
        private bool _alreadyDisposed;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// This source is shared by all three calls. Once DisposeAsync has cancelled it, each call
        /// skips reading its stream and returns its default result.
        /// </summary>
        private readonly CancellationTokenSource _ctsForResponseStream;
        private readonly IPropertyUpdaterClientWrapper _propertyUpdaterClientWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyUpdaterClient"/> class.
        /// </summary>
        public PropertyUpdaterClient(ILoggingChannelFactory loggingChannelFactory, IPropertyUpdaterClientWrapper propertyUpdaterClientWrapper)
        {
            _ctsForResponseStream = new CancellationTokenSource();
            _propertyUpdaterClientWrapper = propertyUpdaterClientWrapper;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PropertyUpdaterClient));
        }

        /// <summary>
        /// Checks if the remote server is running
        /// </summary>
        /// <returns>Returns TRUE if the remote server is running; else returns FALSE</returns>
        public async Task<bool> IsServerRunningAsync()
        {
            var result = false;
            try
            {
                // The using declaration disposes the call when the method returns, and any
                // streamed messages after the first are never read.
                using var call = _propertyUpdaterClientWrapper.IsAliveForConsumer();
                // An empty stream or a cancelled source leaves the result false without logging.
                // Only RpcException is caught here, so any other failure propagates to the caller.
                if (!_ctsForResponseStream.IsCancellationRequested &&
                    await call.ResponseStream.MoveNext(_ctsForResponseStream.Token))
                {
                    result = true;
                    _loggingChannel.Log(() => "Server is running", Severity.Info);
                }
            }
            catch (RpcException rpcException)
            {
                result = false;
                _loggingChannel.LogException(() => "Server is not running", rpcException);
            }

            return result;
        }

        /// <summary>
        /// Gets the current value of the property.
        /// </summary>
        /// <param name="type">The client property type.</param>
        /// <returns> A client property which has the value of the property.</returns>
        public async Task<ClientProperty> GetPropertyAsync(ClientPropertyType type)
        {
            // This fallback is returned when the source is cancelled or the stream yields nothing:
            // it has an empty value and DateTime.MinValue. An RpcException is not caught here and
            // reaches the caller.
            var result = new ClientProperty(type, string.Empty, DateTime.MinValue);
            using var call = _propertyUpdaterClientWrapper.GetPropertyForConsumer(new PropertyMessage { Type = ToPropertyType(type) });
            if (!_ctsForResponseStream.IsCancellationRequested &&
                await call.ResponseStream.MoveNext(_ctsForResponseStream.Token))
            {
                result = ToClientProperty(call.ResponseStream.Current);
                _loggingChannel.Log(() => $"Get current value for {type}: {result.Value}", Severity.Info);
            }

            return result;
        }

        /// <summary>
        /// Sets the specified value to the property.
        /// </summary>
        /// <param name="property">The client property</param>
        /// <returns> A client property which has the updated value of the property.</returns>
        /// <exception cref="InvalidPropertyLengthException">An updated property with invalid length of property value</exception>
        public async Task<ClientProperty> UpdatePropertyAsync(ClientProperty property)
        {
            // Validation runs before the call is created, so a rejected value is never sent to the
            // server.
            ValidateProperty(property);
            var result = new ClientProperty(property.Type, string.Empty, DateTime.MinValue);
            using var call = _propertyUpdaterClientWrapper.UpdatePropertyForConsumer(ToPropertyMessage(property));
            if (!_ctsForResponseStream.IsCancellationRequested &&
                await call.ResponseStream.MoveNext(_ctsForResponseStream.Token))
            {
                result = ToClientProperty(call.ResponseStream.Current);
                // The log shows the value that was requested, not the value the server returned in
                // result.
                _loggingChannel.Log(() => $"Update value for {property.Type}: {property.Value}", Severity.Info);
            }

            return result;
        }

        /// <summary>
        /// Disposes property updater client
        /// </summary>
        public ValueTask DisposeAsync()
        {
            // The flag makes repeated disposal a no-op, so the source is cancelled and disposed
            // only once. The work is synchronous, and a completed ValueTask is returned.
            if (_alreadyDisposed)
            {
                return default;
            }

            _alreadyDisposed = true;

            _ctsForResponseStream.Cancel();
            _ctsForResponseStream.Dispose();
            return default;
        }

        private void ValidateProperty(ClientProperty property)
        {
            // A null property, an empty value or a value longer than ALIAS_PROPERTY_LENGTH is
            // rejected, and the same message is both logged and thrown.
            if (property == null || string.IsNullOrEmpty(property.Value) || property.Value.Length > ALIAS_PROPERTY_LENGTH)
            {
                _loggingChannel.Log(() => $"Alias should not be empty and length should not exceeded {ALIAS_PROPERTY_LENGTH} characters.", Severity.Error);
                throw new InvalidPropertyLengthException($"Alias should not be empty and length should not exceeded {ALIAS_PROPERTY_LENGTH} characters.");
            }
        }
        private static PropertyMessage ToPropertyMessage(ClientProperty property)
        {
            if (property == null)
            {
                return null;
            }

            var result = new PropertyMessage
            {
                Type = ToPropertyType(property.Type),
                Value = property.Value
            };
            // A default timestamp leaves LastUpdatedOn unset in the message. Any other timestamp
            // is written with the invariant culture and six fractional-second digits.
            if (!property.LastUpdatedOn.Equals(default))
            {
                result.LastUpdatedOn = property.LastUpdatedOn.ToString("yyyy/MM/dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            }

            return result;
        }

        private static ClientProperty ToClientProperty(PropertyMessage property)
        {
            if (property == null)
            {
                return null;
            }

            var lastUpdatedOn = DateTime.UtcNow;
            // A missing timestamp keeps the current UTC time. A text that fails to parse also gets
            // it, because TryParse overwrites the out value on failure, which is why the time is
            // reassigned on the next line. Parsing uses the current culture.
            if (property.LastUpdatedOn != null && !property.LastUpdatedOn.Equals(null) &&
                !DateTime.TryParse(property.LastUpdatedOn, out lastUpdatedOn))
            {
                lastUpdatedOn = DateTime.UtcNow;
            }

            return new ClientProperty(ToClientPropertyType(property.Type), property.Value, lastUpdatedOn);
        }

        private static PropertyType ToPropertyType(ClientPropertyType clientProperty)
        {
            // The two enums are mapped by member name, ignoring case. A ClientPropertyType member
            // whose name has no match in PropertyType raises InvalidCastException.
            if (!Enum.TryParse(clientProperty.ToString(), ignoreCase: true, out PropertyType propertyType))
            {
                throw new InvalidCastException("Could not able to convert to Property Type");
            }

            return propertyType;
        }

        private static ClientPropertyType ToClientPropertyType(PropertyType propertyType)
        {
            // This mirrors ToPropertyType in the other direction, so the member names of the two
            // enums must stay aligned.
            if (!Enum.TryParse(propertyType.ToString(), ignoreCase: true, out ClientPropertyType clientPropertyType))
            {
                throw new InvalidCastException("Could not able to convert to Client Property Type");
            }

            return clientPropertyType;
        }
    }
}
