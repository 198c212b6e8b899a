using System.Collections.Concurrent;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Queue-based store of serialized message strings, with current data kept apart from archived
    /// data.
    /// </summary>
    public interface ICloudMessageRepository
    {
        /// <summary>
        ///     Gets the data map.
        /// </summary>
        /// <value>
        ///     The data map.
        /// </value>
        ConcurrentQueue<string> Data { get; }

        /// <summary>
        ///     Gets the archive data map.
        /// </summary>
        /// <value>
        ///     The archive data map.
        /// </value>
        ConcurrentQueue<string> ArchiveData { get; }

        /// <summary>
        ///     Enqueues the save.
        /// </summary>
        /// <param name="messageToEnqueue">The message to enqueue.</param>
        void EnqueueSave(string messageToEnqueue);

        /// <summary>
        ///     Dequeues the save.
        /// </summary>
        void DequeueSave();

        /// <summary>
        /// Returns a queue of archived entries rather than a single item.
        /// </summary>
        ConcurrentQueue<string> GetNextArchiveData();

        /// <summary>
        /// Reports through its return value whether the reset succeeded.
        /// </summary>
        bool ResetRepository();
    }
}
