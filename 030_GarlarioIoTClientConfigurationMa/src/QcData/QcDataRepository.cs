/*
 * Holds the QC source and archive paths and lists the QC files found in the source folders. The
 * constructor starts from the injected paths. If the data store already has a QcDataRepository
 * entry, the stored paths replace them; otherwise the injected paths are written to the store.
 * Later runs therefore read the paths first saved. GetFiles collects matching files from every
 * source folder that exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationManagement.QcData
{
    internal class QcDataRepository : IQcDataRepository
    {
        public QcDataRepository(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory,
            IQcDataPaths data)
        {
            // Kept only when nothing is stored yet; otherwise it is replaced two steps below.
            Data = data;

            // The entry is keyed by the name plus IConfigurationManagementRepository as the type.
            if (dataStore.DoesNameExist("QcDataRepository", typeof(IConfigurationManagementRepository)))
            {
                using (Stream stream = dataStore.OpenToRead("QcDataRepository", typeof(IConfigurationManagementRepository)))
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        Data = JsonConvert.DeserializeObject<QcDataPaths>(sr.ReadToEnd());
                    }
                }
            }
            else
            {
                // First run: persists the injected paths so they can be edited in the store and
                // read back next time.
                using (Stream stream = dataStore.OpenToWrite("QcDataRepository", typeof(IConfigurationManagementRepository)))
                {
                    if (stream != null)
                    {
                        using (StreamWriter sw = new StreamWriter(stream))
                        {
                            // Writes property names in camel case, such as sourcePaths. Newtonsoft
                            // matches names case-insensitively when deserializing, so the read
                            // path above still fills SourcePaths.
                            JsonSerializer serializer = new JsonSerializer
                            {
                                Formatting = Formatting.Indented,
                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                            };
                            serializer.Serialize(sw, Data);
                        }
                    }
                }
            }
        }

        public IQcDataPaths Data { get; set; }

        public List<FileInfo> GetFiles()
        {
            var fileInfoList = new List<FileInfo>();

            // A missing or empty source list yields an empty result rather than an exception.
            if (Data.SourcePaths == null || Data.SourcePaths.Length < 1)
            {
                return new List<FileInfo>();
            }

            foreach (var dir in Data.SourcePaths)
            {
                // Only the top level of each folder is scanned. EndsWith and StartsWith are
                // case-sensitive here, so StatisticInfo_1.xml is included but statisticinfo.xml
                // and StatisticInfo.XML are not. A folder that does not exist adds nothing.
                var files = Directory.Exists(dir)
                    ?
                    Directory.GetFiles(dir).Where(f => f.EndsWith(".xml")).Select(s => new FileInfo(s)).Where(d =>
                        d.Name.StartsWith("StatisticInfo")).ToList()
                    : new List<FileInfo>();
                fileInfoList.AddRange(files);
            }

            return fileInfoList;
        }
    }
}
