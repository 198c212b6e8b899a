/*
 * Pattern matching inputs that end with Check; string.EndsWith(string) compares using the current
 * culture.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class EndsWithWrapper : PatternWrapper
    {
        public string Check { get; }

        public EndsWithWrapper(EndsWith pattern)
        {
            Check = pattern.Check;
        }

        public override bool IsMatch(string input, IVariableHandlingRule rule)
        {
            return input.EndsWith(Check);
        }
    }
}
