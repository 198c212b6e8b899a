using System;
using System.Runtime.Serialization;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    ///     Represents the exception for the case that a registry value is missing.
    /// </summary>
    /// <seealso cref="Exception" />
    [Serializable]
    public class RegistryValueMissingException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryValueMissingException"/> class.
        /// </summary>
        public RegistryValueMissingException()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryValueMissingException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RegistryValueMissingException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryValueMissingException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public RegistryValueMissingException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryValueMissingException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected RegistryValueMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
