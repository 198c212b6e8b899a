/*
 * Pattern matching only when the input equals Check by ordinal, case-sensitive comparison; it sets
 * no variables.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class ExactMatchWrapper : PatternWrapper
    {
        public string Check { get; }

        public ExactMatchWrapper(ExactMatch pattern)
        {
            Check = pattern.Check;
        }

        public override bool IsMatch(string input, IVariableHandlingRule rule)
        {
            return input.Equals(Check);
        }
    }
}
