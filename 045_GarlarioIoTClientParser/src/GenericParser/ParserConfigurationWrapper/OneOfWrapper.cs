/*
 * Pattern matching when any of its alternative patterns matches, converting each alternative once
 * in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class OneOfWrapper : PatternWrapper
    {
        public IReadOnlyList<PatternWrapper> Alternative { get; }

        public OneOfWrapper(OneOf pattern)
        {
            List<PatternWrapper> alternative = new List<PatternWrapper>();
            foreach (var alternativePattern in pattern.Alternative)
            {
                alternative.Add(PatternConverter.Convert(alternativePattern));
            }

            Alternative = alternative;
        }

        public override bool IsMatch(string input, IVariableHandlingRule rule)
        {
            // Any stops at the first match, so later alternatives never run and set no variables,
            // while earlier failing ones may already have set some.
            return Alternative.Any(alternativePattern => alternativePattern.IsMatch(input, rule));
        }
    }
}
