/*
 * Applies a pattern to the value found under Key in an XML log line, either an attribute of the
 * line or a descendant element.
 */
using System.Linq;
using System.Xml.Linq;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class DataPatternWrapper
    {
        public DataPatternWrapper(DataPattern dataPattern)
        {
            Pattern = PatternConverter.Convert(dataPattern.Pattern);
            Key = dataPattern.Key;
        }

        public PatternWrapper Pattern { get; }
        public string Key { get; }

        public bool ApplyPattern(XElement logLine, IVariableHandlingRule rule)
        {
            // Attributes are compared by full name only, which for a namespaced attribute includes
            // the namespace in braces, while elements also match by local name.
            var isAttribute = logLine.Attributes().Any(a => a.Name.ToString().Equals(Key));
            var isElement = logLine.Descendants().Any(d => d.Name.ToString().Equals(Key) || d.Name.LocalName.Equals(Key));
            // When Key names both an attribute and a descendant element, the element values are
            // used.
            if (isAttribute && !isElement)
            {
                return Pattern.IsMatch(logLine.Attribute(Key)?.Value, rule);
            }

            // Names are compared in full or by local name, as in the existence check. Stops at
            // the first matching descendant.
            return isElement && logLine.Descendants().Any(descendant => (descendant.Name.ToString().Equals(Key) || descendant.Name.LocalName.Equals(Key)) && Pattern.IsMatch(descendant.Value, rule));
        }
    }
}
