using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Garlario.IoT.Client.Common.IntegrityCheckService
{
    /// <summary>
    /// Checks files against a signed definition file:
    /// &lt;Definition Signature="base64"&gt;&lt;File Path="relative\path" Hash="base64 SHA512" /&gt;...&lt;/Definition&gt;.
    /// The signature is RSA (PKCS#1, SHA512) over the lines "Path|Hash" joined by "\n", in file order.
    /// </summary>
    public static class IntegrityChecker
    {
        /// <summary>
        /// Throws IntegrityCheckFailedException when the definition's signature does not verify with
        /// the public key (RSAKeyValue XML), when a listed file under rootFolder is missing or its hash
        /// differs, or when a file in one of the folders (the definition file aside) is not listed.
        /// </summary>
        public static void CheckIntegrity(string definitionFile, string publicKey, string rootFolder, string[] folders)
        {
            if (!File.Exists(definitionFile))
            {
                throw new IntegrityCheckFailedException($"Definition file {definitionFile} is missing", new string[0]);
            }

            var definition = XDocument.Load(definitionFile).Root;
            var entries = definition.Elements("File")
                .Select(f => new { Path = (string)f.Attribute("Path"), Hash = (string)f.Attribute("Hash") })
                .ToList();

            using (var rsa = RSA.Create())
            {
                rsa.FromXmlString(publicKey);
                var signedData = Encoding.UTF8.GetBytes(string.Join("\n", entries.Select(e => e.Path + "|" + e.Hash)));
                byte[] signature;
                try
                {
                    signature = Convert.FromBase64String((string)definition.Attribute("Signature") ?? string.Empty);
                }
                catch (FormatException)
                {
                    signature = new byte[0];
                }

                // Mono's VerifyData throws on an empty signature instead of returning false.
                if (signature.Length == 0 || !rsa.VerifyData(signedData, signature, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1))
                {
                    throw new IntegrityCheckFailedException($"The signature of {definitionFile} is not valid", new string[0]);
                }
            }

            var failedFiles = entries
                .Where(e => !File.Exists(Path.Combine(rootFolder, e.Path)) || ComputeHash(Path.Combine(rootFolder, e.Path)) != e.Hash)
                .Select(e => e.Path)
                .ToList();

            var listedFiles = new HashSet<string>(entries.Select(e => Normalize(e.Path)), StringComparer.OrdinalIgnoreCase);
            var rootPath = Path.GetFullPath(rootFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var file in folders.Where(Directory.Exists).SelectMany(f => Directory.GetFiles(f, "*", SearchOption.AllDirectories)))
            {
                var fullPath = Path.GetFullPath(file);
                if (string.Equals(fullPath, Path.GetFullPath(definitionFile), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var relativePath = fullPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) ? fullPath.Substring(rootPath.Length) : fullPath;
                if (!listedFiles.Contains(Normalize(relativePath)))
                {
                    failedFiles.Add(relativePath);
                }
            }

            if (failedFiles.Any())
            {
                throw new IntegrityCheckFailedException($"Integrity check failed for: {string.Join(", ", failedFiles)}", failedFiles);
            }
        }

        private static string ComputeHash(string file)
        {
            using (var sha512 = SHA512.Create())
            using (var stream = File.OpenRead(file))
            {
                return Convert.ToBase64String(sha512.ComputeHash(stream));
            }
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
