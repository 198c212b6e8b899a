/*
 * Adds scheduling intervals, log paths, device type, restart mode and retry behaviour to the
 * progress timestamps inherited from IParserSettingsLog, all readable and writable.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    using System;

    public interface IParserSettings : IParserSettingsLog
    {
        RestartMode RestartMode { get; set; }

        double InitialConnectTimOutMs { get; set; }

        int InitialParseDelayMin { get; set; }

        string HistoricalLogPath { get; set; }

        string DeviceType { get; set; }

        int ParseIntervalMin { get; set; }

        int AggregationIntervalMin { get; set; }

        string ApplicationLogPath { get; set; }

        bool RetryParsingOnErrorAfterOneMinute { get; set; }
           
        int ContinuousUpdateIntervalMin { get; set; }

        /// <summary>
        /// Nullable, so a missing timestamp can be told apart from any real DateTime.
        /// </summary>
        DateTime? LastContinuousTimestamp { get; set; }
    }
}
