/*
 * Applies one configured property assignment to a rule. The constructor converts the Name, Value
 * and Key expressions once; Set then picks exactly one of three paths by which expressions are
 * present, evaluates them against the rule, validates their types and hands the results to the
 * rule's matching setter.
 */
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class PropertySetterWrapper
    {
        public PropertySetterWrapper(PropertySetter set)
        {
            Name = ExpressionConverter.Convert(set.Name);
            Value = ExpressionConverter.Convert(set.Value);
            Key = ExpressionConverter.Convert(set.Key);
            Property = set.Property;
        }

        public ExpressionWrapper Key { get; set; }
        public ExpressionWrapper Name { get; }
        public ExpressionWrapper Value { get; }
        public string Property { get; }

        public virtual void Set(IVariableHandlingRule ruleWrapper)
        {
            // A missing or empty Property fails before any expression is evaluated.
            if (string.IsNullOrEmpty(Property))
            {
                throw new System.ArgumentException("Property not defined");
            }

            // Key takes precedence: when both Key and Name are set, Name is ignored and the
            // IoT-Hub-only path runs.
            if (Key != null)
            {
                SetIoTHubOnlyProperty(ruleWrapper);
            }
            else if (Name == null)
            {
                SetRegularOrInternalProperty(ruleWrapper);
            }
            else
            {
                SetPropertyWithCertainUploadInterval(ruleWrapper);
            }
        }

        /// <summary>
        /// Key must evaluate to a String, and Value must exist and evaluate to non-null; only the
        /// two Value strings reach the rule, so the value's Type is dropped.
        /// </summary>
        private void SetIoTHubOnlyProperty(IVariableHandlingRule ruleWrapper)
        {
            var evaluatedKeyValue = Key.EvaluateExpression(ruleWrapper);
            if (evaluatedKeyValue == null)
            {
                throw new System.ArgumentException("Key could not be retrieved");
            }

            if (evaluatedKeyValue.Type != Type.String)
            {
                throw new System.ArgumentException("Key must be of type string");
            }

            if (Value == null)
            {
                throw new System.ArgumentException("Value must not be null");
            }

            RuleVariable evaluatedValue = Value.EvaluateExpression(ruleWrapper);
            if (evaluatedValue != null)
            {
                ruleWrapper.SetIoTHubOnlyProperty(Property, evaluatedKeyValue.Value, evaluatedValue.Value);
            }
            else
            {
                throw new System.InvalidOperationException("Value could not be retrieved");
            }
        }

        private void SetPropertyWithCertainUploadInterval(IVariableHandlingRule ruleWrapper)
        {
            // Used when no Value expression is configured, so a Name-only setter uploads with
            // interval 1.
            const long defaultUploadInterval = 1;

            var evaluatedName = Name.EvaluateExpression(ruleWrapper);
            if (evaluatedName == null)
            {
                throw new System.ArgumentException("Name could not be retrieved");
            }

            if (evaluatedName.Type != Type.String)
            {
                throw new System.ArgumentException("Name must be of type string");
            }

            var uploadInterval = defaultUploadInterval;
            if (Value != null)
            {
                var evaluatedValue = Value.EvaluateExpression(ruleWrapper);
                // An evaluated Value of Number "30" gives interval 30; a String-typed value throws
                // even if it looks numeric.
                if (evaluatedValue.Type != Type.Number)
                {
                    throw new System.InvalidOperationException("Value must be of type number");
                }

                uploadInterval = long.Parse(evaluatedValue.Value);
            }

            ruleWrapper.SetPropertyWithCertainUploadInterval(Property, evaluatedName.Value, uploadInterval);
        }

        /// <summary>
        /// Unlike the other paths, the whole RuleVariable, Type included, is passed to the rule.
        /// </summary>
        private void SetRegularOrInternalProperty(IVariableHandlingRule ruleWrapper)
        {
            if (Value == null)
            {
                throw new System.ArgumentException("Value must not be null");
            }

            var evaluatedValue = Value.EvaluateExpression(ruleWrapper);
            if (evaluatedValue != null)
            {
                ruleWrapper.SetProperty(Property, evaluatedValue);
            }
            else
            {
                throw new System.InvalidOperationException("Value could not be retrieved");
            }
        }
    }
}
