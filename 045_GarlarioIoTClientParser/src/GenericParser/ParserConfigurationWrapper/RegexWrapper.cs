/*
 * Pattern that matches input against a regular expression compiled once at construction and, on
 * success, stores each named group's captured text as a rule variable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class RegexWrapper : PatternWrapper
    {
        public System.Text.RegularExpressions.Regex Regex { get; }
        public IReadOnlyList<string> GroupNames { get; }

        public RegexWrapper(Regex pattern)
        {
            // Only these three XML entities are unescaped. "&amp;" stays literal.
            var patternString = pattern.Pattern1.Replace("&gt;", ">").Replace("&lt;", "<").Replace("&quot;", "\"");
            Regex = new System.Text.RegularExpressions.Regex(patternString, RegexOptions.Compiled);
            // GetGroupNames always includes "0" for the whole match, so the Any check passes for
            // every regex.
            GroupNames = Regex.GetGroupNames();
        }

        public override bool IsMatch(string input, IVariableHandlingRule rule)
        {
            var match = Regex.Match(input);
            if (match.Success && GroupNames.Any())
            {
                foreach (var groupName in GroupNames)
                {
                    //Skip integer groups
                    var isInteger = long.TryParse(groupName, out _);
                    var group = match.Groups[groupName];
                    // Groups that did not take part in the match are skipped, leaving any earlier
                    // variable of that name unchanged; a captured "042" is stored as a Number with
                    // its text "042" unchanged.
                    if (group.Success && !isInteger)
                    {
                        var isNumber = long.TryParse(group.Value, out long result);
                        rule.SetVariable(groupName, isNumber ? new RuleVariable(Type.Number, group.Value) : new RuleVariable(Type.String, group.Value));
                    }
                }
            }

            return match.Success;
        }
    }
}
