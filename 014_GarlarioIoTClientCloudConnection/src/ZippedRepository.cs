/*
 * Keeps a queue of string messages for type T, stored as indented JSON in the data store, and
 * rolls it into timestamped zip archives once it grows large. EnqueueSave appends and rewrites the
 * stored queue after every change; at 500 entries the stored file is zipped into
 * RepositoryRootFolder and the queue restarts empty. GetNextArchiveData unpacks the oldest zip
 * into a second queue, ArchiveData, and DequeueSave drains that queue before touching Data. Used
 * zips and replaced cache files are parked in a Temp subfolder and purged on later enqueues.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    public class ZippedRepository<T> : IZippedRepository
    {
        /// <summary>
        /// Store name of the archive cache, the type name plus "_Archive". It is also the entry
        /// name given to the queue file inside each zip, so extraction recreates this file.
        /// </summary>
        private readonly string _archiveCacheFileName;
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Taken by EnqueueSave and DequeueSave so that appending, archiving and removing do not
        /// interleave.
        /// </summary>
        private readonly object _queueLock = new object();
        private readonly int _maxAllowedCompressionRatio;
        private readonly int _maxArchiveEntries;
        private readonly IZipFileUtility _zipFileUtility;
        /// <summary>
        /// Queue length at which EnqueueSave archives the stored file.
        /// </summary>
        private const int MAX_COUNT_OF_MESSAGE_IN_QUEUE = 500;

        public ZippedRepository(IDataStore dataStore, string repositoryRootFolder, ILoggingChannelFactory loggingChannelFactory, 
            IZipFileUtility zipFileUtility, int maxAllowedCompressionRatio, int maxArchiveEntries)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(T));
            _archiveCacheFileName = typeof(T).Name + "_Archive";
            RepositoryRootFolder = repositoryRootFolder;
            _dataStore = dataStore;
            _zipFileUtility = zipFileUtility;
            Data = new ConcurrentQueue<string>();
            ArchiveData = new ConcurrentQueue<string>();
            // On first use nothing is stored yet, so the empty Data queue is written first and the
            // read below has a file to load.
            if (!_dataStore.DoesNameExist(typeof(T).Name, typeof(T)))
            {
                SaveChanges();
            }
            using (var streamIn = _dataStore.OpenToRead(typeof(T).Name, typeof(T)))
            using (var stringReader = new StreamReader(streamIn))
            {
                Data = JsonConvert.DeserializeObject<ConcurrentQueue<string>>(stringReader.ReadToEnd());
            }
            // The archive cache exists only after GetNextArchiveData has extracted a zip. Its
            // presence is checked on the file system under RepositoryRootFolder, while the read
            // goes through the data store.
            if(File.Exists(Path.Combine(RepositoryRootFolder, _archiveCacheFileName)))
            {
                using (var streamIn = _dataStore.OpenToRead(_archiveCacheFileName, typeof(T)))
                using (var stringReader = new StreamReader(streamIn))
                {
                    ArchiveData = JsonConvert.DeserializeObject<ConcurrentQueue<string>>(stringReader.ReadToEnd());
                }
            }
            _maxArchiveEntries = maxArchiveEntries;
            _maxAllowedCompressionRatio = maxAllowedCompressionRatio;
        }

        private string LocalTrashFolder
        {
            get { return Path.Combine(RepositoryRootFolder, "Temp");
            }
        }

        /// <summary>
        /// The whole queue is rewritten on each call, so the stored file holds the message as soon
        /// as this returns.
        /// </summary>
        public void EnqueueSave(string msg)
        {
            lock (_queueLock)
            {
                Data.Enqueue(msg);
                SaveChanges();
                // Example: with 499 stored messages the next call makes 500, which meets the
                // limit. The stored file is zipped and Data restarts empty, so after a normal
                // return the live queue stays below 500.
                if (Data.Count >= MAX_COUNT_OF_MESSAGE_IN_QUEUE)
                {
                    var nameGenerator = DateTime.Now;
                    // The timestamp pattern has fixed-width fields from year down to milliseconds,
                    // so sorting the names as text in GetNextArchiveData puts the oldest first.
                    var nameOfZip =  Path.Combine(RepositoryRootFolder, nameGenerator.ToString("yyyy-MM-dd HH.mm.ss.fff") + ".zip");
                    using (var zip = ZipFile.Open(nameOfZip, ZipArchiveMode.Create))
                    {
                        // The entry takes the archive cache name, so extracting it later produces
                        // the file GetNextArchiveData reads into ArchiveData.
                        zip.CreateEntryFromFile(Path.Combine(RepositoryRootFolder, typeof(T).Name), _archiveCacheFileName);
                        _loggingChannel.Log(()=> "Archive " + nameOfZip + " is created.");
                    }
                    // An empty queue is written back so the stored file no longer holds the
                    // archived messages.
                    Data = new ConcurrentQueue<string>();
                    SaveChanges();
                }
                // Clears files parked in Temp by GetNextArchiveData. Failures are swallowed so
                // that an enqueue whose message is already saved still completes.
                try
                {
                    if (Directory.Exists(LocalTrashFolder))
                    {
                        foreach (var file in Directory.GetFiles(LocalTrashFolder))
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes one message after it has been handled: from ArchiveData while it has entries,
        /// otherwise from Data, and rewrites only the queue it changed. On an empty queue
        /// TryDequeue removes nothing, but the file is still rewritten.
        /// </summary>
        public void DequeueSave()
        {
            lock (_queueLock)
            {
                string retVal;
                if (ArchiveData.Any())
                {
                    ArchiveData.TryDequeue(out retVal);
                    SaveArchiveChanges();
                    return;
                }
                Data.TryDequeue(out retVal);
                SaveChanges();
            }
        }
        public ConcurrentQueue<string> ArchiveData { get; set; }
        public ConcurrentQueue<string> Data { get; set; }

        public string RepositoryRootFolder { get; set; }

        /// <summary>
        /// Returns the live ArchiveData while it still has entries, so callers finish one archive
        /// before the next zip is opened. Returns an empty queue when there is no zip or extraction
        /// is refused.
        /// </summary>
        public ConcurrentQueue<string> GetNextArchiveData()
        {
            if (ArchiveData.Any())
            {
                return ArchiveData;
            }
            // The oldest zip is taken first, since the timestamp names sort chronologically.
            var si = Directory.GetFiles(RepositoryRootFolder, "*.zip").Select(x => new FileInfo(x)).OrderBy(x => x.Name).FirstOrDefault();
            if(si != null)
            {
                var fileName = Path.Combine(RepositoryRootFolder, _archiveCacheFileName);
                if (!Directory.Exists(LocalTrashFolder))
                {
                    Directory.CreateDirectory(LocalTrashFolder);
                }
                // A leftover cache file is moved aside under a unique name so extraction can write
                // the new one without a name clash.
                if (File.Exists(fileName))
                {
                    File.Move(fileName, Path.Combine(LocalTrashFolder, _archiveCacheFileName + "_" + Guid.NewGuid().ToString()));
                }
                
                // ExtractSafely receives the ratio and entry limits. When it returns false, the
                // zip stays in place and ArchiveData is left as it was.
                if (!_zipFileUtility.ExtractSafely(si.FullName, si.DirectoryName, _maxAllowedCompressionRatio, (double)_maxArchiveEntries))
                {
                    return new ConcurrentQueue<string>();
                }

                // The zip is moved to Temp after extraction so the next call picks the following
                // archive; EnqueueSave later deletes it.
                File.Move(si.FullName, Path.Combine(LocalTrashFolder, si.Name));

                using (var streamIn = _dataStore.OpenToRead(_archiveCacheFileName, typeof(T)))
                using (var stringReader = new StreamReader(streamIn))
                {
                    ArchiveData = JsonConvert.DeserializeObject<ConcurrentQueue<string>>(stringReader.ReadToEnd());
                    _loggingChannel.Log(() => "Next Archive file is unzipped.");
                    return ArchiveData;
                }
            }
            return new ConcurrentQueue<string>();
        }

        /// <summary>
        /// Removes the stored queue, the archive cache, every zip in the root folder and the Temp
        /// folder. The in-memory Data and ArchiveData keep their contents.
        /// </summary>
        public void DeleteRepository()
        {
            if (_dataStore.DoesNameExist(typeof(T).Name, typeof(T)))
            {
                _dataStore.Delete(typeof(T).Name, typeof (T));
            }
            if (_dataStore.DoesNameExist(_archiveCacheFileName, typeof(T)))
            {
                _dataStore.Delete(_archiveCacheFileName, typeof(T));
            }
            var archiveRepo = Directory.GetFiles(RepositoryRootFolder, "*.zip");
            foreach (var archive in archiveRepo)
            {
                File.Delete(archive);
            }
            var deadArchives = Path.Combine(RepositoryRootFolder, "Temp");
            if (Directory.Exists(deadArchives))
            {
                try
                {
                    Directory.Delete(deadArchives, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Replaces the stored queue file with a one-element queue holding the given string. Data
        /// in memory is not changed, so the next SaveChanges writes Data over it.
        /// </summary>
        public void ResetWithNewValueInCache(string telemetryDataString)
        {
            var queue = new ConcurrentQueue<string>();
            queue.Enqueue(telemetryDataString);
            if (_dataStore.DoesNameExist(typeof(T).Name, typeof(T)))
            {
                _dataStore.Delete(typeof(T).Name, typeof(T));
            }
            using (var streamOut = _dataStore.OpenToWrite(typeof(T).Name, typeof(T)))
            using (var stringWriter = new StreamWriter(streamOut))
            {
                var serializer = new JsonSerializer { Formatting = Newtonsoft.Json.Formatting.Indented };
                serializer.Serialize(stringWriter, queue);
            }
        }

        /// <summary>
        /// Reads the stored file rather than Data, so it reports what a reload would find. A match
        /// that is null or whitespace counts as not found: a stored "  " checked against "  "
        /// returns false.
        /// </summary>
        public bool IsPersisted(string msg)
        {
            ConcurrentQueue<string> toCheck;
            using (var streamIn = _dataStore.OpenToRead(typeof(T).Name, typeof(T)))
            using (var stringReader = new StreamReader(streamIn))
            {
                toCheck = JsonConvert.DeserializeObject<ConcurrentQueue<string>>(stringReader.ReadToEnd());
            }
            return toCheck != null && !string.IsNullOrWhiteSpace(toCheck.AsEnumerable().FirstOrDefault(x => x.Equals(msg, StringComparison.InvariantCulture)));
        }

        /// <summary>
        /// Deletes and then rewrites the whole stored queue; called after every change to Data.
        /// </summary>
        private void SaveChanges()
        {
            if (_dataStore.DoesNameExist(typeof(T).Name, typeof(T)))
            {
                _dataStore.Delete(typeof(T).Name, typeof(T));
            }
            using (var streamOut = _dataStore.OpenToWrite(typeof(T).Name, typeof(T)))
            using (var stringWriter = new StreamWriter(streamOut))
            {
                var serializer = new JsonSerializer {Formatting = Newtonsoft.Json.Formatting.Indented};
                serializer.Serialize(stringWriter, Data);
            }
        }

        /// <summary>
        /// Same delete-and-rewrite pattern, for ArchiveData under the archive cache name.
        /// </summary>
        private void SaveArchiveChanges()
        {
            if (_dataStore.DoesNameExist(_archiveCacheFileName, typeof(T)))
            {
                _dataStore.Delete(_archiveCacheFileName, typeof(T));
            }
            using (var streamOut = _dataStore.OpenToWrite(_archiveCacheFileName, typeof(T)))
            using (var stringWriter = new StreamWriter(streamOut))
            {
                var serializer = new JsonSerializer { Formatting = Newtonsoft.Json.Formatting.Indented };
                serializer.Serialize(stringWriter, ArchiveData);
            }
        }
    }
}
