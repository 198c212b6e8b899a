/*
 * Base for patterns that test an input string and may store variables on the rule.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public abstract class PatternWrapper
    {
        public abstract bool IsMatch(string input, IVariableHandlingRule rule);
    }
}
