/*
 * Contract for handing one XML log line to a rule set wrapper.
 */
using System.Xml.Linq;

namespace Garlario.IoT.Client.Parser.GenericParser
{
    public interface IParserService
    {
        void ParseLine(XElement logLine
            , ParserConfigurationWrapper.RuleSetWrapper ruleSet);
    }
}
