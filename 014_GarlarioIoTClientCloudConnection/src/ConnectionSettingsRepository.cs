/*
 * Loads, normalizes and saves the single stored connection-settings entry, keeping the decrypted
 * settings in Data. The constructor sets the start state: with no stored entry it writes defaults
 * and falls back to one read if that write fails. Otherwise it reads the entry with retries, falls
 * back to defaults if the read fails, then fills in a timeout and a file-upload host name that the
 * stored data may lack. Loading decrypts [Encrypt] properties and refreshes SoftwareVersion, while
 * saving writes an encrypted copy so Data itself stays in plain text. From the default start,
 * reads and writes are tried up to ten times, 100 ms apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;
using static Newtonsoft.Json.JsonConvert;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    public class ConnectionSettingsRepository : IConnectionSettingsRepository
    {
        private readonly IDataStore _dataStore;
        private readonly ICryptoService _cryptoService;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// Always holds decrypted values; TrySaveChanges writes an encrypted copy of it.
        /// </summary>
        public IConnectionSettings Data { get; set; }

        public ConnectionSettingsRepository(
            IDataStore dataStore,
            ILoggingChannelFactory loggingChannelFactory,
            ICryptoService cryptoService
        )
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ConnectionSettingsRepository));
            _cryptoService = cryptoService;
            _dataStore = dataStore;

            // The constructor returns early in every path of this first-run branch, so the timeout
            // and file-upload checks below run only when an entry already existed.
            if (!dataStore.DoesNameExist("IConnectionSettings", typeof(IConnectionSettings)))
            {
                Data = GetDefault();
                if (TrySaveChanges())
                {
                    return;
                }

                _loggingChannel.Log(() =>
                    "Failed to create initial file in datastore. Retry if it has been created in the meantime by different application.",
                    Severity.Warning
                );
                // A start value of 10 means the loop in TrySetDataFromDataStore runs only once, so
                // there is just one read attempt; if it fails, the defaults are kept.
                if (!TrySetDataFromDataStore(10))
                {
                    Data = GetDefault();
                }
                return;
            }

            // A start value of 1 gives up to ten read attempts before the defaults are used.
            if (!TrySetDataFromDataStore(1))
            {
                Data = GetDefault();
            }

            // Stored settings without a timeout get 15 seconds, the same as the default, and the
            // change is saved at once.
            if (string.IsNullOrWhiteSpace(Data.ConnectionTimeoutInSeconds))
            {
                Data.ConnectionTimeoutInSeconds = "15";
                TrySaveChanges();
            }

            AddFileUploadHostNameAfterUpgradeInstallation();
        }

        /// <summary>
        /// The save runs only when the value is null; the empty string it writes is non-null, so
        /// later starts skip it.
        /// </summary>
        private void AddFileUploadHostNameAfterUpgradeInstallation()
        {
            if (!(Data.FileUploadHostName is null))
            {
                return;
            }

            Data.FileUploadHostName = String.Empty;
            TrySaveChanges();
        }

        /// <summary>
        /// The counter runs from the given start up to 10 inclusive, so start 1 gives ten attempts
        /// and start 10 gives one. A 100 ms pause follows each failed attempt, including the last.
        /// </summary>
        public bool TrySetDataFromDataStore(int retries)
        {
            for (; retries <= 10; retries++)
            {
                if (TrySetDataFromDataStoreOnce())
                {
                    return true;
                }

                Thread.Sleep(100);
            }

            return false;
        }

        /// <summary>
        /// SoftwareVersion comes from the package definition rather than from the stored value, and
        /// any exception in these steps is logged and reported as false.
        /// </summary>
        private bool TrySetDataFromDataStoreOnce()
        {
            try
            {
                using (var readStream = _dataStore.OpenToRead("IConnectionSettings", typeof(IConnectionSettings)))
                using (var reader = new StreamReader(readStream))
                {
                    Data = DeserializeObject<ConnectionSettings>(reader.ReadToEnd());
                    Decrypt(Data);
                    Data.SoftwareVersion = GetSoftwareVersion();
                    ReplaceNullWithDefaultInProxySettings();
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(
                    () => "Refreshing data from datastore failed with exception.",
                    e
                );
                return false;
            }


            return true;
        }

        /// <summary>
        /// Missing proxy values become empty strings and port "0", the same values GetDefault uses,
        /// so proxy settings are non-null after a successful load.
        /// </summary>
        private void ReplaceNullWithDefaultInProxySettings()
        {
            if (Data.ProxyHostName == null)
            {
                Data.ProxyHostName = string.Empty;
            }

            if (Data.ProxyPort == null)
            {
                Data.ProxyPort = "0";
            }

            if (Data.ProxyUsername == null)
            {
                Data.ProxyUsername = string.Empty;
            }

            if (Data.ProxyPassword == null)
            {
                Data.ProxyPassword = string.Empty;
            }
        }

        /// <summary>
        /// Values for a fresh install; SoftwareVersion falls back to an empty string when no
        /// package definition can be read.
        /// </summary>
        private static ConnectionSettings GetDefault()
        {
            return new ConnectionSettings
            {
                UrlPostGet = "",
                UrlPostUpdate = "",
                CheckAuthenticationServiceUri = "",
                HostName = "digital.cloud.example",
                ServiceExeName = @"ClientApp\Garlario.IoT.Client.EntryPoint.exe",
                ServiceScheme = "https",
                ServicePort = "443",
                Port = "443",
                SoftwareVersion = GetSoftwareVersion() ?? "",
                LabListServiceUrl = "",
                RegisterInstrumentServiceUri = "organizationmanagement/api/instruments/register",
                ServiceName = "Garlario Introspect Client",
                WebcamUrl = "",
                ProxyHostName = "",
                ProxyPort = "0",
                ProxyUsername = "",
                ProxyPassword = "",
                ConnectionTimeoutInSeconds = "15",
                FileUploadHostName = ""
            };
        }


        /// <summary>
        /// Each selected property is decrypted with its own property name passed to the crypto
        /// service, the same name Encrypt uses; null values are left unchanged.
        /// </summary>
        private void Decrypt(IConnectionSettings data)
        {
            foreach (PropertyInfo prop in GetPropertiesWithEncryptAttribute(data))
            {
                var value = prop.GetValue(data);
                if (value != null)
                {
                    var decryptedString = _cryptoService.Decrypt(value.ToString(), prop.Name);
                    prop.SetValue(data, decryptedString);
                }
            }
        }

        private void Encrypt(IConnectionSettings data)
        {
            foreach (PropertyInfo prop in GetPropertiesWithEncryptAttribute(data))
            {
                var value = prop.GetValue(data);
                if (value != null)
                {
                    var encryptedString = _cryptoService.Encrypt(value.ToString(), prop.Name);
                    prop.SetValue(data, encryptedString);
                }
            }
        }

        /// <summary>
        /// Only public, writable string properties count, so computed get-only properties and the
        /// DateTime AliasLastUpdatedOn are never touched. Properties come from the runtime type, so
        /// the attributes on ConnectionSettings decide what is selected.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetPropertiesWithEncryptAttribute(IConnectionSettings data)
        {
            return data.GetType().GetProperties()
                .Where(d => d.PropertyType == typeof(string) && d.CanWrite &&
                            d.CustomAttributes.Any(a => a.AttributeType == typeof(EncryptAttribute)));
        }

        /// <summary>
        /// Uses the same counting as TrySetDataFromDataStore: the default start of 1 allows ten
        /// attempts.
        /// </summary>
        public bool TrySaveChanges(int retries = 1)
        {
            for (; retries <= 10; retries++)
            {
                if (TrySaveChangesOnce())
                {
                    return true;
                }

                Thread.Sleep(100);
            }

            return false;
        }

        private bool TrySaveChangesOnce()
        {
            if (Data == null)
            {
                _loggingChannel.Log(() => "Cannot save null data", Severity.Error);
                return false;
            }

            try
            {
                // The existing entry is deleted before the new one is opened for writing.
                if (_dataStore.DoesNameExist("IConnectionSettings", typeof(IConnectionSettings)))
                {
                    _dataStore.Delete("IConnectionSettings", typeof(IConnectionSettings));
                }

                using (var writeStream = _dataStore.OpenToWrite("IConnectionSettings", typeof(IConnectionSettings)))
                using (var writer = new StreamWriter(writeStream))
                {
                    var serializer = new JsonSerializer
                    {
                        Formatting = Formatting.Indented
                    };

                    // A JSON round trip makes a separate ConnectionSettings copy, so encrypting it
                    // leaves Data in plain text for the rest of the program.
                    var copyData = DeserializeObject<ConnectionSettings>(SerializeObject(Data));
                    Encrypt(copyData);

                    if (copyData == null)
                    {
                        _loggingChannel.Log(() => "Cannot save empty connectionSettings data", Severity.Debug);
                        return false;
                    }

                    serializer.Serialize(writer, copyData);
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot save data", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the Version attribute of the package definition's root element. Returns null if
        /// the file is missing, has no such attribute, or cannot be parsed.
        /// </summary>
        private static string GetSoftwareVersion()
        {
            var defFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Garlario", "IoT Client", "Configurations", "PackageDefinition.xml");
            if (!File.Exists(defFile))
            {
                return null;
            }

            try
            {
                return XDocument.Load(defFile).Root?.Attribute("Version")?.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
