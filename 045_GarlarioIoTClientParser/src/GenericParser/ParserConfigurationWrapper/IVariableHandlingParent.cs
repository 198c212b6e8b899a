/*
 * Contract for the node above a rule: variable lookup with an optional aggregate key, several
 * property setters, activation and deactivation of rules by name, flushes by timestamp and
 * FlushMode, and clearing or resetting aggregated state. RuleWrapper implements it and forwards
 * most of these calls to its own parent.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

public interface IVariableHandlingParent
{
    RuleVariable? GetVariable(string variableName, string? aggregatedKey);

    void SetProperty(string propertyName, RuleVariable variable);

    void SetAggregatedProperty(string propertyName, string aggregateKey, long aggregateValue);

    void SetPropertyWithCertainUploadInterval(string propertyName, string aggregateKey, long aggregateValue);

    void SetIoTHubOnlyProperty(string propertyName, string propertyType, string propertyValue);

    void ActivateParentRule(string ruleName, Dictionary<string, RuleVariable> variables);

    void DeactivateParentRule(string ruleName);

    void FlushProperties(DateTime timeStamp, FlushMode flushMode);

    void FlushAggregatedProperties(DateTime timeStamp);

    void FlushMonthlyProperties(DateTime timeStamp);

    void ClearTypInAggregatedPropertyDictionary(PropertyMode mode);

    void ResetInternalAggregatedProperty(string propertyName);
}
