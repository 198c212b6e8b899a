using System;
using System.Runtime.Serialization;

namespace Garlario.TELDARA.Global
{
    /// <summary>
    ///     Exception to indicate that the Evo adapter is not reachable.
    /// </summary>
    public class EvoAdapterConnectionException : ApplicationException
    {
        /// <summary>
        ///     EvoAdapterConnectionException constructor.
        /// </summary>
        public EvoAdapterConnectionException()
        {
        }

        /// <summary>
        ///     EvoAdapterConnectionException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        // ReSharper disable once UnusedMember.Global
        public EvoAdapterConnectionException(string message) : base(message)
        {
        }

        /// <summary>
        ///     EvoAdapterConnectionException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        /// <param name="innerException">Inner exception</param>
        public EvoAdapterConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        ///     EvoAdapterConnectionException constructor.
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        public EvoAdapterConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
