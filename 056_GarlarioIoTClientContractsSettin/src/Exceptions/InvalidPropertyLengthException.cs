/*
 * Exception named for an invalid property length; it adds no members and passes every argument
 * through to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.Contracts.Settings.Exceptions
{
    [Serializable]
    public class InvalidPropertyLengthException : Exception
    {
        public InvalidPropertyLengthException()
        { }

        public InvalidPropertyLengthException(string message) : base(message)
        { }

        public InvalidPropertyLengthException(string message, Exception inner) : base(message, inner)
        { }

        /// <summary>
        /// Deserialization constructor that pairs with [Serializable], so the exception can be
        /// rebuilt from SerializationInfo.
        /// </summary>
        protected InvalidPropertyLengthException(SerializationInfo info, StreamingContext context) : base(info,context)
        { }
    }
} 
