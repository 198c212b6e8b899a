/*
 * Loads the ZIP extraction limits from the data store at construction and exposes them through
 * Data. If no entry exists yet, it first writes one filled with defaults. The stored JSON is then
 * always read back, so a first run and later runs take the same loading path.
 */
using System;
using System.IO;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    [ImplementsDIType(typeof(IZipFileSettingsRepository))]
    public class ZipFileSettingsRepository : IZipFileSettingsRepository
    {
        private const string FileName = "IZipFileSettings";

        private readonly IDataStore _dataStore;
        private readonly IJsonSerializerWrapper _jsonWrapper;
        private readonly ILoggingChannel _loggingChannel;

        public IZipFileSettings Data { get; private set; }

        public ZipFileSettingsRepository(
            IDataStore dataStore,
            ILoggingChannelFactory loggingChannelFactory,
            IJsonSerializerWrapper jsonWrapper)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ZipFileSettingsRepository));
            _dataStore = dataStore;
            _jsonWrapper = jsonWrapper;

            // SetDefault must run before SaveChanges, because SaveChanges serializes Data.
            if (!dataStore.DoesNameExist(FileName, typeof(IZipFileSettings)))
            {
                SetDefault();
                // This call sits outside the try below, so a failure to write the defaults escapes
                // the constructor.
                SaveChanges();
            }

            try
            {
                using (var stream = dataStore.OpenToRead(FileName, typeof(IZipFileSettings)))
                using (var reader = new StreamReader(stream))
                {
                    // The JSON is deserialized into the concrete class, because an interface can't
                    // be instantiated. Properties absent from the stored JSON keep that class's
                    // defaults.
                    Data = _jsonWrapper.Deserialize<ZipFileSettings>(reader.ReadToEnd());
                }
            }
            catch(Exception ex)
            {
                // A failed load is logged, not thrown. Data then keeps the defaults from the
                // first-run branch, or stays null when the entry already existed.
                _loggingChannel.LogException(() => $"Cannot load ZipFileSettings from DataStore", ex);
            }
        }

        #region Private Members

        private void SetDefault()
        {
            Data = new ZipFileSettings();
            _loggingChannel.Log(() => "Data is set with default values.");
        }

        private void SaveChanges()
        {
            if (_dataStore.DoesNameExist(FileName, typeof(IZipFileSettings)))
            {
                _dataStore.Delete(FileName, typeof(IZipFileSettings));
                _loggingChannel.Log(() => $"{FileName} is removed during SaveChanges.");
            }

            using (var stream = _dataStore.OpenToWrite(FileName, typeof(IZipFileSettings)))
            using (var streamWriter = new StreamWriter(stream))
            {
                _jsonWrapper.SerializeToFile(streamWriter, Data);
                _loggingChannel.Log(() => "Data serialized successful.");
            }
        }
        #endregion
    }
}
