// Stand-in for the Azure IoT Hub device SDK: transport types and settings the client passes on.
// The stand-in hub is a local folder, so every transport reaches it the same way.
using System.Net;

namespace Microsoft.Azure.Devices.Client
{
    public enum TransportType
    {
        Http1,
        Mqtt_WebSocket_Only
    }

    public interface ITransportSettings
    {
        TransportType GetTransportType();
    }

    public sealed class Http1TransportSettings : ITransportSettings
    {
        public IWebProxy Proxy { get; set; }

        public TransportType GetTransportType()
        {
            return TransportType.Http1;
        }
    }

    public sealed class MqttTransportSettings : ITransportSettings
    {
        private readonly TransportType _transportType;

        public MqttTransportSettings(TransportType transportType)
        {
            _transportType = transportType;
        }

        public IWebProxy Proxy { get; set; }

        public TransportType GetTransportType()
        {
            return _transportType;
        }
    }
}
