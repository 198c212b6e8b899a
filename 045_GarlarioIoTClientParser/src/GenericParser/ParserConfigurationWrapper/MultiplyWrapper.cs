/*
 * Multiplies the results of all argument expressions as 64-bit integers and returns the product as
 * a Number variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class MultiplyWrapper : OperatorExpressionWrapper
    {
        public MultiplyWrapper(Multiply operatorExpression) : base(operatorExpression)
        {
        }

        public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        {
            List<RuleVariable> argument = new List<RuleVariable>();
            foreach (var argumentPart in Argument)
            {
                argument.Add(argumentPart.EvaluateExpression(ruleWrapper));
            }

            // Arguments are all evaluated first; one non-Number result then throws without any
            // multiplication.
            if (argument.Any(argumentPart => argumentPart.Type != Type.Number))
            {
                throw new InvalidOperationException(@"All arguments must be number");
            }

            // Starting at one means an empty argument list yields "1"; arguments 2, -3 and 4 give
            // "-24".
            long result = 1;
            foreach (var value in argument)
            {
                result *= long.Parse(value.Value);
            }

            return new RuleVariable(Type.Number, result.ToString());
        }
    }
}
