/*
 * Maps each pair of name and owner type to a file under the owner's directory through GetPath, and
 * implements every store operation with plain file calls on that path. The typed Read and Write
 * use the record type itself as the owner, so a record of type T is found only through Read<T> or
 * through the stream members given typeof(T). Streams handed out are the caller's to dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.MAP.Services.DataStore
{
    /// <summary>
    /// Keeps each entry as one plain file &lt;owner directory&gt;\&lt;name&gt;; the streams are the
    /// file itself. Typed records are XML-serialized under their own type.
    /// </summary>
    public class FileDataStore : IDataStore
    {
        private readonly IDataStoreConfiguration _configuration;

        public FileDataStore(IDataStoreConfiguration configuration)
        {
            _configuration = configuration;
        }

        public bool DoesNameExist(string name, Type owner)
        {
            return File.Exists(GetPath(name, owner));
        }

        public void Delete(string name, Type owner)
        {
            File.Delete(GetPath(name, owner));
        }

        public Stream OpenToRead(string name, Type owner)
        {
            // FileShare.ReadWrite lets the entry be opened while another stream is still writing
            // to it.
            return new FileStream(GetPath(name, owner), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public Stream OpenToWrite(string name, Type owner)
        {
            var path = GetPath(name, owner);
            // The owner directory is created on the first write, and FileMode.Create then
            // truncates any existing entry.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        public IList<string> GetNames(Type owner)
        {
            var directory = DataStorePaths.GetOwnerDirectory(_configuration, owner);
            if (!Directory.Exists(directory))
            {
                // An owner that has never written anything gets an empty list instead of an
                // exception.
                return new List<string>();
            }

            // Ordinal order puts upper case first, so "B" sorts before "a".
            return Directory.GetFiles(directory).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        public T Read<T>(string name)
        {
            if (!DoesNameExist(name, typeof(T)))
            {
                // A missing entry surfaces as ArgumentOutOfRangeException instead of a file-system
                // error.
                throw new ArgumentOutOfRangeException(nameof(name), name, $"No entry '{name}' for {typeof(T).FullName}.");
            }

            using (var stream = OpenToRead(name, typeof(T)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public void Write<T>(string name, T data, Dictionary<string, string> properties)
        {
            using (var stream = OpenToWrite(name, typeof(T)))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, data);
            }
        }

        private string GetPath(string name, Type owner)
        {
            return Path.Combine(DataStorePaths.GetOwnerDirectory(_configuration, owner), name);
        }
    }
}
