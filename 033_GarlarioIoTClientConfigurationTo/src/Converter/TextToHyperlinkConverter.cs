/*
 * Converts a bound string into a Span of Runs and Hyperlinks by cutting the text at each regex
 * match of an http or https address. A null or non-string value becomes an empty text. Converting
 * back is not supported, so the result can only be displayed.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Documents;

namespace Garlario.IoT.Client.ConfigurationTool.Converter
{
    /// <summary>
    /// Turns a text into a Span in which every http(s) address is a Hyperlink to that address.
    /// </summary>
    public class TextToHyperlinkConverter : IValueConverter
    {
        private static readonly Regex UrlPattern = new Regex(@"https?://[^\s]+", RegexOptions.IgnoreCase);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string ?? string.Empty;
            var span = new Span();
            var position = 0;
            foreach (Match match in UrlPattern.Matches(text))
            {
                // This is the plain text between the previous match and this one. For a match at
                // index 4 with length 10, it is characters 0 to 3, and position then becomes 14. A
                // text that starts with an address gets an empty Run here.
                span.Inlines.Add(new Run(text.Substring(position, match.Index - position)));
                span.Inlines.Add(new Hyperlink(new Run(match.Value)) { NavigateUri = new Uri(match.Value) });
                position = match.Index + match.Length;
            }

            // This is the tail after the last match. When nothing matches, it is the whole text.
            span.Inlines.Add(new Run(text.Substring(position)));
            return span;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
