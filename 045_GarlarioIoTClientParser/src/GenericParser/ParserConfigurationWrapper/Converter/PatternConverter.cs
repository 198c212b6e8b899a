/*
 * Picks the wrapper for a configured pattern by runtime type. It tests Capture, RegexCount, Regex,
 * OneOf, EndsWith, Contains and ExactMatch in that order and throws ArgumentException for anything
 * else.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

internal static class PatternConverter
{
    public static PatternWrapper Convert(Pattern pattern)
    {
        if (pattern is Capture capturePattern)
        {
            return new CaptureWrapper(capturePattern);
        }

        // Tested before Regex, so an object that passes both checks gets the count wrapper.
        if (pattern is RegexCount regexCountPattern)
        {
            return new RegexCountWrapper(regexCountPattern);
        }

        if (pattern is Regex regexPattern)
        {
            return new RegexWrapper(regexPattern);
        }

        if (pattern is OneOf oneOfPattern)
        {
            return new OneOfWrapper(oneOfPattern);
        }

        if (pattern is EndsWith endsWithPattern)
        {
            return new EndsWithWrapper(endsWithPattern);
        }

        if (pattern is Contains containsPattern)
        {
            return new ContainsWrapper(containsPattern);
        }

        if (pattern is ExactMatch exactMatchPattern)
        {
            return new ExactMatchWrapper(exactMatchPattern);
        }

        throw new ArgumentException("Unknown type of Pattern");
    }
}
