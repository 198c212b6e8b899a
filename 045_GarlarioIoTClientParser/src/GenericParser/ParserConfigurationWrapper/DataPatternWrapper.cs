using System.Linq;
using System.Xml.Linq;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    /// <summary>
    /// Applies a pattern to one named attribute or descendant element of an XML log line.
    /// </summary>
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
            var isAttribute = logLine.Attributes().Any(a => a.Name.ToString().Equals(Key));
            var isElement = logLine.Descendants().Any(d => d.Name.ToString().Equals(Key));
            // When the key names both an attribute and an element, the element takes precedence.
            if (isAttribute && !isElement)
            {
                return Pattern.IsMatch(logLine.Attribute(Key)?.Value, rule);
            }

            // Names are compared in full for the existence check but by local name here. Stops at
            // the first matching descendant.
            return isElement && logLine.Descendants().Any(descendant => descendant.Name.LocalName.Equals(Key) && Pattern.IsMatch(descendant.Value, rule));
        }
    }
}
