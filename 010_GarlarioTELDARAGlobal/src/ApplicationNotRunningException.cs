using System;
using System.Runtime.Serialization;

namespace Garlario.TELDARA.Global
{
    /// <summary>
    ///     Exception to indicate that application is not running.
    /// </summary>
    public class ApplicationNotRunningException : ApplicationException
    {
        /// <summary>
        ///     ApplicationNotRunningException constructor.
        /// </summary>
        public ApplicationNotRunningException()
        {
        }

        /// <summary>
        ///     ApplicationNotRunningException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        // ReSharper disable once UnusedMember.Global
        public ApplicationNotRunningException(string message) : base(message)
        {
        }

        /// <summary>
        ///     ApplicationNotRunningException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        /// <param name="innerException">Inner exception</param>
        public ApplicationNotRunningException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        ///     ApplicationNotRunningException constructor.
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        public ApplicationNotRunningException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
