// Stand-in for the property updater's gRPC peer: the consumer service over the stored properties.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading.Tasks;
using Garlario.IoT.Client.PropertyUpdater.Proto;
using Grpc.Core;

namespace PropertyUpdaterServer
{
    public class PropertyStore
    {
        public ConcurrentDictionary<PropertyType, PropertyMessage> Properties { get; } = new ConcurrentDictionary<PropertyType, PropertyMessage>();
    }

    public class PropertyUpdateConsumerServiceImpl : PropertyUpdateConsumerService.PropertyUpdateConsumerServiceBase
    {
        private readonly PropertyStore _store;

        public PropertyUpdateConsumerServiceImpl(PropertyStore store)
        {
            _store = store;
        }

        public override Task IsAliveForConsumer(Empty request, IServerStreamWriter<Empty> responseStream, ServerCallContext context)
        {
            return responseStream.WriteAsync(new Empty());
        }

        public override async Task GetPropertyForConsumer(PropertyMessage request, IServerStreamWriter<PropertyMessage> responseStream, ServerCallContext context)
        {
            if (_store.Properties.TryGetValue(request.Type, out var stored))
            {
                await responseStream.WriteAsync(stored);
            }
        }

        public override Task UpdatePropertyForConsumer(PropertyMessage request, IServerStreamWriter<PropertyMessage> responseStream, ServerCallContext context)
        {
            var stored = new PropertyMessage
            {
                Type = request.Type,
                Value = request.Value,
                LastUpdatedOn = string.IsNullOrEmpty(request.LastUpdatedOn)
                    ? DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture)
                    : request.LastUpdatedOn
            };
            _store.Properties[request.Type] = stored;
            return responseStream.WriteAsync(stored);
        }
    }
}
