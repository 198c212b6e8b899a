/*
 * Immutable copy of a property definition: its name, value Type, default value string and
 * PropertyMode, all read once from the configuration at construction.
 */
namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class PropertyDefinitionWrapper
    {
        public PropertyDefinitionWrapper(PropertyDefinition propertyDefinition)
        {
            Name = propertyDefinition.Name;
            Type = propertyDefinition.Type;
            Default = propertyDefinition.Default;
            Mode = propertyDefinition.Mode;
        }

        public string Name { get; }
        public Type Type { get; }
        public string Default { get; }
        public PropertyMode Mode { get; }
    }
}
