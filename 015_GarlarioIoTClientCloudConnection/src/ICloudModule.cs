using System;
using System.Collections.Generic;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// A module receiving cloud messages; Validate is the filter and PersistMessages does the
    /// storing.
    /// </summary>
    public interface ICloudModule : IDisposable
    {
        /// <summary>
        /// Name of the cloud module
        /// </summary>
        string NameOfModule { get; }

        /// <summary>
        /// Can this module be used or not
        /// </summary>
        bool ModuleIsActive { get; }

        /// <summary>
        /// Validate which messages should be persisted
        /// Should be true if something was persisted
        /// </summary>
        /// <param name="messages"></param>
        /// <returns>success</returns>
        bool PersistMessages(IEnumerable<InternalMessage> messages);

        /// <summary>
        /// Validate which messages are relevant for this module which can then also be persisted
        /// <remarks>Is a pure function</remarks>
        /// </summary>
        /// <param name="messages"></param>
        /// <returns>List of messages which are valid</returns>
        IEnumerable<InternalMessage> Validate(IEnumerable<InternalMessage> messages);

        /// <summary>
        /// Messages for that module
        /// <remarks>Should not contain messages that should not be resend</remarks>
        /// </summary>
        IList<InternalMessage> GetMessagesForModule { get; }
    }
}
