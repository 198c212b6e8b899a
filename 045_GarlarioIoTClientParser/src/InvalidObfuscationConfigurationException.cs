/*
 * Defines an internal exception type with the usual constructor set: none, a message, a message
 * plus inner exception, and a serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoT.Client.Parser;

[Serializable]
internal class InvalidObfuscationConfigurationException : Exception
{
    public InvalidObfuscationConfigurationException()
    {
    }

    public InvalidObfuscationConfigurationException(string message)
        : base(message)
    {
    }

    public InvalidObfuscationConfigurationException(string message, Exception inner)
        : base(message, inner)
    {
    }

    /// <summary>
    /// Called when a serialized instance is rebuilt; the base Exception restores the stored state.
    /// </summary>
    protected InvalidObfuscationConfigurationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
