using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.Parser
{
    public class Obfuscator : IObfuscator
    {
        private readonly IObfuscationConfiguration _obfuscationConfiguration;
        /// <summary>
        /// Written in place of each hidden character.
        /// </summary>
        private const char MASK_CHAR = 'X';
        /// <summary>
        /// A mask character that lets the value character at that position through.
        /// </summary>
        private const char ALLOW_CHAR = '-';
        private static readonly byte[] _salt = Encoding.UTF8.GetBytes("<HASH_SALT_PLACEHOLDER>");

        public Obfuscator(IObfuscationConfiguration obfuscationConfiguration)
        {
            _obfuscationConfiguration = obfuscationConfiguration;
        }

        public bool TryObfuscate(string propertyName, string value, out string obfuscatedValue)
        {
            obfuscatedValue = string.Empty;

            // A null settings object makes this comparison null rather than false, so it passes
            // here; property is then null below, and the method returns false.
            if (string.IsNullOrWhiteSpace(value) || string.IsNullOrEmpty(value) ||
                _obfuscationConfiguration?.IsObfuscationEnabled == false)
            {
                return false;
            }

            // Names compare by ordinal equality, and SingleOrDefault throws when two properties
            // share a name.
            var property = _obfuscationConfiguration?.Properties.SingleOrDefault(p => p.Name == propertyName);
            if (property == null) return false;

            switch (property.ObfuscationMode)
            {
                case ObfuscationModes.Hash:
                    obfuscatedValue = Hash(value);
                    return true;
                case ObfuscationModes.Mask:
                    obfuscatedValue = Mask(value, property);
                    return true;
                case ObfuscationModes.Replace:
                    // An empty replacement list returns false without a lookup; otherwise success
                    // depends on the value matching a key.
                    return property.Replacements.Any() && TryReplace(value, property, out obfuscatedValue);
                case ObfuscationModes.Off:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Appends the salt bytes after the UTF-8 value bytes, hashes with SHA-256 and returns
        /// Base64, which is 44 characters for the 32-byte digest. Equal inputs give equal outputs,
        /// so hashed values stay comparable.
        /// </summary>
        private static string Hash(string input)
        {
            var valueAsBytes = Encoding.UTF8.GetBytes(input);
            var valueToHash = new byte[valueAsBytes.Length + _salt.Length];
            Array.Copy(valueAsBytes, valueToHash, valueAsBytes.Length);
            Array.Copy(_salt, 0, valueToHash, valueAsBytes.Length, _salt.Length);
            using (var hashValue = new SHA256Managed())
            {
                var bytes = hashValue.ComputeHash(valueToHash);
                return Convert.ToBase64String(bytes);
            }
        }

        /// <summary>
        /// Positions covered by the mask show the value character where the mask has '-' and 'X'
        /// for any other mask character; positions past the mask end stay unchanged. Example: mask
        /// "XX-XX" with "ABCDEFG" gives "XXCXXFG", and with "AB" gives "XX".
        /// </summary>
        private string Mask(string value, ObfuscationConfigurationProperty property)
        {
            var result = new StringBuilder(value.Length);
            for (var index = 0; index < value.Length; index++)
            {
                if (index >= property.Mask.Length)
                {
                    result.Append(value[index]);

                    continue;
                }

                var maskChar = property.Mask[index];
                var valueChar = value[index];

                var resultChar = maskChar.Equals(ALLOW_CHAR) && index <= property.Mask.Length - 1 ? valueChar : MASK_CHAR;
                result.Append(resultChar);
            }

            return result.ToString();
        }

        /// <summary>
        /// Matches the whole value against the replacement keys with case-sensitive equality; more
        /// than one match makes SingleOrDefault throw.
        /// </summary>
        private static bool TryReplace(string value, ObfuscationConfigurationProperty property, out string result)
        {
            result = default;

            var configuredReplacement = property.Replacements.SingleOrDefault(r => r.Key == value);
            if (configuredReplacement == null) return false;

            result = configuredReplacement.Value;
            return true;
        }
    }
}
