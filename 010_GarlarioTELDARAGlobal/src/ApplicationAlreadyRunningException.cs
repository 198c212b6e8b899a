using System;
using System.Runtime.Serialization;

namespace Garlario.TELDARA.Global
{
    /// <summary>
    ///     Exception to indicate that the application is already running.
    /// </summary>
    public class ApplicationAlreadyRunningException : ApplicationException
    {
        /// <summary>
        ///     ApplicationAlreadyRunningException constructor.
        /// </summary>
        public ApplicationAlreadyRunningException()
        {
        }

        /// <summary>
        ///     ApplicationAlreadyRunningException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        // ReSharper disable once UnusedMember.Global
        public ApplicationAlreadyRunningException(string message) : base(message)
        {
        }

        /// <summary>
        ///     ApplicationAlreadyRunningException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        /// <param name="innerException">Inner exception</param>
        public ApplicationAlreadyRunningException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        ///     ApplicationAlreadyRunningException constructor.
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        public ApplicationAlreadyRunningException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
