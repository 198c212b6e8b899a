/*
 * Expression returning the configured 64-bit constant as a Number variable; the value is fixed at
 * construction and the rule is ignored.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class LongWrapper : ExpressionWrapper
    {
        public LongWrapper(Long intParameter)
        {
            Value = intParameter.Value;
        }

        public long Value { get; }

        public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        {
            return  new RuleVariable(Type.Number, Value.ToString());
        }
    }
}
