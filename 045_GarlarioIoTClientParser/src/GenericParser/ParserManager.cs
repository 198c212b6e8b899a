/*
 * Runs every configured rule set over a batch of XML log entries and keeps its own position in
 * step with the persisted settings. ParseLogLines reads the stored status and rebuilds one wrapper
 * per rule set from the data store. It then re-sends non-aggregated properties and passes each
 * entry not yet parsed through every rule set. After each entry, the time elapsed since the last
 * send, the last monthly upload and the last continuous update decides whether aggregated, monthly
 * or all properties are flushed. _lastSendTimeStamp and _lastContinuousTimestamp carry over from
 * entry to entry. They are saved through the settings repository along with the last message ID
 * and the log file timestamp, so a later call on the same file skips entries it has already
 * handled.
 */
namespace Garlario.IoT.Client.Parser.GenericParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using Contracts;
    using MAP.Contracts.Services.DataStore;
    using MAP.Contracts.Services.Logging;
    using Newtonsoft.Json;
    using Garlario.IoT.Client.CloudConnection.Contracts;
    using Garlario.IoT.Client.Parser.Data;

    public class ParserManager
    {
        /// <summary>
        /// Minutes between forced flushes of all rule sets. It is read once in the constructor into
        /// a readonly field, so later changes to the settings do not affect this instance.
        /// </summary>
        private readonly int _continuousUpdateIntervalMin;
        /// <summary>
        /// Log time of the last forced flush. DateTime.MinValue means it is not set yet, and
        /// InitializeLastSendingTimeStamps then replaces it with the first entry's timestamp.
        /// </summary>
        private DateTime _lastContinuousTimestamp;
        /// <summary>
        /// Replaced on every ParseLogLines call by LoadRuleSets. The flush, clear and status
        /// methods all iterate this list.
        /// </summary>
        private List<ParserConfigurationWrapper.RuleSetWrapper> _ruleSets = new List<ParserConfigurationWrapper.RuleSetWrapper>();
        private readonly IIoTHub _iotHub;
        private const string CLOUD_ACCESS_VIOLATION_TEXT = "Access Violation during cloud connection";
        private const string XSD_EXTENSTION = ".xsd";
        private readonly IDataStore _dataStore;
        private readonly IParserSettingsRepository _parserSettingsRepository;
        private readonly IConfigurationFileRepository _configurationFileRepository;
        private readonly ILoggingChannelFactory _loggingChannelFactory;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Log time of the last aggregated flush. It starts from the persisted value, or from
        /// MinValue when none is stored.
        /// </summary>
        private DateTime _lastSendTimeStamp;
        private readonly IObfuscator _obfuscator;
        private readonly IParserStatusHandler _parserStatusHandler;

        /// <summary>
        /// Restores the send and continuous-update timestamps from the settings, using
        /// DateTime.MinValue when none is stored so that the first parsed entry seeds them.
        /// </summary>
        public ParserManager(
            IDataStore dataStore,
            ILoggingChannelFactory loggingChannelFactory,
            IParserSettingsRepository parserSettingsRepository,
            IConfigurationFileRepository configurationFileRepository,
            IObfuscationConfiguration obfuscationConfiguration,
            IParserStatusHandler parserStatusHandler,
            IIoTHub iotHub)
        {
            _iotHub = iotHub;
            _obfuscator = new Obfuscator(obfuscationConfiguration);
            _dataStore = dataStore;
            _loggingChannelFactory = loggingChannelFactory;
            _parserSettingsRepository = parserSettingsRepository;
            _parserStatusHandler = parserStatusHandler;
            _configurationFileRepository = configurationFileRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ParserManager));
            _continuousUpdateIntervalMin = parserSettingsRepository.Data.ContinuousUpdateIntervalMin;
            _lastSendTimeStamp = parserSettingsRepository.Data.LastSendTimestamp ?? DateTime.MinValue;
            _lastContinuousTimestamp = parserSettingsRepository.Data.LastContinuousTimestamp ?? DateTime.MinValue;
        }

        /// <summary>
        /// A null or empty batch returns before the store is touched. The order below matters: rule
        /// sets must be loaded before the initial flush and before parsing, and the final call
        /// persists the position reached.
        /// </summary>
        public void ParseLogLines(IReadOnlyList<XElement> logLines, DateTime timeStampOfCurrentParsingLogfile)
        {
            if (logLines == null || !logLines.Any())
            {
                return;
            }

            var parserStatus = _parserStatusHandler.ReadParserStatusFromStore();
            LoadRuleSets(parserStatus);
            SendInitialNonAggregatedProperties(parserStatus);
            var lastParseData = ParseAllLogLines(logLines, timeStampOfCurrentParsingLogfile);

            // Status is persisted even when every entry was filtered out or failed. In that case
            // lastParseData still holds the previously stored timestamp and message ID, so the
            // resume point does not move.
            SetCurrentParsingStatus(_parserStatusHandler, _parserSettingsRepository.Data, timeStampOfCurrentParsingLogfile, lastParseData.Timestamp, lastParseData.MessageID);
        }

        /// <summary>
        /// Throws when the store lists no rule set names, or when a listed rule set reads back as
        /// null. Names ending in .xsd are skipped.
        /// </summary>
        private void LoadRuleSets(ParserStatus parserStatus)
        {
            var ruleDataStore = _dataStore.GetNames(typeof(RuleSet));

            if (ruleDataStore == null || ruleDataStore.Count == 0)
            {
                var ruleSetNotFoundException = new Exception("No rulesets found in datastore");
                _loggingChannel.LogException(() => "No rulesets found in datastore", ruleSetNotFoundException);
                throw ruleSetNotFoundException;
            }

            // The old list is discarded, so rule-set state from an earlier call survives only
            // through the parserStatus handed to each new wrapper.
            _ruleSets = new List<ParserConfigurationWrapper.RuleSetWrapper>();

            foreach (var name in ruleDataStore.Where(t => !t.EndsWith(XSD_EXTENSTION)))
            {
                var ruleSet = _dataStore.Read<RuleSet>(name);
                if (ruleSet != null)
                {
                    _ruleSets.Add(new ParserConfigurationWrapper.RuleSetWrapper(ruleSet, parserStatus, _obfuscator, _iotHub, _loggingChannelFactory));
                }
                else
                {
                    var ruleSetReadException = new Exception("RuleSet could not be read from store.");
                    _loggingChannel.LogException(() => "RuleSet could not be read from store.", ruleSetReadException);
                    throw ruleSetReadException;
                }
            }
        }

        /// <summary>
        /// Starts from the persisted timestamp and message ID. An entry whose parse returns null
        /// leaves the result unchanged, so the last successful entry wins.
        /// </summary>
        private LastParseData ParseAllLogLines(IReadOnlyList<XElement> logLines, DateTime timeStampOfCurrentParsingLogfile)
        {
            var lastParseData = new LastParseData(
                _parserSettingsRepository.Data.LastParsedTimestamp ?? DateTime.MinValue,
                _parserSettingsRepository.Data.LastParsedMessageID);

            var unparsedLogLines = FilterAlreadyParsedLines(logLines, timeStampOfCurrentParsingLogfile, lastParseData.MessageID);

            foreach (var logLine in unparsedLogLines)
            {
                var possibleData = ParseSingleLine(logLine, timeStampOfCurrentParsingLogfile);
                if (possibleData != null)
                {
                    lastParseData = possibleData;
                }
            }

            return lastParseData;
        }

        /// <summary>
        /// Argument exceptions and the configuration exception are logged and rethrown, which ends
        /// the whole batch. The ArgumentNullException catch has to come before ArgumentException
        /// because it derives from it. Any other exception marks only this entry as corrupt,
        /// increments the parse_errors counter and returns null, so parsing continues with the next
        /// entry.
        /// </summary>
        private LastParseData ParseSingleLine(XElement logLine, DateTime timeStampOfCurrentParsingLogfile)
        {
            try
            {
                return ParseSingleLineWithoutErrorHandling(logLine, timeStampOfCurrentParsingLogfile);
            }
            catch (ArgumentNullException argumentNullException)
            {
                _loggingChannel.LogException(
                    () => $"A {typeof(ArgumentNullException)} has been thrown by parsing a single line.",
                    argumentNullException);
                throw;
            }
            catch (ArgumentException argumentException)
            {
                _loggingChannel.LogException(
                    () => $"A {typeof(ArgumentException)} has been thrown by parsing a single line.",
                    argumentException);
                throw;
            }
            catch (InvalidObfuscationConfigurationException obfuscationConfigurationException)
            {
                _loggingChannel.LogException(
                    () => $"A {typeof(InvalidObfuscationConfigurationException)} has been thrown by parsing a single line.",
                    obfuscationConfigurationException);
                throw;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(
                   (
                       "Entry of log file is corrupt and hence will be ignored! Exception message was: " +
                       e.Message + ", thereby increasing parse error").ToString, e);
                _configurationFileRepository.IncrementKeyValuePair("parse_errors");
            }

            return null;
        }

        /// <summary>
        /// Flushing happens before ClearAggregatedValues and before _lastSendTimeStamp moves, so
        /// the values gathered up to and including this entry are sent first. Example with a
        /// 15-minute interval and a last send at 10:00: an entry at 10:15 flushes, clears and sets
        /// the last send to 10:15, while an entry at 10:14 does neither.
        /// </summary>
        private LastParseData ParseSingleLineWithoutErrorHandling(XElement logLine, DateTime timeStampOfCurrentParsingLogfile)
        {
            // A missing TimeStamp attribute makes the cast throw ArgumentNullException, which
            // aborts the batch. A malformed value throws FormatException, which ParseSingleLine
            // treats as a corrupt entry.
            var logLineTimeStamp = GetLogLineTimeStamp(logLine);
            var lastParsedMessageId = ParseMessageId(logLine);
            // Must run before the interval checks, so that a first-ever entry is not measured
            // against MinValue and flushed at once.
            InitializeLastSendingTimeStamps(logLineTimeStamp);

            foreach (var ruleSet in _ruleSets)
            {
                // Yields the rest of the thread's time slice between rule sets.
                Thread.Sleep(0);
                ParseLine(logLine, ruleSet);
            }

            var aggregationIntervalPassed = HasAggregationIntervalPassed(logLineTimeStamp);
            var monthlyIntervalPassed = HasMonthlyIntervalPassed(logLineTimeStamp);
            FlushProperties(aggregationIntervalPassed, logLineTimeStamp, monthlyIntervalPassed);

            // Runs after the rules but before the timestamps are reset. A rule set that raised its
            // flag during ParseLine causes the status to be persisted with this entry's position.
            SetParsingStatusForRuleSets(timeStampOfCurrentParsingLogfile, logLineTimeStamp, lastParsedMessageId);
            if (aggregationIntervalPassed)
            {
                ClearAggregatedValues();
                _lastSendTimeStamp = logLineTimeStamp;
            }

            if (monthlyIntervalPassed)
            {
                SetUpLastUploadTimeStampOfMonthlyProperties(logLineTimeStamp);
            }

            if (HasContinuousUpdateIntervalPassed(logLineTimeStamp))
            {
                HandleContinuousSending(logLineTimeStamp);
            }

            return new LastParseData(logLineTimeStamp, lastParsedMessageId);
        }

        /// <summary>
        /// Persists once for each flagged rule set and clears that flag, so a later entry persists
        /// again only if a rule raises the flag anew.
        /// </summary>
        private void SetParsingStatusForRuleSets(DateTime timeStampOfCurrentParsingLogfile, DateTime logLineTimeStamp, int lastParsedMessageId)
        {
            foreach (var ruleSet in _ruleSets)
            {
                if (ruleSet.SetCurrentParsingStatus)
                {
                    SetCurrentParsingStatus(_parserStatusHandler, _parserSettingsRepository.Data, timeStampOfCurrentParsingLogfile, logLineTimeStamp, lastParsedMessageId);
                    ruleSet.SetCurrentParsingStatus = false;
                }
            }
        }

        private void FlushProperties(bool aggregationIntervalPassed, DateTime logLineTimeStamp, bool monthlyIntervalPassed)
        {
            if (aggregationIntervalPassed)
            {
                FlushAggregatedValues(logLineTimeStamp);
            }

            if (monthlyIntervalPassed)
            {
                FlushMonthlyValues(logLineTimeStamp);
            }
        }

        /// <summary>
        /// Only a MinValue timestamp is seeded, meaning no value was persisted or set before.
        /// </summary>
        private void InitializeLastSendingTimeStamps(DateTime logLineTimeStamp)
        {
            if (_lastSendTimeStamp == DateTime.MinValue)
            {
                _lastSendTimeStamp = logLineTimeStamp;
            }

            if (_lastContinuousTimestamp == DateTime.MinValue)
            {
                _lastContinuousTimestamp = logLineTimeStamp;
            }
        }

        private List<XElement> FilterAlreadyParsedLines(IReadOnlyList<XElement> logLines, DateTime timeStampOfCurrentParsingLogfile,
            int lastParsedMessageId)
        {
            return logLines.Where(logLine => IsNotYetParsed(timeStampOfCurrentParsingLogfile, lastParsedMessageId, logLine)).ToList();
        }

        /// <summary>
        /// An entry counts as already parsed only when it comes from the same log file as the last
        /// persisted run and its MsgID is at or below the last parsed ID. Example with last ID 120:
        /// in that same file ID 118 is dropped and ID 121 is kept, and every entry of another file
        /// is kept. A corrupt entry is counted as a parse error and filtered out by returning
        /// false.
        /// </summary>
        private bool IsNotYetParsed(DateTime timeStampOfCurrentParsingLogfile, int lastParsedMessageId, XElement logLine)
        {
            try
            {
                var actualMessageId = ParseMessageId(logLine);
                if (_parserSettingsRepository.Data.TimeStampOfLastParsedLogFile == timeStampOfCurrentParsingLogfile &&
                    actualMessageId <= lastParsedMessageId)
                {
                    return false;
                }

                return true;
            }
            catch (ArgumentNullException argumentNullException)
            {
                _loggingChannel.LogException(
                    () => $"An {typeof(ArgumentNullException)} was thrown when filtering the already parsed lines.",
                    argumentNullException);
                throw;
            }
            catch (ArgumentException argumentException)
            {
                _loggingChannel.LogException(
                    () => $"An {typeof(ArgumentException)} was thrown when filtering the already parsed lines.",
                    argumentException);
                throw;
            }
            catch (InvalidObfuscationConfigurationException invalidObfuscationConfigurationException)
            {
                _loggingChannel.LogException(
                    () => $"An {typeof(InvalidObfuscationConfigurationException)} was thrown when filtering the already parsed lines.",
                    invalidObfuscationConfigurationException);
                throw;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(
                    (
                        "Entry of log file is corrupt and hence will be ignored! Exception message was: " +
                        e.Message + ", thereby increasing parse error").ToString, e);
                _configurationFileRepository.IncrementKeyValuePair("parse_errors");
            }

            return false;
        }

        /// <summary>
        /// Gives every monthly property the same upload time. HasMonthlyIntervalPassed later
        /// measures months from it.
        /// </summary>
        private void SetUpLastUploadTimeStampOfMonthlyProperties(DateTime timeStampToSet)
        {
            foreach (var monthlyProperty in _ruleSets.SelectMany(ruleSet => ruleSet.MonthlyProperties))
            {
                monthlyProperty.LastUploadDateTime = timeStampToSet;
            }
        }

        /// <summary>
        /// When the status was read and a last parsed time exists, non-aggregated properties are
        /// flushed again at that time without being reset. When the status is null, nothing is
        /// sent.
        /// </summary>
        private void SendInitialNonAggregatedProperties(ParserStatus parserStatus)
        {
            if (parserStatus != null)
            {
                if (_parserSettingsRepository.Data.LastParsedTimestamp.HasValue)
                {
                    foreach (var ruleSet in _ruleSets)
                    {
                        ruleSet.FlushProperties(_parserSettingsRepository.Data.LastParsedTimestamp.Value,
                            FlushMode.NonAggregatedWithoutReset);
                    }
                }
            }
        }

        /// <summary>
        /// Collects and stores the status of all wrappers, then copies the in-memory timestamps and
        /// the given position into the settings and saves them.
        /// </summary>
        private void SetCurrentParsingStatus(IParserStatusHandler parserStatusHandler, IParserSettings parserSettings, DateTime timeStampOfCurrentParsingLogfile, DateTime lastParsedTimeStamp, int lastParsedMessageId)
            {
                var parserStatus = parserStatusHandler.ExtractStatusFromWrappers(_ruleSets);
                parserStatusHandler.StoreParserStatus(parserStatus);

                parserSettings.LastSendTimestamp = _lastSendTimeStamp;
                parserSettings.LastParsedTimestamp = lastParsedTimeStamp;
                parserSettings.TimeStampOfLastParsedLogFile = timeStampOfCurrentParsingLogfile;
                parserSettings.LastParsedMessageID = lastParsedMessageId;
                parserSettings.LastContinuousTimestamp = _lastContinuousTimestamp;
                _parserSettingsRepository.SaveChanges();
            }

        private void FlushAggregatedValues(DateTime timestamp)
        {
            foreach (var ruleSetWrapper in _ruleSets)
            {
                ruleSetWrapper.FlushAggregatedProperties(timestamp);
            }
        }

        private void FlushMonthlyValues(DateTime timestamp)
        {
            foreach (var ruleSetWrapper in _ruleSets)
            {
                ruleSetWrapper.FlushMonthlyProperties(timestamp);
            }
        }

        private void ClearAggregatedValues()
        {
            foreach (var ruleSet in _ruleSets)
            {
                ruleSet.ClearTypInAggregatedPropertyDictionary(PropertyMode.Aggregated);
            }
        }

        private void HandleContinuousSending(DateTime logLineTimeStamp)
        {
            // Uses the same threshold as HasContinuousUpdateIntervalPassed. With an interval of 0,
            // any entry not older than the last continuous time forces a flush.
            if (logLineTimeStamp.Subtract(_lastContinuousTimestamp).TotalMinutes < _continuousUpdateIntervalMin)
            {
                return;
            }

            foreach (var ruleSet in _ruleSets)
            {
                ruleSet.ForceFlushProperties(logLineTimeStamp);
            }

            _lastContinuousTimestamp = logLineTimeStamp;
        }

        private bool HasContinuousUpdateIntervalPassed(DateTime parserTimeStamp)
        {
            return parserTimeStamp.Subtract(_lastContinuousTimestamp).TotalMinutes >= _continuousUpdateIntervalMin;
        }

        /// <summary>
        /// Example with AggregationIntervalMin 15 and a last send at 10:00: 10:14:59 gives about
        /// 14.98 minutes and no flush, while 10:15 gives 15 and a flush. This interval is read from
        /// the settings on every call.
        /// </summary>
        private bool HasAggregationIntervalPassed(DateTime parserTimeStamp)
        {
            return parserTimeStamp.Subtract(_lastSendTimeStamp).TotalMinutes >= _parserSettingsRepository.Data.AggregationIntervalMin;
        }

        /// <summary>
        /// Only the first monthly property of each rule set is checked. The method returns true as
        /// soon as any rule set has crossed a month boundary.
        /// </summary>
        private bool HasMonthlyIntervalPassed(DateTime parserTimeStamp)
        {
            foreach (var ruleSet in _ruleSets)
            {
                var monthlyProperty = ruleSet.MonthlyProperties.FirstOrDefault();
                if (monthlyProperty != null && MonthDifference(monthlyProperty.LastUploadDateTime, parserTimeStamp) >= 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts calendar month boundaries and ignores days. The 31st of one month to the 1st of
        /// the next gives 1, the 1st to the 31st of the same month gives 0, and December to January
        /// of the next year gives |(12 − 1) + 12 × (−1)| = 1. Because of the absolute value, an
        /// entry a month older than the last upload also counts.
        /// </summary>
        private int MonthDifference(DateTime lastTimestamp, DateTime currentTimestamp)
        {
            return Math.Abs(
                (lastTimestamp.Month - currentTimestamp.Month) +
                12 * (lastTimestamp.Year - currentTimestamp.Year));
        }

        /// <summary>
        /// Throws when a rule set has no rule list. Otherwise each top-level rule's Run is applied
        /// to the entry in list order.
        /// </summary>
        private void ParseLine(XElement logLine, ParserConfigurationWrapper.RuleSetWrapper ruleSet)
        {
            if (ruleSet.Rule == null)
            {
                var argumentException = new ArgumentException("No rules defined", nameof(ruleSet));
                _loggingChannel.LogException(() => "No rules defined", argumentException);
                throw argumentException;
            }

            foreach (var rule in ruleSet.Rule)
            {
                rule.Run(logLine);
            }
        }

        private static DateTime GetLogLineTimeStamp(XElement logElement)
        {
            return (DateTime)logElement.Attribute("TimeStamp");
        }

        /// <summary>
        /// Like the timestamp cast, this throws ArgumentNullException when MsgID is missing and
        /// FormatException when its value is not an integer.
        /// </summary>
        private static int ParseMessageId(XElement logElement)
        {
            return (int)logElement.Attribute("MsgID");
        }

        /// <summary>
        /// Position of the last successfully parsed entry. It is returned per entry and becomes the
        /// persisted resume point.
        /// </summary>
        private class LastParseData
        {
            public DateTime Timestamp { get; }
            public int MessageID { get; }

            public LastParseData(DateTime timestamp, int messageID)
            {
                Timestamp = timestamp;
                MessageID = messageID;
            }
        }
    }
}
