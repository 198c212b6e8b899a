/*
 * Wraps the generated gRPC client for the property-update consumer service, building one channel
 * that sends calls through a gRPC-Web handler to the configured server address. The three call
 * methods forward straight to that client and return server-streaming calls for the caller to
 * read. Dispose starts shutting the channel down once and does not wait for it. A null
 * configuration leaves no channel or client.
 */
using System;
using System.Net.Http;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using static Garlario.IoT.Client.PropertyUpdater.Proto.PropertyUpdateConsumerService;
using Garlario.IoTClient.Contracts.Settings;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.PropertyUpdaterClient
{
    public class PropertyUpdaterClientWrapper : IPropertyUpdaterClientWrapper, IDisposable
    {
        private bool _alreadyDisposed;

        private readonly GrpcChannel _grpcChannel;
        private readonly PropertyUpdateConsumerServiceClient _grpcClient;

        public PropertyUpdaterClientWrapper(ILoggingChannelFactory loggingChannelFactory, IPropertyUpdaterClientConfiguration clientConfiguration)
        {
            ILoggingChannel loggingChannel = loggingChannelFactory.CreateChannel(typeof(PropertyUpdaterClientWrapper));
            // With a null configuration both fields stay null, and Dispose later skips the
            // shutdown.
            if (clientConfiguration == null)
            {
                return;
            }
            // When using gRpc with insecure connection you have to set this due to .Net Core 3.0.0 (https://grpc.io/docs/guides/performance/)
            AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2UnencryptedSupport", true);
            // The HTTP/2 switch above is set process-wide before the channel is created, so it is
            // already in effect for this channel.
            _grpcChannel = GrpcChannel.ForAddress(clientConfiguration.ServerAddress, new GrpcChannelOptions
            {
                HttpHandler = new GrpcWebHandler(new HttpClientHandler())
            });
            _grpcClient = new PropertyUpdateConsumerServiceClient(_grpcChannel);
            loggingChannel.Log(() => "Successfully created Grpc Client", Severity.Info);
        }

        /// <summary>
        /// The service takes no request data, so an empty message is sent.
        /// </summary>
        public Grpc.Core.AsyncServerStreamingCall<Garlario.IoT.Client.PropertyUpdater.Proto.Empty> IsAliveForConsumer()
        {
            return _grpcClient.IsAliveForConsumer(new Garlario.IoT.Client.PropertyUpdater.Proto.Empty());
        }

        public Grpc.Core.AsyncServerStreamingCall<Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> GetPropertyForConsumer(Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage property)
        {
            return _grpcClient.GetPropertyForConsumer(property);
        }

        public Grpc.Core.AsyncServerStreamingCall<Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage> UpdatePropertyForConsumer(Garlario.IoT.Client.PropertyUpdater.Proto.PropertyMessage property)
        {
            return _grpcClient.UpdatePropertyForConsumer(property);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns every Dispose call after the first into a no-op.
            if (_alreadyDisposed) return;
            _alreadyDisposed = true;

            // The client is null only when the constructor returned early, which also leaves the
            // channel null.
            if (_grpcClient == null) return;

            // The shutdown task is discarded, so Dispose returns before the channel has finished
            // closing.
            _ = _grpcChannel.ShutdownAsync();
        }
    }
}
