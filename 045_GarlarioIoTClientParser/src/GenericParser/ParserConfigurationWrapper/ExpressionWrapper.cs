/*
 * Base for expressions that evaluate to a RuleVariable using a rule's variables.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public abstract class ExpressionWrapper
    {
        public abstract RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper);
    }
}
