// Stand-in for the Azure IoT Hub device SDK: Message (body bytes and the properties the client sets).
namespace Microsoft.Azure.Devices.Client
{
    public sealed class Message
    {
        private readonly byte[] _body;

        public Message(byte[] byteArray)
        {
            _body = byteArray ?? new byte[0];
        }

        public string ContentType { get; set; }

        public string ContentEncoding { get; set; }

        /// <summary>
        /// The stand-in keeps the inbox file path here, so CompleteAsync can take it out of the inbox.
        /// </summary>
        public string LockToken { get; internal set; }

        public byte[] GetBytes()
        {
            return (byte[])_body.Clone();
        }
    }
}
