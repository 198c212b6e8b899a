/*
 * Snapshot of rule and rule-set state that ParserStatusHandler stores and ParserManager reloads on
 * each run.
 */
namespace Garlario.IoT.Client.Parser.GenericParser
{
    using System;
    using System.Collections.Generic;
    using Data;

    [Serializable]
    public class ParserStatus
    {
        public List<RuleStatus> RuleStatuses { get; set; }

        public List<RuleSetStatus> RuleSetStatuses { get; set; }
    }
}
