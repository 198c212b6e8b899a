/*
 * Loads the list of monitorable instruments as JSON from a data store entry keyed by the
 * ISetupConfigurationRepository name and type. All of the work happens in the constructor: it
 * checks whether the entry exists, writes a default list through SaveInitial if it does not, then
 * always reads the entry back and deserializes it into Instruments. Read or parse failures do not
 * escape the constructor; they leave Instruments as an empty list and put a readable message in
 * ConfigFileException. ConvertInstrumentSizeToInt uses no repository state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoT.Client.Common.RegisterInstrument
{
    /// <summary>
    /// Repository that holds the configuration of the instruments that can be monitored
    /// </summary>
    public class SetupConfigurationRepository : ISetupConfigurationRepository
    {
        private readonly IDataStore _dataStore;

        /// <inheritdoc />
        public string ConfigFileException { get; }

        /// <inheritdoc />
        public string FluentBasePath => Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "AuditTrailBackup", "AuditTrail", "LogFiles");

        /// <summary>
        /// Get all available instruments that monitoring tool can monitor
        /// </summary>
        public List<InstrumentInfo> Instruments { get; set; }

        /// <summary>
        /// Constructor for first time initialization
        /// </summary>
        public SetupConfigurationRepository(IDataStore data)
        {
            _dataStore = data;
            // The same name and type pair identifies the entry in this check, in the read below
            // and in SaveInitial, so the three calls must stay in step.
            if (!_dataStore.DoesNameExist(nameof(ISetupConfigurationRepository), typeof(ISetupConfigurationRepository)))
            {
                // SaveInitial fills Instruments, but the read below replaces it with what was
                // actually stored.
                SaveInitial();
            }
            using (var readStream = _dataStore.OpenToRead(nameof(ISetupConfigurationRepository), typeof(ISetupConfigurationRepository)))
            {

                using (var read = new StreamReader(readStream))
                {
                    try
                    {
                        // An empty or literal null document gives null here rather than an empty
                        // list.
                        Instruments = JsonConvert.DeserializeObject<List<InstrumentInfo>>(read.ReadToEnd());
                    }
                    catch (JsonReaderException je)
                    {
                        // For a type conversion error, the library message is replaced by one that
                        // gives only the line and position of the bad value.
                        if (je.Message.StartsWith("Could not convert"))
                        {
                            ConfigFileException = $"Following value is not in correct type format. Line: {je.LineNumber}, Position: {je.LinePosition}";
                        }
                        else
                        {
                            ConfigFileException = je.Message;
                        }
                        Instruments = new List<InstrumentInfo>();
                    }
                    catch(Exception e)
                    {
                        Instruments = new List<InstrumentInfo>();
                        // Any other failure also leaves an empty list. The inner exception's
                        // message is used when there is one, otherwise a fixed text.
                        ConfigFileException = e.InnerException != null ? e.InnerException.Message : "Could not load configuration file. Possible cause for this is a invalid file.";

                    }

                }
            }
        }
        
        /// <summary>
        /// Convert instrument size string to integer
        /// </summary>
        /// <param name="instrument">Instrument size string. For example: 480</param>
        /// <returns>480. If no integer found it will return 0.</returns>
        public int ConvertInstrumentSizeToInt(string instrument)
        {
            int number;
            // On failure TryParse sets number to 0, so "480" gives 480, while "480mm", an empty
            // string or null gives 0.
            int.TryParse(instrument, out number);
            return number;
        }

        /// <summary>
        /// Save an initial instrument list config file 
        /// </summary>
        private void SaveInitial()
        {
            // Instruments is set first so that the defaults are what gets written.
            Instruments = SetupDefaultInstrumentList();
            using (var writeStream = _dataStore.OpenToWrite(nameof(ISetupConfigurationRepository), typeof(ISetupConfigurationRepository)))
            {
                using (var write = new StreamWriter(writeStream))
                {
                    // Indented output puts each property on its own line, so the line and position
                    // in a later read error point at a specific value.
                    new JsonSerializer()
                    {
                        Formatting = Formatting.Indented
                    }.Serialize(write, Instruments);
                }
            }
        }

        /// <summary>
        /// Return a default list of instruments
        /// </summary>
        private List<InstrumentInfo> SetupDefaultInstrumentList()
        {
            return new List<InstrumentInfo>()
            {
                new InstrumentInfo()
                {
                    Name = "Fluent",
                    DefaultLogPath = FluentBasePath,
                    ApplicationLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\LoggingServer\LogFiles"),
                    InstrumentSizes = new List<int>() {480, 780, 1080},
                },
                new InstrumentInfo()
                {
                    Name = "EVO",
                    DefaultLogPath = $@"{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\LoggingServer\LogFiles\2.3")}",
                    ApplicationLogPath = $@"{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\LoggingServer\LogFiles\2.3")}",
                    InstrumentSizes = new List<int>() {75, 100, 150, 200 },
                },
                new InstrumentInfo()
                {
                    Name = "Spark",
                    DefaultLogPath = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"..\Public\Documents\Garlario\LogFiles\SparkControl"))
                        .FullName,
                    ApplicationLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                        @"..\Documents\Garlario\LogFiles\SparkControl"),
                    InstrumentSizes = new List<int>() {1},
                },
                new InstrumentInfo()
                {
                    Name = "D300e",
                    DefaultLogPath = "C:\\",
                    ApplicationLogPath = string.Empty,
                    InstrumentSizes = new List<int>() {1},
                },
            };

        }
    }
}
