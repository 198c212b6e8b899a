/*
 * Base for arithmetic expressions, converting the configured argument list once into expression
 * wrappers that subclasses evaluate in order.
 */
using System.Collections.Generic;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public abstract class OperatorExpressionWrapper : ExpressionWrapper
    {
        protected OperatorExpressionWrapper(OperatorExpression operatorExpression)
        {
            Argument = ExpressionConverter.Convert(operatorExpression.Argument);
        }

        public IReadOnlyList<ExpressionWrapper> Argument { get; }
    }
}
