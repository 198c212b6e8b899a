/*
 * Mutable parser settings serialized as JSON by the settings repository. The property initializers
 * give defaults for any values missing from stored JSON, because deserialization starts from a new
 * instance. Assigning DeviceType changes any name outside four fixed names to "Universal", and
 * IsParserEnable is always false.
 */
using System;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.Parser
{
    public class ParserSettings : IParserSettings, IParserSettingsLog
    {
        private string _deviceType;
        /// <summary>
        /// Two minutes in milliseconds, which is 120000.
        /// </summary>
        public double InitialConnectTimOutMs { get; set; } = TimeSpan.FromMinutes(2).TotalMilliseconds;

        public string SoftwareVersion { get; set; }

        public int InitialParseDelayMin { get; set; } = 3;

        public int ParseIntervalMin { get; set; } = (int) TimeSpan.FromMinutes(15).TotalMinutes;

        public int AggregationIntervalMin { get; set; } = 5;

        public bool RetryParsingOnErrorAfterOneMinute { get; set; } = true;

        public RestartMode RestartMode { get; set; }

        public DateTime? LastSendTimestamp { get; set; }

        public DateTime? LastParsedTimestamp { get; set; }

        public DateTime TimeStampOfLastParsedLogFile { get; set; }

        public int LastParsedMessageID { get; set; }

        public DateTime TimeStampOfLastConvertedLogFile { get; set; }

        public string HistoricalLogPath { get; set; }

        public int ContinuousUpdateIntervalMin { get; set; } = 15;

        public string DeviceType
        {
            get => _deviceType;
            // Example: "EVO" is kept, while "evo", "Other" or null becomes "Universal", since the
            // comparison is case-sensitive.
            set => _deviceType = DeviceTypeIsUniversal(value) ? "Universal" : value;
        }

        public string ApplicationLogPath { get; set; }

        public DateTime? LastContinuousTimestamp { get; set; }

        /// <summary>
        /// Computed and read-only, so it is not part of the stored state a caller can change.
        /// </summary>
        public bool IsParserEnable => false;

        private bool DeviceTypeIsUniversal(string device) => device != "Fluent" && device != "EVO" && device != "D300e" && device != "Spark";
    }
}
