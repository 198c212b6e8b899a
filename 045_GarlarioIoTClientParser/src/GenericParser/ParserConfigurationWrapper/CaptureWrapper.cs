/*
 * Pattern that always matches and stores the whole input under StoreAs.
 */
using System.Globalization;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class CaptureWrapper : PatternWrapper
    {
        public string StoreAs { get; }

        public CaptureWrapper(Capture pattern)
        {
            StoreAs = pattern.StoreAs;
        }

        public override bool IsMatch(string input, IVariableHandlingRule rule)
        {
            // Input that parses as a 64-bit integer is stored re-formatted as a Number, so "007"
            // becomes "7"; anything else is stored unchanged as a String.
            rule.SetVariable(StoreAs, long.TryParse(input, out var result) ? new RuleVariable(Type.Number, result.ToString(CultureInfo.InvariantCulture)) : new RuleVariable(Type.String, input));
            return true;
        }
    }
}
