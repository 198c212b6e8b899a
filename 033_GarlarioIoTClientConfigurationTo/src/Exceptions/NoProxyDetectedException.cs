/*
 * Exception signalling that no proxy was detected. It carries an optional message and inner
 * exception, with a protected constructor used when deserializing.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoT.Client.ConfigurationTool.Exceptions
{
    [Serializable]
    public class NoProxyDetectedException: Exception
    {
        public NoProxyDetectedException()
        {
        }

        public NoProxyDetectedException(string message) : base(message)
        {
        }

        public NoProxyDetectedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected NoProxyDetectedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
