/*
 * Expression yielding a fresh random GUID as a String on every evaluation, ignoring the rule.
 */
using System;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class GuidWrapper : ExpressionWrapper
    {
        public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        {
            return new RuleVariable(Type.String, System.Guid.NewGuid().ToString());
        }
    }
}
