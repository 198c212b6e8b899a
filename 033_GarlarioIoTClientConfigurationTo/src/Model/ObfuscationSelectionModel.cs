/*
 * Holds one entry's masking choice and flattens it into a single string for comparison. The string
 * is the selected flag, mode, mask, each replacement's key and value, then the method name, joined
 * with no separators. DeviceType always throws NotSupportedException.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    internal class ObfuscationSelectionModel : IObfuscationSelectionModel
    {
        public string DeviceType => throw new NotSupportedException();

        public ObfuscationModes ObfuscationMode { get; set; }

        public string Mask { get; set; }

        public bool IsObfuscationSelected { get; set; }

        public ObservableCollection<ObfuscationConfigurationPropertyEntry> Replacements { get; set; }

        public string MethodName { get; set; }

        public string Serialize()
        {
            var sb = new StringBuilder();

            sb.Append(IsObfuscationSelected);
            sb.Append(ObfuscationMode);
            sb.Append(Mask);

            // Replacements must be set before Serialize is called, because a null collection makes
            // this loop throw.
            foreach (var replacement in Replacements)
            {
                sb.Append(replacement.Key);
                sb.Append(replacement.Value);
            }

            sb.Append(MethodName);

            return sb.ToString();
        }
    }
}
