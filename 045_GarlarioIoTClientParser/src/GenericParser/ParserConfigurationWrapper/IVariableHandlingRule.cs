/*
 * Extends the parent contract with per-rule variable storage and activation or deactivation of
 * rules by name.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

public interface IVariableHandlingRule : IVariableHandlingParent
{
    void SetVariable(string variableName, RuleVariable variable);

    void ActivateRule(string ruleName, Dictionary<string, RuleVariable> variables);

    void DeactivateRule(string ruleName);
}
