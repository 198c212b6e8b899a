/*
 * Turns the live rule-set wrappers into a serializable ParserStatus, persists it under one fixed
 * name in the data store, and reads it back. ExtractStatusFromWrappers copies each wrapper's
 * property lists into a RuleSetStatus. It also walks each rule tree depth-first, adding one
 * RuleStatus per rule, so nested rules end up in a single flat list. StoreParserStatus replaces
 * any existing entry. ReadParserStatusFromStore returns null when the store reports the entry as
 * missing.
 */
using System.Collections.Generic;
using Garlario.IoT.Client.Parser.Data;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

namespace Garlario.IoT.Client.Parser.GenericParser
{
    using System;
    using MAP.Contracts.Services.DataStore;
    using MAP.Contracts.Services.Logging;

    internal class ParserStatusHandler : IParserStatusHandler
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IDataStore _dataStore;

        /// <summary>
        /// Because the key is fixed, each store overwrites the previous status.
        /// </summary>
        private const string FILE_NAME = "ParserStatusContext";

        internal ParserStatusHandler(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ParserStatusHandler));
            _dataStore = dataStore;
        }

        /// <summary>
        /// New lists are built from each wrapper's property lists. Later additions to or removals
        /// from a wrapper's lists therefore do not change the returned status, though the items
        /// themselves are shared.
        /// </summary>
        public ParserStatus ExtractStatusFromWrappers(IReadOnlyList<RuleSetWrapper> ruleSetWrappers)
        {
            var ruleStatuses = new List<RuleStatus>();
            var ruleSetStatuses = new List<RuleSetStatus>();

            foreach (var ruleSetWrapper in ruleSetWrappers)
            {
                var ruleSetStatus = new RuleSetStatus()
                {
                    MonthlyUploadedProperties = new List<IntervalProperty>(ruleSetWrapper.MonthlyProperties),
                    AggregatedProperties = new List<IntervalProperty>(ruleSetWrapper.AggregatedProperties),
                    Properties = new List<RuleSetProperty>(ruleSetWrapper.Properties),
                    Name = ruleSetWrapper.Name
                };
                ruleSetStatuses.Add(ruleSetStatus);

                foreach (var rule in ruleSetWrapper.Rule)
                {
                    AddRuleStatusForRuleWrapperAndChildren(rule, ruleStatuses);
                }
            }

            return new ParserStatus()
            {
                RuleSetStatuses = ruleSetStatuses,
                RuleStatuses = ruleStatuses
            };
        }

        public void StoreParserStatus(ParserStatus status)
        {
            // The existing entry is deleted first so the following write replaces it under the
            // same name.
            if (_dataStore.DoesNameExist(FILE_NAME, typeof(ParserStatus)))
            {
                _dataStore.Delete(FILE_NAME, typeof(ParserStatus));
            }

            _dataStore.Write(FILE_NAME, status, new Dictionary<string, string>());
        }

        /// <summary>
        /// Only ArgumentOutOfRangeException is treated as "not found" and turned into null. Every
        /// other exception reaches the caller.
        /// </summary>
        public ParserStatus ReadParserStatusFromStore()
        {
            ParserStatus parserStatus;
            try
            {
                parserStatus = _dataStore.Read<ParserStatus>(FILE_NAME);
            }
            catch (ArgumentOutOfRangeException argumentOutOfRangeException)
            {
                _loggingChannel.LogException(() => $"the file or folder '{FILE_NAME}' was not found.", argumentOutOfRangeException);
                return null;
            }

            return parserStatus;
        }

        /// <summary>
        /// Adds the parent before its children, so rule A with children B and C yields A, B, C.
        /// Variables are copied into a SerializableDictionary for storage.
        /// </summary>
        private void AddRuleStatusForRuleWrapperAndChildren(
            ParserConfigurationWrapper.RuleWrapper ruleWrapper,
            List<RuleStatus> ruleStatuses)
        {
            var serializableRuleVariables = new SerializableDictionary<string, ParserConfigurationWrapper.RuleVariable>(ruleWrapper.InternalVariables);
            var ruleStatus = new RuleStatus()
            {
                Name = ruleWrapper.Name,
                Variables = serializableRuleVariables,
                IsActive = ruleWrapper.IsActive
            };

            ruleStatuses.Add(ruleStatus);

            foreach (var childRuleWrapper in ruleWrapper.Rules)
            {
                AddRuleStatusForRuleWrapperAndChildren(childRuleWrapper, ruleStatuses);
            }
        }
    }
}
