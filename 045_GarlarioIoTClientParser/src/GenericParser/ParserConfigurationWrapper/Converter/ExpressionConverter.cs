/*
 * Maps the configuration's expression objects to the wrapper types that evaluate them, by testing
 * the runtime type. Convert checks Conditional first, then the arithmetic types through
 * TryConvertOperatorExpression, then Long, Reference, String, Concatenation and Guid. The first
 * matching check wins, and a type that matches none of them throws ArgumentException. The list
 * overload applies the same mapping element by element.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

internal static class ExpressionConverter
{
    public static ExpressionWrapper? Convert(Expression? expression)
    {
        // A null expression yields null instead of reaching the throw at the end.
        if (expression == null)
        {
            return null;
        }

        if (expression is Conditional conditional)
        {
            return new ConditionalWrapper(conditional);
        }

        if (TryConvertOperatorExpression(expression, out var convertedExpressions))
        {
            return convertedExpressions;
        }

        if (expression is Long longValue)
        {
            return new LongWrapper(longValue);
        }

        if (expression is Reference reference)
        {
            return new ReferenceWrapper(reference);
        }

        if (expression is String stringPattern)
        {
            return new StringWrapper(stringPattern);
        }

        if (expression is Concatenation concatenation)
        {
            return new ConcatenationWrapper(concatenation);
        }

        // GuidWrapper takes no argument, so nothing from the matched object is carried over.
        if (expression is Guid)
        {
            return new GuidWrapper();
        }

        throw new ArgumentException("Unknown type of expression", nameof(expression));
    }

    /// <summary>
    /// Leaves convert null and returns false when the expression is none of Subtract, Multiply or
    /// Add, letting Convert go on to its other checks.
    /// </summary>
    private static bool TryConvertOperatorExpression(Expression expression, out ExpressionWrapper? convert)
    {
        convert = null;
        if (expression is Subtract subtract)
        {
            convert = new SubtractWrapper(subtract);
            return true;
        }

        if (expression is Multiply multiply)
        {
            convert = new MultiplyWrapper(multiply);
            return true;
        }

        if (expression is Add add)
        {
            convert = new AddWrapper(add);
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null sequence gives an empty list; otherwise the results keep the input order.
    /// </summary>
    public static IReadOnlyList<ExpressionWrapper> Convert(IEnumerable<Expression?>? expressions)
    {
        var result = new List<ExpressionWrapper>();
        if (expressions != null)
        {
            foreach (var expression in expressions)
            {
                result.Add(Convert(expression));
            }
        }

        return result;
    }
}
