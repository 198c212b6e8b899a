/*
 * Immutable record of one client property: its type, its string value and when it was last
 * updated, each set once by the constructor.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.Contracts.Settings
{
    public class ClientProperty
    {
        public ClientProperty([NotNull] ClientPropertyType type, [NotNull] string value, [NotNull] System.DateTime lastUpdatedOn)
        {
            Type = type;
            Value = value;
            LastUpdatedOn = lastUpdatedOn;
        }

        [NotNull]
        public ClientPropertyType Type { get; } 

        [NotNull]
        public string Value { get; }

        [NotNull]
        public System.DateTime LastUpdatedOn { get; }
    }
} 
