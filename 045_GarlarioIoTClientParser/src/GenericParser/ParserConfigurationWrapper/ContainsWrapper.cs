/*
 * Pattern matching when the input contains Check as an ordinal substring; it sets no rule
 * variables.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class ContainsWrapper : PatternWrapper
    {
        public string Check { get; }

        public ContainsWrapper(Contains pattern)
        {
            Check = pattern.Check;
        }

        public override bool IsMatch(string input, IVariableHandlingRule rule)
        {
            return input.Contains(Check);
        }
    }
}
