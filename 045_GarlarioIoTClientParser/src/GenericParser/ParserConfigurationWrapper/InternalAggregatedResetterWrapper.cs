/*
 * Setter whose Set replaces the base dispatch with a single call resetting the named internal
 * aggregated property; its Name, Key and Value expressions are unused by Set.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class InternalAggregatedResetterWrapper : PropertySetterWrapper
    {
        public InternalAggregatedResetterWrapper(InternalAggregatedResetter set)
            : base(set) {}

        public override void Set(IVariableHandlingRule ruleWrapper)
        {
            ruleWrapper.ResetInternalAggregatedProperty(Property);
        }
    }
}
