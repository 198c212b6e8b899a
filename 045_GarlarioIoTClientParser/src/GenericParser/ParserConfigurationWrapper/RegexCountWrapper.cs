/*
 * Regex pattern that stores the number of matches in the input under StoreAs, even when it is
 * zero, and matches only when that count is positive; unlike its base, it stores no group values.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class RegexCountWrapper : RegexWrapper
    {
        public string StoreAs { get; }

        public RegexCountWrapper(RegexCount pattern): base(pattern)
        {
            StoreAs = pattern.StoreAs;
        }

        public override bool IsMatch(string input, IVariableHandlingRule rule)
        {
            int matches = Regex.Matches(input).Count;
            rule.SetVariable(StoreAs, new RuleVariable(Type.Number, matches.ToString()));
            return matches > 0;
        }
    }
}
