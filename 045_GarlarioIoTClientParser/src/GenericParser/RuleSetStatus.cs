/*
 * Persisted state of one rule set: its name plus copies of its plain, aggregated and monthly
 * uploaded property lists taken from the wrapper.
 */
namespace Garlario.IoT.Client.Parser.GenericParser
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class RuleSetStatus
    {
        public string Name { get; set; }

        public List<RuleSetProperty> Properties { get; set; }

        public List<IntervalProperty> AggregatedProperties { get; set; }

        public List<IntervalProperty> MonthlyUploadedProperties { get; set; }
    }
}
