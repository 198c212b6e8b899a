/*
 * String messages held in ConcurrentQueue instances under a root folder, with archive batches, a
 * persisted check, a cache reset and deletion.
 */
using System.Collections.Concurrent;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IZippedRepository
    {
        ConcurrentQueue<string> Data { get; }

        string RepositoryRootFolder { get; set; }
        /// <summary>
        /// Concurrent queues let several threads enqueue and dequeue without extra locking.
        /// </summary>
        ConcurrentQueue<string> ArchiveData { get; }

        void EnqueueSave(string msg);
        void DequeueSave();
        ConcurrentQueue<string> GetNextArchiveData();
        void DeleteRepository();

        void ResetWithNewValueInCache(string telemetryDataString);
        bool IsPersisted(string msg);
    }
}
