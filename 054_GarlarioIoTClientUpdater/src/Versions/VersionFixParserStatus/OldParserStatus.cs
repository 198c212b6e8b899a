/*
 * Serializable data classes holding parser status: a list of rule statuses and, for each named
 * rule set, its rule variables and a two-level, string-keyed dictionary of long values.
 */
using System;
using System.Collections.Generic;
using Garlario.IoT.Client.Parser.GenericParser;
using ParserConfigurationWrapper = Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

namespace Garlario.IoT.Client.Updater.Versions.VersionFixParserStatus
{
    [Serializable]
    public class OldParserStatus
    {
        public List<RuleStatus> RuleStatuses { get; set; }

        public List<OldRuleSetStatus> RuleSetStatuses { get; set; }
    }

    [Serializable]
    public class OldRuleSetStatus
    {
        public string Name { get; set; }

        public SerializableDictionary<string, ParserConfigurationWrapper.RuleVariable> Properties { get; set; }

        public SerializableDictionary<string, SerializableDictionary<string, long>> AggregatedProperties { get; set; }
    }
}
