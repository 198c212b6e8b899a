/*
 * Expression that chooses between two branch expressions by comparing a left and a right
 * expression with the configured Comparison. All four sub-expressions are converted once in the
 * constructor. On evaluation the values are compared numerically when both parse as 64-bit
 * integers and by invariant-culture string comparison when both are typed String, and the selected
 * branch's already-evaluated RuleVariable is returned.
 */
using System;
using System.ComponentModel;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class ConditionalWrapper : ExpressionWrapper
    {
        public ConditionalWrapper(Conditional conditional)
        {
            Compare = conditional.Compare;
            Left = ExpressionConverter.Convert(conditional.Left);
            Right = ExpressionConverter.Convert(conditional.Right);
            True = ExpressionConverter.Convert(conditional.True);
            False = ExpressionConverter.Convert(conditional.False);
        }

        public ExpressionWrapper Left { get; }
        public ExpressionWrapper Right { get; }
        public ExpressionWrapper True { get; set; }
        public ExpressionWrapper False { get; }
        public Comparison Compare { get; }

        public override RuleVariable EvaluateExpression(IVariableHandlingRule ruleWrapper)
        {
            RuleVariable evaluatedLeft = Left.EvaluateExpression(ruleWrapper);
            RuleVariable evaluatedRight = Right.EvaluateExpression(ruleWrapper);
            string expected = evaluatedLeft.Value;
            string actual = evaluatedRight.Value;
            // Both branches are evaluated before the comparison, so side effects of either branch,
            // such as generating a new GUID, happen whichever one is returned.
            RuleVariable trueVariable = True.EvaluateExpression(ruleWrapper);
            RuleVariable falseVariable = False.EvaluateExpression(ruleWrapper);
            var isLeftNumber = long.TryParse(expected, out long expectedNumber);
            var isRightNumber = long.TryParse(actual, out long actualNumber);

            // If one side parses as a number and the other does not, and they are not both typed
            // String, result stays false and the False branch is returned.
            var result = false;
            if (isLeftNumber && isRightNumber)
            {
                result = CompareNumbers(expectedNumber, actualNumber);
            }

            // This check runs after the numeric one and overrides it: two String-typed values "10"
            // and "9" first compare numerically, then by string order, where "10" sorts before
            // "9", so GreaterThan ends false.
            if (evaluatedLeft.Type == Type.String && evaluatedRight.Type == Type.String)
            {
                result = CompareStrings(evaluatedLeft, evaluatedRight);
            }

            return result ? trueVariable : falseVariable;
        }

        /// <summary>
        /// A Compare value outside the six known cases returns false here, whereas CompareStrings
        /// throws for it.
        /// </summary>
        private bool CompareNumbers(long expectedNumber, long actualNumber)
        {
            bool result = false;
            switch (Compare)
            {
                case Comparison.Equals:
                    result = expectedNumber == actualNumber;
                    break;
                case Comparison.GreaterThan:
                    result = expectedNumber > actualNumber;
                    break;
                case Comparison.GreaterThanOrEquals:
                    result = expectedNumber >= actualNumber;
                    break;
                case Comparison.LessThan:
                    result = expectedNumber < actualNumber;
                    break;
                case Comparison.LessThanOrEquals:
                    result = expectedNumber <= actualNumber;
                    break;
                case Comparison.DoesNotEqual:
                    result = expectedNumber != actualNumber;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Left is the first operand, so LessThan is true when the left value sorts before the
        /// right one.
        /// </summary>
        private bool CompareStrings(RuleVariable evaluatedLeft, RuleVariable evaluatedRight)
        {
            return Compare switch
            {
                Comparison.Equals => string.Compare(evaluatedLeft.Value, evaluatedRight.Value, StringComparison.InvariantCulture) == 0,
                Comparison.GreaterThan => string.Compare(evaluatedLeft.Value, evaluatedRight.Value, StringComparison.InvariantCulture) > 0,
                Comparison.GreaterThanOrEquals => string.Compare(evaluatedLeft.Value, evaluatedRight.Value, StringComparison.InvariantCulture) >= 0,
                Comparison.LessThan => string.Compare(evaluatedLeft.Value, evaluatedRight.Value, StringComparison.InvariantCulture) < 0,
                Comparison.LessThanOrEquals => string.Compare(evaluatedLeft.Value, evaluatedRight.Value, StringComparison.InvariantCulture) <= 0,
                Comparison.DoesNotEqual => string.Compare(evaluatedLeft.Value, evaluatedRight.Value, StringComparison.InvariantCulture) != 0,
                _ => throw new InvalidEnumArgumentException("Unknwon Comparison", (int)Compare, typeof(Comparison))
            };
        }
    }
}
