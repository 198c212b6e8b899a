/*
 * Expression that reads a rule variable by Key, optionally qualified by an aggregated key
 * evaluated from its own expression.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    using Converter;

    public class ReferenceWrapper : ExpressionWrapper
    {
        public ReferenceWrapper(Reference reference)
        {
            Key = reference.Key;
            AggregatedKey = ExpressionConverter.Convert(reference.AggregatedKey);
        }

        public string Key { get; }
        public ExpressionWrapper AggregatedKey { get; }

        public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        {
            var aggregatedKey = AggregatedKey?.EvaluateExpression(ruleWrapper);
            // A Number aggregated key has its Type changed to String on the evaluated object; only
            // its Value string is passed on, and null when no aggregated key is configured.
            if (aggregatedKey?.Type == Type.Number)
            {
                aggregatedKey.Type = Type.String;
            }

            return ruleWrapper.GetVariable(Key, aggregatedKey?.Value);
        }
    }
}
