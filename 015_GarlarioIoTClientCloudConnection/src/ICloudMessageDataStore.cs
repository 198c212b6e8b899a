using System;
using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    ///     Data store to persist messages
    ///     When a message should be presisted, it needs to inherit "WorkFlowMessageBase"
    /// </summary>
    public interface ICloudMessageDataStore
    {
        #region Properties

        /// <summary>
        ///     When will the saved messages be automatically deleted in days
        /// </summary>
        /// <value>
        ///     The life time of messages in days. A value of 0 disables this deletion
        /// </value>
        int MessageLifeTimeInDays { get; }

        #endregion

        #region Public methods

        /// <summary>
        ///     Adds the message to data store.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        bool AddMessageToDataStore(InternalMessage message, Type type);

        /// <summary>
        ///     Gets the messages from data store.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        List<InternalMessage> GetMessagesFromDataStore(Type type);

        /// <summary>
        ///     Updates message on disk
        /// </summary>
        /// <param name="message">message to update</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        bool UpdateMessageIfPossible(InternalMessage message, Type type);

        /// <summary>
        ///     Deletes the message from data store.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        bool DeleteMessageFromDataStore(InternalMessage message, Type type);

        #endregion
    }
}
