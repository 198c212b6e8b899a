/*
 * Contract to derive a ParserStatus from rule set wrappers, store it, and read it back as
 * nullable.
 */
namespace Garlario.IoT.Client.Parser.GenericParser
{
    public interface IParserStatusHandler
    {
        ParserStatus ExtractStatusFromWrappers(IReadOnlyList<ParserConfigurationWrapper.RuleSetWrapper> ruleSetWrappers);
        void StoreParserStatus(ParserStatus status);
        ParserStatus? ReadParserStatusFromStore();
    }
}
