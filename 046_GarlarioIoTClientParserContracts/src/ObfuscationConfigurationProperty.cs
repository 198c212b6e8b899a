namespace Garlario.IoT.Client.Parser.Contracts
{
    /// <summary>
    /// Settings for how one named property is hidden.
    /// </summary>
    public class ObfuscationConfigurationProperty
    {
        public string Name { get; set; }

        public ObfuscationModes ObfuscationMode { get; set; }

        public string Mask { get; set; }

        /// <summary>
        /// Key-value pairs used when the mode is Replacement.
        /// </summary>
        public ObfuscationConfigurationPropertyEntry[] Replacements { get; set; }
    }
}
