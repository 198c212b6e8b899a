/*
 * Named rule variable together with the time it was last uploaded, kept per rule set in
 * RuleSetStatus.
 */
using System;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

namespace Garlario.IoT.Client.Parser.GenericParser
{
    [Serializable]
    public class RuleSetProperty
    {
        public string Name { get; set; }
        public RuleVariable Variable { get; set; }
        public DateTime LastUploadDateTime { get; set; }
    }
}
