/*
 * Expression that evaluates each argument in order and joins their Value strings into one String
 * variable, ignoring each argument's Type.
 */
using System.Collections.Generic;
using System.Text;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class ConcatenationWrapper : ExpressionWrapper
    {
        public ConcatenationWrapper(Concatenation concatenation)
        {
            Arguments = ExpressionConverter.Convert(concatenation.Argument);
        }

        public IReadOnlyList<ExpressionWrapper> Arguments { get; }

        public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var expression in Arguments)
            {
                var evaluatedArgument = expression.EvaluateExpression(ruleWrapper);
                builder.Append(evaluatedArgument.Value);
            }

            // The result is always typed String even when every part is a number, so concatenating
            // "1" and "2" gives String "12".
            return new RuleVariable(Type.String, builder.ToString());
        }
    }
}
