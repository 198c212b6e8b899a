/*
 * Serializable snapshot of one rule: its name, whether it is active, and its variables keyed by
 * name.
 */
using System;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

namespace Garlario.IoT.Client.Parser.GenericParser
{
    [Serializable]
    public class RuleStatus
    {
        public string Name { get; set; }

        public bool IsActive { get; set; }

        public SerializableDictionary<string, RuleVariable> Variables { get; set; }
    }
}
