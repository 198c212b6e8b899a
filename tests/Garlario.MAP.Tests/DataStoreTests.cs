/*
 * Checks that FileDataStore keeps each entry as a file in a folder per owner type, and reads it
 * back. The test writes one entry as raw bytes through a stream and another as an object. It then
 * checks the files on disk, the name listing, typed and stream reads, and that deletion makes a
 * later read throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Garlario.MAP.Services.DataStore;
using Xunit;

namespace Garlario.MAP.Tests
{
    public class DataStoreTests
    {
        public class StoredRecord
        {
            public string Text { get; set; }

            public int Number { get; set; }
        }

        [Fact]
        public void EntriesAreKeptAtTheDocumentedPathAndReadBack()
        {
            using (var configuration = new TempDataStoreConfiguration())
            {
                var store = new FileDataStore(configuration);
                // Expected folder: base directory, then the application name "IoT-Client", then
                // "MAP.Tests", then the owner type's name. Both entries written for StoredRecord
                // must land here.
                var ownerDirectory = Path.Combine(configuration.BaseDirectory, "IoT-Client", "MAP.Tests", nameof(StoredRecord));

                // The stream takes raw bytes, so the JSON text is stored unchanged and must match
                // exactly when read back.
                using (var stream = store.OpenToWrite("raw.json", typeof(StoredRecord)))
                {
                    var bytes = Encoding.UTF8.GetBytes("{\"AppKey\": null}");
                    stream.Write(bytes, 0, bytes.Length);
                }
                store.Write("record", new StoredRecord { Text = "a", Number = 3 }, new Dictionary<string, string>());

                Assert.Equal("{\"AppKey\": null}", File.ReadAllText(Path.Combine(ownerDirectory, "raw.json")));
                Assert.True(File.Exists(Path.Combine(ownerDirectory, "record")));
                // GetNames must list both entries for the owner type, in this order: raw.json,
                // then record.
                Assert.Equal(new[] { "raw.json", "record" }, store.GetNames(typeof(StoredRecord)));
                var read = store.Read<StoredRecord>("record");
                Assert.Equal("a", read.Text);
                Assert.Equal(3, read.Number);
                using (var reader = new StreamReader(store.OpenToRead("raw.json", typeof(StoredRecord))))
                {
                    Assert.Equal("{\"AppKey\": null}", reader.ReadToEnd());
                }

                store.Delete("record", typeof(StoredRecord));

                Assert.False(store.DoesNameExist("record", typeof(StoredRecord)));
                // Once the entry is deleted, reading it throws ArgumentOutOfRangeException rather
                // than returning null.
                Assert.Throws<ArgumentOutOfRangeException>(() => store.Read<StoredRecord>("record"));
            }
        }
    }
}
