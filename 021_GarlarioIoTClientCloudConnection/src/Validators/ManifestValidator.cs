/*
 * Before download, verifies each message's manifest signature. Selected manifest fields are each
 * SHA-256 hashed to lowercase hex and joined in a fixed order. The joined string's ASCII bytes are
 * checked with RSA and SHA-256 against the base64 Signature, using a public key fetched from the
 * key provider. A failed key fetch or a bad signature gives an invalid result carrying a
 * CryptographicException, one result per message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    internal class ManifestValidator : IValidator
    {
        private readonly IPublicKeyProvider _publicKeyProvider;
        private readonly IRsaCryptoServiceProviderFactory _rsaFactory;
        private readonly ILoggingChannel _loggingChannel;

        public ManifestValidator(IPublicKeyProvider publicKeyProvider, ILoggingChannelFactory loggingChannelFactory, IRsaCryptoServiceProviderFactory rsaFactory)
        {
            _publicKeyProvider = publicKeyProvider;
            _rsaFactory = rsaFactory;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ManifestValidator));
        }

        public int Order => 1;

        public ValidationTime ValidationTime => ValidationTime.PRE_DOWNLOAD;

        public List<IValidationResult> IsValid(List<InternalMessage> messages)
        {
            var results = new List<IValidationResult>();

            foreach (InternalMessage message in messages)
            {
                var manifest = message.Payload.Manifest;
                string hashedManifest = HashModel(manifest);

                var rsa = _rsaFactory.CreateRsaCryptoServiceProvider(2048);
                // The key is fetched once per message, so a batch of n messages triggers n
                // downloads.
                if (!_publicKeyProvider.TryGetPublicKey(out var publicKey))
                {
                    _loggingChannel.Log(() => $"Could not get public key", Severity.Error);
                    results.Add(new ValidationResult { Valid = false, Exception = new CryptographicException("downloading public key failed"), Message = "Get public key failed", RelatedMessage = message});
                    continue;
                }
                
                rsa.ImportParameters(publicKey);
            
                // Invalid base64 throws a FormatException that is not caught here and leaves
                // IsValid without results.
                var signedHash = Convert.FromBase64String(manifest.Signature);
                var unsignedManifest = Encoding.ASCII.GetBytes(hashedManifest);
                if (rsa.VerifyData(unsignedManifest, SHA256.Create(), signedHash))
                {
                    _loggingChannel.Log(() => $"Manifest successfully validated.", Severity.Debug);
                    results.Add(new ValidationResult { Valid = true, Message = "Manifest validation succeeded", RelatedMessage = message});
                }
                else
                {
                    _loggingChannel.Log(() => $"Manifest validation failed.", Severity.Error);
                    results.Add(new ValidationResult { Valid = false, Exception = new CryptographicException("Signature validation of manifest failed"), Message = "Manifest validation failed", RelatedMessage = message});
                }
            }

            return results;
        }

        /// <summary>
        /// The field order is part of what is signed: reordering, adding or removing a field
        /// changes the string, and existing signatures stop verifying. Empty or whitespace fields
        /// add nothing, so null and empty values cannot be told apart. Requirements and
        /// ReleaseNotes are dereferenced and must be non-null.
        /// </summary>
        private string HashModel(ManifestModel manifest)
        {
            var model = new StringBuilder();
            model.Append(HashString(manifest.Schema));
            model.Append(HashString(manifest.EntryPoint));
            // Formatting with the invariant culture keeps the hashed text independent of the
            // machine's locale.
            model.Append(HashString(manifest.Restart.ToString(CultureInfo.InvariantCulture)));
            model.Append(HashString(manifest.ProductCode));
            model.Append(HashString(manifest.UpgradeCode));
            model.Append(HashString(manifest.Version));
            model.Append(HashString(manifest.Name));
            model.Append(HashString(manifest.CreatedOn));
            model.Append(HashRequirement(manifest.Requirements));
            model.Append(HashFiles(manifest.Files));
            model.Append(HashString(manifest.ReleaseNotes.File));
            // A null dependency list contributes an empty string, the same as an empty list.
            model.Append(HashDependencies(manifest.Dependencies));

            return model.ToString();
        }

        /// <summary>
        /// Each dependency adds the digests of its name, upgrade code and version in that order, so
        /// list order matters.
        /// </summary>
        private string HashDependencies(List<Dependency> manifestDependencies)
        {
            StringBuilder hash = new StringBuilder();

            if (manifestDependencies != null)
            {
                foreach (Dependency dependency in manifestDependencies)
                {
                    hash.Append(HashString(dependency.Name));
                    hash.Append(HashString(dependency.UpgradeCode));
                    hash.Append(HashString(dependency.Version));
                }
            }

            return hash.ToString();
        }

        private string HashFiles(List<RemoteDeploymentFile> manifestFiles)
        {
            StringBuilder hash = new StringBuilder();

            if (manifestFiles != null)
            {
                foreach (RemoteDeploymentFile file in manifestFiles)
                {
                    hash.Append(HashString(file.Name));
                    hash.Append(HashString(file.Hash));
                }
            }

            return hash.ToString();
        }

        /// <summary>
        /// Product group digests come in list order, followed by those of architecture and disk
        /// space; e.g. a disk space of 1024 is hashed as the text "1024".
        /// </summary>
        private string HashRequirement(Requirement manifestRequirements)
        {
            StringBuilder hash = new StringBuilder();

            if (manifestRequirements.ProductGroups != null)
            {
                foreach (string pg in manifestRequirements.ProductGroups)
                {
                    hash.Append(HashString(pg));
                }
            }

            hash.Append(HashString(manifestRequirements.Architecture));
            hash.Append(HashString(manifestRequirements.DiskSpace.ToString(CultureInfo.InvariantCulture)));

            return hash.ToString();
        }

        /// <summary>
        /// Whitespace-only input yields an empty string instead of a digest. Encoding.ASCII
        /// replaces non-ASCII characters with '?', so strings differing only in such characters
        /// give the same 64-character lowercase hex digest.
        /// </summary>
        private string HashString(string toHash)
        {
            if (string.IsNullOrWhiteSpace(toHash))
            {
                return string.Empty;
            }

            var stringAsByteArray = Encoding.ASCII.GetBytes(toHash);
            var shaHashing = new SHA256CryptoServiceProvider();
            return BitConverter.ToString(shaHashing.ComputeHash(stringAsByteArray))
                .Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
