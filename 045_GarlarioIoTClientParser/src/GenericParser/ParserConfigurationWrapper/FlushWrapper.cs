/*
 * Holds a flush setting: the timestamp expression converted once from the configuration and the
 * FlushMode choosing which properties to flush; it performs no flushing itself.
 */
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class FlushWrapper
    {
        public FlushWrapper(Flush flush)
        {
            Timestamp = ExpressionConverter.Convert(flush.Timestamp);
            PropertiesToFlush = flush.PropertiesToFlush;
        }

        public ExpressionWrapper Timestamp { get; set; }
        public FlushMode PropertiesToFlush { get; set; }
    }
}
