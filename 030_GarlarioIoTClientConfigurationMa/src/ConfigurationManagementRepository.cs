/*
 * Keeps the instrument identity and the software inventory as JSON entries in the data store. The
 * constructor reads any stored entries back: the instrument id becomes an object, and the stored
 * softwarePackages section becomes the PreviousSentItems string. SaveChanges writes the instrument
 * id first, then the software info. Each entry is deleted and written again as indented camelCase
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    public class ConfigurationManagementRepository : IConfigurationManagementRepository
    {
        /// <summary>
        /// Entry name under which SoftwareInfo is stored, scoped by the
        /// IConfigurationManagementRepository type.
        /// </summary>
        private const string SOFTWARE_INFO = "SoftwareInfo";
        private readonly IDataStore _dataStore;
        public List<ISoftwarePackage> Data { get; set; }
        /// <summary>
        /// JSON text of the packages last handled. It is filled from storage at construction and
        /// from Data after each successful config write.
        /// </summary>
        public string PreviousSentItems { get; set; }
        public ISoftwareInfo SoftwareInfo { get; set; }
        public IInstrumentId InstrumentId { get; set; }

        public ConfigurationManagementRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;

            // With no stored entry, PreviousSentItems stays null.
            if (_dataStore.DoesNameExist(SOFTWARE_INFO, typeof(IConfigurationManagementRepository)))
            {
                using (Stream stream = dataStore.OpenToRead(SOFTWARE_INFO, typeof(IConfigurationManagementRepository)))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        JObject obj = JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                        // Only the softwarePackages node is kept, re-serialized as a string. If
                        // that key is absent, the indexer gives null and the result is the text
                        // "null".
                        PreviousSentItems = JsonConvert.SerializeObject(obj["softwarePackages"]);
                    }
                }
            }

            // The instrument id is scoped by the concrete InstrumentId type, not by the repository
            // interface.
            if (_dataStore.DoesNameExist("InstrumentId", typeof(InstrumentId)))
            {
                using (Stream stream = dataStore.OpenToRead("InstrumentId", typeof(InstrumentId)))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        InstrumentId = JsonConvert.DeserializeObject<InstrumentId>(reader.ReadToEnd());
                    }
                }
            }
            else
            {
                // InstrumentId is never null after construction, so SaveInstrumentId and
                // DriverManager can read its properties directly.
                InstrumentId = new InstrumentId();
            }
        }

        /// <summary>
        /// The instrument id is saved before the software info.
        /// </summary>
        public void SaveChanges()
        {
            SaveInstrumentId();
            SaveConfig();
        }

        private void SaveConfig()
        {
            // The stored entry is removed before the null check, so saving with SoftwareInfo null
            // leaves no stored software info.
            if (_dataStore.DoesNameExist(SOFTWARE_INFO, typeof(IConfigurationManagementRepository)))
            {
                _dataStore.Delete(SOFTWARE_INFO, typeof(IConfigurationManagementRepository));
            }

            // Nothing is written and PreviousSentItems is left unchanged.
            if (SoftwareInfo == null)
            {
                return;
            }

            using (Stream s = _dataStore.OpenToWrite(SOFTWARE_INFO, typeof(IConfigurationManagementRepository)))
            {
                if (s != null)
                {
                    using (StreamWriter stream = new StreamWriter(s))
                    {
                        // The camelCase resolver writes property names with a lower-case first
                        // letter. The constructor reads the "softwarePackages" key in that form.
                        JsonSerializer serializer = new JsonSerializer
                        {
                            Formatting = Formatting.Indented,
                            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                        };
                        serializer.Serialize(stream, SoftwareInfo);

                        // PreviousSentItems is refreshed only when a stream was obtained. It is
                        // built from Data with default property casing, not from SoftwareInfo.
                        PreviousSentItems = JsonConvert.SerializeObject(Data, Formatting.Indented);
                    }
                }
            }
        }

        private void SaveInstrumentId()
        {
            // Without a Type, nothing is saved and any stored instrument id stays as it was.
            if (InstrumentId.Type != null)
            {
                // The old entry is deleted, then the whole object is written again.
                if (_dataStore.DoesNameExist("InstrumentId", typeof(InstrumentId)))
                {
                    _dataStore.Delete("InstrumentId", typeof(InstrumentId));
                }

                using (Stream s = _dataStore.OpenToWrite("InstrumentId", typeof(InstrumentId)))
                {
                    if (s != null)
                    {
                        using (StreamWriter stream = new StreamWriter(s))
                        {
                            JsonSerializer serializer = new JsonSerializer
                            {
                                Formatting = Formatting.Indented,
                                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                            };
                            serializer.Serialize(stream, InstrumentId);
                        }
                    }
                }
            }
        }
    }
}
