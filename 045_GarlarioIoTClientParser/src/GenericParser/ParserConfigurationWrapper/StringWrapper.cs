/*
 * Holds the constant text of a configured String expression and always evaluates it as a String
 * variable.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

public class StringWrapper : ExpressionWrapper
{
    public StringWrapper(String stringParameter)
    {
        Value = stringParameter.Value;
    }

    public string Value { get; }

    public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        => new(Type.String, Value);
}
