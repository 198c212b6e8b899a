/*
 * Immutable copy of a configured parameter's Name and StoreAs values, taken at construction.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class ParameterWrapper
    {
        public ParameterWrapper(Parameter parameter)
        {
            Name = parameter.Name;
            StoreAs = parameter.StoreAs;
        }

        public string StoreAs { get; }
        public string Name { get; }
    }
}
