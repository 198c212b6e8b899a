/*
 * Exception subclass carrying a message and, optionally, an inner exception, both handed to the
 * base constructor.
 */
using System;

namespace Garlario.MAP.Contracts.Application.Deployment
{
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message)
        {
        }

        public ConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
