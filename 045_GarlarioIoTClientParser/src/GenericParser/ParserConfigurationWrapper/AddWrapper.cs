/*
 * Sums the results of all argument expressions as 64-bit integers and returns the total as a
 * Number variable formatted with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class AddWrapper : OperatorExpressionWrapper
    {
        public AddWrapper(Add operatorExpression) : base(operatorExpression)
        {
        }

        public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        {
            // Every argument is evaluated before any type check, so evaluation side effects happen
            // even if the call then throws.
            List<RuleVariable> argument = new List<RuleVariable>();
            foreach (var argumentPart in Argument)
            {
                argument.Add(argumentPart.EvaluateExpression(ruleWrapper));
            }

            if (argument.Any(argumentPart => argumentPart.Type != Type.Number))
            {
                throw new InvalidOperationException(@"All arguments must be number");
            }

            // Starting at zero means an empty argument list yields "0"; arguments 3, -5 and 10
            // give "8".
            long result = 0;
            foreach (var value in argument)
            {
                result += long.Parse(value.Value);
            }

            return new RuleVariable(Type.Number, result.ToString(CultureInfo.InvariantCulture));
        }
    }
}
