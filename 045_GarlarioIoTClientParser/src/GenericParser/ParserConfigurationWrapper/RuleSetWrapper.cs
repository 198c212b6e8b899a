/*
 * Keeps the runtime state of one rule set and turns it into HistoricalData messages on an IIoTHub.
 * That state is its rule wrappers, its property definitions, and the current values of normal,
 * aggregated, monthly and IoT-Hub-only properties. The constructor builds rules and definitions
 * from a RuleSet, restores stored values from a ParserStatus, then adds an empty entry for each
 * defined property that is still missing. While parsing, rules read through GetVariable and write
 * through SetProperty, SetPropertyWithCertainUploadInterval and SetIoTHubOnlyProperty.
 * FlushProperties and the other flush methods upload the values and then reset or clear them by
 * mode, and most of them set SetCurrentParsingStatus to true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.HistoricalData;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Parser.Data;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    /// <summary>
    /// Wrapper class that holds all necessary variables derived from Building Blocks for Rule logging
    /// </summary>
    public class RuleSetWrapper : IVariableHandlingParent
    {
        private const string PROPERTY_TYPE_STRING = "STRING";
        private const string PROPERTY_NAME_SUFFIX_COUNT = "Count";
        private const string PROPERTY_TYPE_NUMBER = "NUMBER";

        /// <summary>
        /// Used for obfuscating file data
        /// </summary>
        private readonly IObfuscator _obfuscator;

        /// <summary>
        /// Used for sending property changes to IoT Hub
        /// </summary>
        private readonly IIoTHub _iotHub;

        /// <summary>
        /// Handed to every RuleWrapper this class creates and used for nothing else here.
        /// </summary>
        private readonly ILoggingChannelFactory _loggingChannelFactory;

        /// <summary>
        /// Instance to store important parsing information for the continuous sending message
        /// </summary>
        public bool SetCurrentParsingStatus { get; set; }

        public RuleSetWrapper(RuleSet ruleSet, IIoTHub iotHub, ILoggingChannelFactory loggingChannelFactory)
           : this(ruleSet, null, new Obfuscator(new ObfuscationConfiguration { Properties = new ObfuscationConfigurationProperty[] { } }), iotHub, loggingChannelFactory)
        {
        }

        /// <summary>
        /// Restored status entries take precedence: HarvestAllRuleSetStatuses runs before the three
        /// setup calls, and each setup call only adds a name that is not already present.
        /// HarvestAllRuleSetStatuses needs Name, so Name must be assigned first.
        /// </summary>
        public RuleSetWrapper(RuleSet ruleSet, ParserStatus parserStatus, IObfuscator obfuscator, IIoTHub iotHub, ILoggingChannelFactory loggingChannelFactory)
        {
            _obfuscator = obfuscator;
            _iotHub = iotHub;
            _loggingChannelFactory = loggingChannelFactory;
            Rule = HarvestAllRules(ruleSet, parserStatus);
            Property = HarvestAllProperties(ruleSet);
            Name = ruleSet.Name;
            HarvestAllRuleSetStatuses(parserStatus);
            foreach (var prop in Property)
            {
                SetupAllNormalProperties(prop);
                SetupAllAggregatedProperties(prop);
                SetupAllMonthlyProperties(prop);
            }
        }

        /// <summary>
        /// Creates an empty monthly entry for a Monthly definition unless an entry with that name
        /// already exists, for example one restored from the status. A restored entry keeps its sub
        /// entries.
        /// </summary>
        private void SetupAllMonthlyProperties(PropertyDefinitionWrapper propertyDefinitionWrapper)
        {
            if (propertyDefinitionWrapper.Mode.Equals(PropertyMode.Monthly) && !MonthlyProperties.Any(x => x.Property.Equals(propertyDefinitionWrapper.Name, StringComparison.InvariantCulture)))
            {
                MonthlyProperties.Add(new IntervalProperty
                {
                    Property = propertyDefinitionWrapper.Name,
                    SubEntries = new SerializableDictionary<string, long>(),
                    LastUploadDateTime = DateTime.MinValue
                });
            }
        }

        /// <summary>
        /// Aggregated and InternalAggregated definitions share AggregatedProperties. They are told
        /// apart later only by looking up the definition's mode by name.
        /// </summary>
        private void SetupAllAggregatedProperties(PropertyDefinitionWrapper propertyDefinitionWrapper)
        {
            if (propertyDefinitionWrapper.Mode.Equals(PropertyMode.Aggregated) || propertyDefinitionWrapper.Mode.Equals(PropertyMode.InternalAggregated))
            {
                if (!AggregatedProperties.Any(x => x.Property.Equals(propertyDefinitionWrapper.Name, StringComparison.InvariantCulture)))
                {
                    AggregatedProperties.Add(new IntervalProperty
                    {
                        Property = propertyDefinitionWrapper.Name,
                        SubEntries = new SerializableDictionary<string, long>(),
                        LastUploadDateTime = DateTime.MinValue
                    });
                }
            }
        }

        /// <summary>
        /// Normal, Internal and NormalWithReset definitions share the Properties list. A new entry
        /// starts with the definition's type and default value.
        /// </summary>
        private void SetupAllNormalProperties(PropertyDefinitionWrapper propertyDefinitionWrapper)
        {
            if (propertyDefinitionWrapper.Mode.Equals(PropertyMode.Normal) || propertyDefinitionWrapper.Mode.Equals(PropertyMode.Internal) || propertyDefinitionWrapper.Mode.Equals(PropertyMode.NormalWithReset))
            {
                if (!Properties.Exists(x => x.Name.Equals(propertyDefinitionWrapper.Name, StringComparison.InvariantCulture)))
                {
                    Properties.Add(new RuleSetProperty
                    {
                        Name = propertyDefinitionWrapper.Name,
                        Variable = new RuleVariable(propertyDefinitionWrapper.Type, propertyDefinitionWrapper.Default),
                        LastUploadDateTime = DateTime.MinValue
                    });
                }
            }
        }

        private void HarvestAllRuleSetStatuses(ParserStatus parserStatus)
        {
            // Matches the rule set by its name with a case-sensitive comparison. A null status, a
            // null status list or no match leaves all three collections as they were.
            var ruleSetStatus = parserStatus?.RuleSetStatuses?.FirstOrDefault(rss => rss.Name.Equals(Name));
            if (ruleSetStatus != null)
            {
                // Properties and AggregatedProperties are replaced by new lists filled from the
                // status. MonthlyProperties has no setter, so its restored entries are appended
                // instead.
                Properties = new List<RuleSetProperty>(ruleSetStatus.Properties);
                AggregatedProperties = new List<IntervalProperty>(ruleSetStatus.AggregatedProperties);
                foreach (var ruleSetStatusMonthlyUploadedProperty in ruleSetStatus.MonthlyUploadedProperties)
                {
                    MonthlyProperties.Add(ruleSetStatusMonthlyUploadedProperty);
                }
            }
        }

        private static List<PropertyDefinitionWrapper> HarvestAllProperties(RuleSet ruleSet)
        {
            var harvestPropertyDefinition = new List<PropertyDefinitionWrapper>();
            foreach (var propertyDefinition in ruleSet.Property)
            {
                harvestPropertyDefinition.Add(new PropertyDefinitionWrapper(propertyDefinition));
            }

            return harvestPropertyDefinition;
        }

        private List<RuleWrapper> HarvestAllRules(RuleSet ruleSet, ParserStatus parserStatus)
        {
            var harvestRules = new List<RuleWrapper>();
            foreach (var rule in ruleSet.Rule)
            {
                // Each rule gets this wrapper as its parent, which is how rules reach GetVariable,
                // the setters and ActivateParentRule.
                harvestRules.Add(new RuleWrapper(rule, this, parserStatus, _loggingChannelFactory));
            }

            return harvestRules;
        }

        /// <summary>
        /// Resets the Properties to empty values and the sub entries of the aggregated properties to zero
        /// </summary>
        public void ResetProperties()
        {
            // Values are set to an empty string, not to their defaults, unlike
            // ResetGivenProperties. Monthly and IoT-Hub-only entries are not touched.
            foreach (var property in Properties)
            {
                property.Variable.Value = string.Empty;
            }

            // Keys survive with a count of zero, so {k1:5, k2:3} becomes {k1:0, k2:0}, and
            // LastUploadDateTime goes back to DateTime.MinValue.
            var localAggregatedPropertyCopy = new List<IntervalProperty>();
            foreach (var interval in AggregatedProperties)
            {
                var localAggregatedSubEntriesCopy = new SerializableDictionary<string, long>();
                foreach (var subEntry in interval.SubEntries)
                {
                    localAggregatedSubEntriesCopy[subEntry.Key] = 0;
                }
                localAggregatedPropertyCopy.Add(new IntervalProperty
                {
                    Property = interval.Property,
                    SubEntries = localAggregatedSubEntriesCopy,
                    LastUploadDateTime = DateTime.MinValue
                });
            }
            // The list is emptied and refilled with new IntervalProperty objects, so any reference
            // to an old entry held elsewhere no longer belongs to this list.
            AggregatedProperties.Clear();
            foreach (var localProperty in localAggregatedPropertyCopy)
            {
                AggregatedProperties.Add(new IntervalProperty
                {
                    Property = localProperty.Property,
                    SubEntries = localProperty.SubEntries,
                    LastUploadDateTime = localProperty.LastUploadDateTime
                });
            }
        }

        /// <summary>
        /// Gets a Variable that can be used in Rules
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="aggregatedKey"></param>
        /// <returns></returns>
        public RuleVariable GetVariable(string variableName, string aggregatedKey = "")
        {
            // Lookup order is normal properties first, then aggregated, then monthly. The first
            // hit wins, so a name present in both Properties and an interval list is always read
            // from Properties.
            var property = Properties.FirstOrDefault(x => x.Name.Equals(variableName, StringComparison.InvariantCulture));
            if (property != null)
            {
                // Returns a new RuleVariable, so a caller changing it does not alter the stored
                // one.
                return new RuleVariable(property.Variable.Type, property.Variable.Value);
            }

            var intervalProperty = TryGetIntervalProperty(AggregatedProperties, variableName, aggregatedKey);
            if (intervalProperty != null)
            {
                return new RuleVariable(intervalProperty.Type, intervalProperty.Value);
            }

            var monthlyProperty = TryGetIntervalProperty(MonthlyProperties, variableName, aggregatedKey);
            if (monthlyProperty != null)
            {
                return new RuleVariable(monthlyProperty.Type, monthlyProperty.Value);
            }

            // Unknown names, and interval properties read without a matching sub entry key, all
            // yield Number "0".
            return new RuleVariable(Type.Number, 0.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Tries to find <paramref name="variableName"/> in collection <paramref name="source"/> with given <paramref name="subEntryKey"/>
        /// </summary>
        /// <param name="source">Collection containing searching <paramref name="variableName"/></param>
        /// <param name="variableName">Variable name for searching</param>
        /// <param name="subEntryKey">Aggregated key in collection</param>
        /// <returns></returns>
        private static RuleVariable TryGetIntervalProperty(IEnumerable<IntervalProperty> source, string variableName, string subEntryKey = "")
        {
            // Returns null unless the key is not blank and exists in the sub entries. For example,
            // "Errors" with key "E1" and sub entries {E1: 4} gives Number "4", while key "" gives
            // null even when the property exists.
            var intervalProperty = source.FirstOrDefault(x => x.Property.Equals(variableName));
            if (intervalProperty != null)
            {
                // If the key is absent, FirstOrDefault yields a default pair whose Key is null,
                // which the next check rejects.
                var found = intervalProperty.SubEntries.FirstOrDefault(x => x.Key.Equals(subEntryKey));
                if (!string.IsNullOrWhiteSpace(subEntryKey) && !string.IsNullOrEmpty(found.Key))
                {
                    return new RuleVariable
                    {
                        Type = Type.Number,
                        Value = found.Value.ToString(CultureInfo.InvariantCulture)
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Used by the parser to set properties
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="variable"></param>
        public void SetProperty(string propertyName, RuleVariable variable)
        {
            // Only names in the Properties list can be set here. Aggregated or monthly names reach
            // the throw below.
            var property = Properties.FirstOrDefault(x => x.Name.Equals(propertyName, StringComparison.InvariantCulture));
            if (property != null)
            {
                if (_obfuscator.TryObfuscate(propertyName, variable.Value, out var obfuscatedValue))
                {
                    variable.Value = obfuscatedValue;
                }

                property.Variable = variable;
            }
            else
            {
                // The property name is passed as the exception's parameter name, and "Unknown
                // Property" is the message.
                throw new ArgumentException("Unknown Property", propertyName);
            }
        }

        /// <summary>
        /// Used by the parser to set aggregated properties
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="aggregateKey"></param>
        /// <param name="aggregateValue"></param>
        public void SetAggregatedProperty(string propertyName, string aggregateKey, long aggregateValue)
        {
            var intervalProperty = AggregatedProperties.FirstOrDefault(x => x.Property.Equals(propertyName, StringComparison.InvariantCulture));
            // An unknown name or an empty key is ignored silently instead of throwing.
            if (intervalProperty == null || string.IsNullOrEmpty(aggregateKey))
            {
                return;
            }

            // Values add up per key. For example, adding 3 and then 2 under key k leaves k at 5.
            if (intervalProperty.SubEntries.ContainsKey(aggregateKey))
            {
                intervalProperty.SubEntries[aggregateKey] += aggregateValue;
            }
            else
            {
                intervalProperty.SubEntries.Add(aggregateKey, aggregateValue);
            }
        }

        /// <summary>
        /// Used by the parser to set aggregated or monthly properties
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="aggregateKey"></param>
        /// <param name="aggregateValue"></param>
        public void SetPropertyWithCertainUploadInterval(string propertyName, string aggregateKey, long aggregateValue)
        {
            // Ignores an empty key or an unknown definition. Whitespace-only keys are accepted.
            if (string.IsNullOrEmpty(aggregateKey))
            {
                return;
            }

            var propertyDefinition = Property.FirstOrDefault(x => x.Name.Equals(propertyName, StringComparison.InvariantCulture));
            if (propertyDefinition == null)
            {
                return;
            }

            // Aggregated modes add to the running sum through SetAggregatedProperty, while Monthly
            // overwrites. Writing 7 and then 9 under one key leaves 16 in an aggregated property
            // but 9 in a monthly one.
            if (propertyDefinition.Mode.Equals(PropertyMode.Aggregated) || propertyDefinition.Mode.Equals(PropertyMode.InternalAggregated))
            {
                SetAggregatedProperty(propertyName, aggregateKey, aggregateValue);
            }

            if (propertyDefinition.Mode.Equals(PropertyMode.Monthly))
            {
                var monthlyProperty = MonthlyProperties.FirstOrDefault(x => x.Property.Equals(propertyName, StringComparison.InvariantCulture));
                if (monthlyProperty == null)
                {
                    return;
                }
                if (monthlyProperty.SubEntries.ContainsKey(aggregateKey))
                {
                    monthlyProperty.SubEntries[aggregateKey] = aggregateValue;
                }
                else
                {
                    monthlyProperty.SubEntries.Add(aggregateKey, aggregateValue);
                }
            }
        }

        /// <summary>
        /// Stores a short-lived IoTHubOnly property until the next IoTHubOnly flush.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyType"></param>
        /// <param name="propertyValue"></param>
        public void SetIoTHubOnlyProperty(string propertyName, string propertyType, string propertyValue)
        {
            // Entries are appended without checking for duplicates, so the same name added twice
            // is sent twice at the next IoTHubOnly flush.
            IoTHubOnlyProperties.Add(new IoTHubOnlyProperty { Name = propertyName, Type = propertyType, Value = propertyValue });
        }

        /// <summary>
        /// Activates the given rule in all rules of this rule set
        /// </summary>
        /// <param name="ruleName"></param>
        /// <param name="variables"></param>
        public void ActivateParentRule(string ruleName, Dictionary<string, RuleVariable> variables)
        {
            // Each rule gets the call; which rules react to ruleName is decided inside
            // RuleWrapper.
            foreach (var rule in Rule)
            {
                rule.ActivateRule(ruleName, variables);
            }
        }

        /// <summary>
        /// Passes the deactivation of ruleName to every rule, in the same way as
        /// ActivateParentRule.
        /// </summary>
        public void DeactivateParentRule(string ruleName)
        {
            foreach (var rule in Rule)
            {
                rule.DeactivateRule(ruleName);
            }
        }

        /// <summary>
        /// Sends a continuous sending ping to IoT Hub
        /// </summary>
        /// <param name="timeStamp"></param>
        public void ForceFlushProperties(DateTime timeStamp)
        {
            // Sends a fixed message named "ContinuousSending" with an empty type and the value
            // "ping". No property values are included.
            SendHistoricalDataToIoTHub("ContinuousSending", string.Empty, "ping", timeStamp);
            SetCurrentParsingStatus = true;
        }

        /// <summary>
        /// Sends the sub entries of all aggregated properties to IoT Hub
        /// </summary>
        /// <param name="timeStamp"></param>
        public void FlushAggregatedProperties(DateTime timeStamp)
        {
            // Only entries whose definition has mode Aggregated are sent; InternalAggregated
            // entries and entries without a definition are skipped. The millisecond offset
            // restarts at zero for each property, so property A with three keys goes out at t, t+1
            // and t+2, and B with two keys at t and t+1. Nothing is cleared afterwards.
            foreach (var aggregatedVariable in AggregatedProperties.Where(x => Property.FirstOrDefault(y => y.Name.Equals(x.Property, StringComparison.InvariantCulture))?.Mode.Equals(PropertyMode.Aggregated) == true).ToList())
            {
                var aggregatedSubEntries = aggregatedVariable.SubEntries;
                var millisecondOffset = 0;
                foreach (var subEntry in aggregatedSubEntries)
                {
                    SendHistoricalDataToIoTHub(aggregatedVariable.Property, subEntry.Key,
                            subEntry.Value.ToString(CultureInfo.InvariantCulture), timeStamp.AddMilliseconds(millisecondOffset));
                    millisecondOffset++;
                }

                // The flag is set once per matching property, so it stays unchanged when no
                // property matches.
                SetCurrentParsingStatus = true;
            }
        }

        public void FlushMonthlyProperties(DateTime timeStamp)
        {
            // Every monthly sub entry is sent with the same timestamp, and the entries are not
            // cleared. The flag is set for each monthly property, even one with no sub entries.
            foreach (var monthlyProperties in MonthlyProperties)
            {
                foreach (var subEntry in monthlyProperties.SubEntries)
                {
                    SendHistoricalDataToIoTHub(monthlyProperties.Property, subEntry.Key, subEntry.Value.ToString(CultureInfo.InvariantCulture), timeStamp);
                }

                SetCurrentParsingStatus = true;
            }
        }

        /// <summary>
        /// Each matching entry gets a new empty dictionary, so its keys are dropped, unlike
        /// ResetProperties, which keeps them at zero. SetCurrentParsingStatus is not changed.
        /// </summary>
        public void ClearAggregatedPropertiesInDictionary()
        {
            // Only pure Aggregated entries are cleared. InternalAggregated entries keep their
            // values. An aggregated entry with no definition, for example one that was restored
            // from an old status, is skipped.
            foreach (var aggregatedVariable in AggregatedProperties.Where(x =>
                Property.FirstOrDefault(y => y.Name.Equals(x.Property, StringComparison.InvariantCulture))?.Mode.Equals(PropertyMode.Aggregated) == true).ToList())
            {
                aggregatedVariable.SubEntries = new SerializableDictionary<string, long>();
            }
        }

        /// <summary>
        /// Drops every sub entry of aggregated entries whose definition has the given mode, and
        /// sets the flag only if at least one entry matched.
        /// </summary>
        public void ClearTypInAggregatedPropertyDictionary(PropertyMode mode)
        {
            foreach (var aggregatedVariable in AggregatedProperties.Where(x =>
                Property.FirstOrDefault(y => y.Name.Equals(x.Property, StringComparison.InvariantCulture))?.Mode.Equals(mode) == true).ToList())
            {
                aggregatedVariable.SubEntries = new SerializableDictionary<string, long>();
                SetCurrentParsingStatus = true;
            }
        }

        public void FlushProperties(DateTime timeStamp, FlushMode flushMode)
        {
            // IoTHubOnly sends just the buffered IoT-Hub-only entries and touches no other state.
            if (FlushMode.IoTHubOnly == flushMode)
            {
                FlushIoTHubOnly(timeStamp);
                return;
            }

            // Every mode other than IoTHubOnly also sends changed Normal properties, or
            // NormalWithReset properties for NormalReset. Internal properties are never sent by
            // this method, because only these two modes are passed on.
            PropertyMode mode = PropertyMode.Normal;
            if (FlushMode.Aggregated == flushMode)
            {
                // The aggregated values must be sent before they are cleared. Normal properties
                // whose value changed are also sent in this mode but are not reset.
                FlushAggregatedPropertiesAtMethodEnd(timeStamp);
                ClearTypInAggregatedPropertyDictionary(PropertyMode.Aggregated);
            }

            if (FlushMode.All == flushMode)
            {
                FlushAggregatedPropertiesAtMethodEnd(timeStamp);
            }

            if (flushMode == FlushMode.NormalReset)
            {
                mode = PropertyMode.NormalWithReset;
            }

            ICollection<string> nameOfPropertiesToReset = new System.Collections.ObjectModel.Collection<string>();
            // Collects the names of properties that differ from their defaults while sending them.
            // The resets below depend on that list, so they must run after this call.
            SetPropertyOfDefinedMode(timeStamp, nameOfPropertiesToReset, mode);

            if (FlushMode.NonAggregatedWithoutReset == flushMode)
            {
                SetCurrentParsingStatus = true;
            }

            if (flushMode == FlushMode.NormalReset)
            {
                // Only the NormalWithReset properties collected above go back to their defaults.
                ResetGivenProperties(nameOfPropertiesToReset);
            }

            if (FlushMode.NonAggregated == flushMode)
            {
                ResetGivenProperties(nameOfPropertiesToReset);
                // Normal properties go back to their defaults, InternalAggregated sums are
                // dropped, and pure Aggregated sums are kept.
                ClearTypInAggregatedPropertyDictionary(PropertyMode.InternalAggregated);
            }

            if (FlushMode.All == flushMode)
            {
                // After All, normal properties are at their defaults and both kinds of aggregated
                // entries are empty.
                ResetGivenProperties(nameOfPropertiesToReset);
                ClearTypInAggregatedPropertyDictionary(PropertyMode.Aggregated);
                ClearTypInAggregatedPropertyDictionary(PropertyMode.InternalAggregated);
            }
        }

        private void ResetGivenProperties(ICollection<string> nameOfPropertiesToReset)
        {
            if (nameOfPropertiesToReset == null)
            {
                return;
            }

            foreach (var propertyName in nameOfPropertiesToReset)
            {
                // Single throws if no definition or more than one definition has this name. The
                // names come from the definitions themselves, so only duplicate definitions can
                // trigger it.
                string defaultValue = Property.Single(pd => pd.Name.Equals(propertyName, StringComparison.InvariantCulture)).Default;
                RuleSetProperty property = Properties.FirstOrDefault(x => x.Name.Equals(propertyName, StringComparison.InvariantCulture));
                if (property != null)
                {
                    // LastKnownPropertyValues still holds the value sent before the reset. The
                    // next flush therefore sends the default if it differs from that value,
                    // ignoring case.
                    property.Variable.Value = defaultValue;
                }
            }

            // Set even when nothing was reset.
            SetCurrentParsingStatus = true;
        }

        private void FlushIoTHubOnly(DateTime timeStamp)
        {
            foreach (var ioTHubOnlyProperty in IoTHubOnlyProperties)
            {
                // The entry's Type goes into the message's property type slot, where other callers
                // put a sub entry key or an empty string.
                SendHistoricalDataToIoTHub(ioTHubOnlyProperty.Name, ioTHubOnlyProperty.Type, ioTHubOnlyProperty.Value, timeStamp);
            }

            // The buffer is emptied after sending, so each entry is sent at most once.
            IoTHubOnlyProperties.Clear();
        }

        public void ResetInternalAggregatedProperty(string propertyName)
        {
            // Throws for unknown names and for names whose definition is not InternalAggregated,
            // so pure Aggregated sums cannot be cleared this way.
            if (!Property.Any(x => x.Name.Equals(propertyName, StringComparison.InvariantCulture)))
            {
                throw new ArgumentException("Unknown property name", nameof(propertyName));
            }
            if (!Property.First(x => x.Name.Equals(propertyName, StringComparison.InvariantCulture)).Mode.Equals(PropertyMode.InternalAggregated))
            {
                throw new ArgumentException("Only InternalAggregated properties can be resetted", nameof(propertyName));
            }

            var aggregatedVariable = AggregatedProperties.FirstOrDefault(x => x.Property.Equals(propertyName));
            // Clears the dictionary in place, dropping its keys. A defined property with no
            // aggregated entry is a no-op.
            aggregatedVariable?.SubEntries.Clear();
        }

        private void FlushAggregatedPropertiesAtMethodEnd(DateTime timeStamp)
        {
            // Timestamps are spread two milliseconds apart in one run across all pure Aggregated
            // properties, starting before timeStamp. The start is minus two milliseconds times the
            // number of non-zero sub entries.
            var aggregatedPropertiesToUpload = AggregatedProperties.Where(x => Property.FirstOrDefault(y => y.Name.Equals(x.Property))?.Mode.Equals(PropertyMode.Aggregated) == true).ToList();
            var numberOfTimeStampsToStart = 0;
            foreach (var aggregatedVariable in aggregatedPropertiesToUpload)
            {
                foreach (var subEntry in aggregatedVariable.SubEntries)
                {
                    if (subEntry.Value != 0)
                    {
                        numberOfTimeStampsToStart++;
                    }
                }
            }

            // Zero-valued entries are still sent and take a slot. For A {k1:5, k2:0} and B {k3:1},
            // two entries are non-zero, so the start is -4: k1 at t-4, k2 at t-2 and k3 at t. When
            // all entries are non-zero, the last one lands at t-2.
            var newTimeStampToSend = numberOfTimeStampsToStart;
            newTimeStampToSend *= -TIME_STAMP_AMOUNT_MULTIPLIER;
            foreach (var aggregatedVariable in aggregatedPropertiesToUpload)
            {
                var aggregatedSubEntries = aggregatedVariable.SubEntries;
                foreach (var subEntry in aggregatedSubEntries)
                {
                    SendHistoricalDataToIoTHub(aggregatedVariable.Property, subEntry.Key, subEntry.Value.ToString(CultureInfo.InvariantCulture), timeStamp.AddMilliseconds(newTimeStampToSend));
                    newTimeStampToSend += TIME_STAMP_AMOUNT_MULTIPLIER;
                }

                SetCurrentParsingStatus = true;
            }
        }

        private void SetPropertyOfDefinedMode(DateTime timeStamp, ICollection<string> nameOfPropertiesToReset, PropertyMode mode)
        {
            // Only definitions with exactly the given mode are handled, and a definition with no
            // stored value is skipped.
            foreach (var propertyDefinitionWrapper in Property.Where(x => x.Mode.Equals(mode)))
            {
                RuleSetProperty property = Properties.FirstOrDefault(x => x.Name.Equals(propertyDefinitionWrapper.Name, StringComparison.InvariantCulture));
                if (property != null)
                {
                    var variable = property.Variable;
                    // The stored variable's type is overwritten from the definition, whatever type
                    // SetProperty stored.
                    variable.Type = propertyDefinitionWrapper.Type;
                    // Plain string comparison, so a value that differs from the default only in
                    // case is still queued for reset.
                    if (variable.Value != propertyDefinitionWrapper.Default)
                    {
                        nameOfPropertiesToReset.Add(propertyDefinitionWrapper.Name);
                    }

                    var propertyName = propertyDefinitionWrapper.Name;
                    var propertyValue = variable.Value;
                    EnqueuePropertyIfValueChanged(timeStamp, propertyName, propertyValue);
                }
            }
        }

        private void EnqueuePropertyIfValueChanged(DateTime timeStamp, string propertyName, string propertyValue)
        {
            // Sends when the name has never been sent, or when the value differs from the last
            // sent one ignoring case, so a change from "ON" to "on" is not sent. Keys are bare
            // property names on the shared hub object, so anything else using the same hub and
            // name affects this check.
            if (!_iotHub.LastKnownPropertyValues.ContainsKey(propertyName) ||
                                            !_iotHub.LastKnownPropertyValues[propertyName].Equals(propertyValue, StringComparison.OrdinalIgnoreCase))
            {
                SendHistoricalDataToIoTHub(propertyName, string.Empty, propertyValue, timeStamp);
                if (_iotHub.LastKnownPropertyValues.ContainsKey(propertyName))
                {
                    _iotHub.LastKnownPropertyValues[propertyName] = propertyValue;
                }
                else
                {
                    _iotHub.LastKnownPropertyValues.Add(propertyName, propertyValue);
                }
            }
        }

        /// <summary>
        /// Every message this class produces goes through here, always with
        /// MessageType.HistoricalData.
        /// </summary>
        private void SendHistoricalDataToIoTHub(string propertyName, string propertyType, string propertyValue, DateTime timeStamp)
        {
            _iotHub.EnqueueMessageToSend(new HistoricalData(propertyName, propertyType, propertyValue, timeStamp), MessageType.HistoricalData);
        }

        public string Name { get; }

        /// <summary>
        /// Holds the values of Normal, Internal and NormalWithReset properties. It is replaced when
        /// a status is restored.
        /// </summary>
        public List<RuleSetProperty> Properties { get; private set; } = new List<RuleSetProperty>();

        /// <summary>
        /// Holds running sums for Aggregated and InternalAggregated properties. Restored entries
        /// may have no matching definition.
        /// </summary>
        public IList<IntervalProperty> AggregatedProperties { get; private set; } = new List<IntervalProperty>();

        /// <summary>
        /// Definitions from the RuleSet, used for modes, defaults and types. They are fixed after
        /// construction.
        /// </summary>
        public IReadOnlyList<PropertyDefinitionWrapper> Property { get; }
        public IReadOnlyList<RuleWrapper> Rule { get; }

        /// <summary>
        /// Holds the last written value per key for Monthly properties. The constructor only
        /// appends to this list.
        /// </summary>
        public IList<IntervalProperty> MonthlyProperties { get; } = new List<IntervalProperty>();
        /// <summary>
        /// Buffer filled by SetIoTHubOnlyProperty and emptied by an IoTHubOnly flush.
        /// </summary>
        public IList<IoTHubOnlyProperty> IoTHubOnlyProperties { get; } = new List<IoTHubOnlyProperty>();

        /// <summary>
        /// Millisecond step between consecutive aggregated messages in
        /// FlushAggregatedPropertiesAtMethodEnd.
        /// </summary>
        private readonly int TIME_STAMP_AMOUNT_MULTIPLIER = 2;
    }
    /// <summary>
    /// A value passed between rules and this wrapper: a type tag plus a string value. Numbers are
    /// carried as invariant-culture text, such as "0" or the sums from TryGetIntervalProperty.
    /// </summary>
    [Serializable]
    public class RuleVariable
    {
        /// <summary>
        /// Needed for the object initializer in TryGetIntervalProperty.
        /// </summary>
        public RuleVariable()
        {
        }

        public RuleVariable(Type type, string value)
        {
            Type = type;
            Value = value;
        }

        public Type Type { get; set; }

        public string Value { get; set; }
    }
}
