/*
 * Evaluates every argument against the rule and requires all results to be Number. It then
 * subtracts each later value from the first, so arguments 10, 3 and 2 give 5.
 */
using System.Globalization;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

public class SubtractWrapper : OperatorExpressionWrapper
{
    public SubtractWrapper(Subtract operatorExpression) : base(operatorExpression)
    {
    }

    public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
    {
        var evaluatedExpressions = new List<RuleVariable>();

        foreach (var expression in Argument)
        {
            evaluatedExpressions.Add(expression.EvaluateExpression(ruleWrapper));
        }

        // The type check runs only after all arguments are evaluated; any non-Number throws
        // InvalidOperationException.
        if (evaluatedExpressions.Any(d => d.Type != Type.Number))
        {
            throw new InvalidOperationException("All arguments must be number");
        }

        // With no arguments the result stays 0; a single argument is returned unchanged.
        var result = 0L;
        var isFirst = true;
        foreach (var arg in evaluatedExpressions)
        {
            if (isFirst)
            {
                result = long.Parse(arg.Value);
            }
            else
            {
                result -= long.Parse(arg.Value);
            }

            isFirst = false;
        }

        return new RuleVariable(Type.Number, result.ToString(CultureInfo.InvariantCulture));
    }
}
