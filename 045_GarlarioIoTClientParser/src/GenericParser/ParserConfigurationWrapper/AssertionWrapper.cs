/*
 * Checks a configured assertion by evaluating two expressions against a rule and comparing their
 * values with the configured Comparison mode. Both values are tried as 64-bit integers; the
 * comparison is numeric when both parse and an invariant-culture string comparison when neither
 * does. Expressions are converted once in the constructor and re-evaluated on each Assert call.
 */
using System;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class AssertionWrapper
    {
        public ExpressionWrapper Expected { get; }
        public ExpressionWrapper Actual { get; }
        public Comparison Mode { get; }

        public AssertionWrapper(Assertion assertion)
        {
            Expected = Converter.ExpressionConverter.Convert(assertion.Expected);
            Actual = Converter.ExpressionConverter.Convert(assertion.Actual);
            Mode = assertion.Mode;
        }

        public bool Assert(RuleWrapper ruleWrapper)
        {
            // Only the Value strings are used; the Type carried by each RuleVariable plays no part
            // in choosing numeric or string comparison.
            var expected = Expected.EvaluateExpression(ruleWrapper).Value;
            var actual = Actual.EvaluateExpression(ruleWrapper).Value;

            var isExpectedNumber = long.TryParse(expected, out var expectedNumber);
            var isActualNumber = long.TryParse(actual, out var actualNumber);

            // If exactly one side parses as a number, neither branch runs and the result stays
            // false for every Mode, DoesNotEqual included; for example expected "5" and actual
            // "abc" gives false.
            bool result = false;
            if (isExpectedNumber && isActualNumber)
            {
                result = CompareNumbers(expectedNumber, actualNumber);
            }
            else if (!isExpectedNumber && !isActualNumber)
            {
                result = CompareStrings(expected, actual);
            }

            return result;
        }

        /// <summary>
        /// Expected is the left operand: with GreaterThan, expected "b" and actual "a" returns
        /// true. A Mode outside the six known values throws.
        /// </summary>
        private bool CompareStrings(string expected, string actual)
        {
            return Mode switch
            {
                Comparison.Equals => string.Compare(expected, actual, StringComparison.InvariantCulture) == 0,
                Comparison.GreaterThan => string.Compare(expected, actual, StringComparison.InvariantCulture) > 0,
                Comparison.GreaterThanOrEquals => string.Compare(expected, actual, StringComparison.InvariantCulture) >= 0,
                Comparison.LessThan => string.Compare(expected, actual, StringComparison.InvariantCulture) < 0,
                Comparison.LessThanOrEquals => string.Compare(expected, actual, StringComparison.InvariantCulture) <= 0,
                Comparison.DoesNotEqual => string.Compare(expected, actual, StringComparison.InvariantCulture) != 0,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private bool CompareNumbers(long expectedNumber, long actualNumber)
        {
            return Mode switch
            {
                Comparison.Equals => expectedNumber == actualNumber,
                Comparison.GreaterThan => expectedNumber > actualNumber,
                Comparison.GreaterThanOrEquals => expectedNumber >= actualNumber,
                Comparison.LessThan => expectedNumber < actualNumber,
                Comparison.LessThanOrEquals => expectedNumber <= actualNumber,
                Comparison.DoesNotEqual => expectedNumber != actualNumber,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
