/*
 * A serializable exception type with no state of its own; each constructor passes its arguments
 * unchanged to the matching Exception constructor.
 */
using System;

namespace Garlario.IoT.Client.Common.Auth0.Exceptions
{
    [Serializable]
    public class Auth0ServiceException : Exception
    {
        public Auth0ServiceException() : base() { }
        public Auth0ServiceException(string message) : base(message) { }

        public Auth0ServiceException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Rebuilds an instance from serialized data, which the Serializable attribute requires for
        /// deserialization.
        /// </summary>
        protected Auth0ServiceException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
