using System;
using System.Runtime.Serialization;

namespace Garlario.TELDARA.Global
{
    /// <summary>
    ///     Exception to indicate errors while parsing the State.cfg.
    /// </summary>
    public class StateConfigurationException : ApplicationException
    {
        /// <summary>
        ///     StateConfigurationException constructor.
        /// </summary>
        public StateConfigurationException()
        {
        }

        /// <summary>
        ///     StateConfigurationException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        // ReSharper disable once UnusedMember.Global
        public StateConfigurationException(string message) : base(message)
        {
        }

        /// <summary>
        ///     StateConfigurationException constructor.
        /// </summary>
        /// <param name="message">Error description</param>
        /// <param name="innerException">Inner exception</param>
        public StateConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        ///     StateConfigurationException constructor.
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        public StateConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
