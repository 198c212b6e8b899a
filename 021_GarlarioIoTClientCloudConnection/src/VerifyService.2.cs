/*
 * Decides whether two manifests describe exactly the same content by comparing them field by field
 * and returning false at the first difference. Strings are compared with culture-aware,
 * case-sensitive equality, and creation times are compared as parsed dates. Lists are compared by
 * count first and then position by position. A true result therefore requires every checked field,
 * including every nested list entry, to match.
 */
using System;
using System.Globalization;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class VerifyService : IVerifyService
    {
        public bool AreManifestContentsSame(ManifestModel manifest1, ManifestModel manifest2)
        {
            // CreatedOn is parsed before comparing, so two differently formatted strings naming
            // the same moment count as equal. Convert.ToDateTime turns a null string into
            // DateTime.MinValue, so two nulls also match. An unparseable value throws
            // FormatException.
            if (!Convert.ToDateTime(manifest1.CreatedOn, CultureInfo.InvariantCulture).Equals(Convert.ToDateTime(manifest2.CreatedOn, CultureInfo.InvariantCulture)))
            {
                return false;
            }

            // Precondition for all these Equals calls: each compared string, list and nested
            // object of manifest1 must be non-null, or a NullReferenceException is thrown. For
            // manifest2, null strings simply compare unequal, but its lists and nested objects
            // must be non-null.
            if (!manifest1.Description.Equals(manifest2.Description, StringComparison.InvariantCulture))
            {
                return false;
            }

            // The counts are checked first so that the indexed loop below cannot run past the end
            // of manifest2's list.
            if (manifest1.Dependencies.Count != manifest2.Dependencies.Count)
            {
                return false;
            }

            // Position matters here: the same dependencies listed in another order count as
            // different.
            for (int i = 0; i < manifest1.Dependencies.Count; i++)
            {
                if (!manifest1.Dependencies[i].UpgradeCode.Equals(manifest2.Dependencies[i].UpgradeCode, StringComparison.InvariantCulture))
                {
                    return false;
                }

                if (!manifest1.Dependencies[i].VersionRange.Equals(manifest2.Dependencies[i].VersionRange, StringComparison.InvariantCulture))
                {
                    return false;
                }
            }

            if (!manifest1.EntryPoint.Equals(manifest2.EntryPoint, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (!manifest1.Id.Equals(manifest2.Id, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (!manifest1.Name.Equals(manifest2.Name, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (manifest1.PackageFiles.Count != manifest2.PackageFiles.Count)
            {
                return false;
            }

            // Each package file must agree in hash algorithm, hash value and file name at the same
            // index.
            for (int i = 0; i < manifest1.PackageFiles.Count; i++)
            {
                if (!manifest1.PackageFiles[i].HashAlgorithm.Equals(manifest2.PackageFiles[i].HashAlgorithm, StringComparison.InvariantCulture))
                {
                    return false;
                }

                if (!manifest1.PackageFiles[i].Sha256Value.Equals(manifest2.PackageFiles[i].Sha256Value, StringComparison.InvariantCulture))
                {
                    return false;
                }

                if (!manifest1.PackageFiles[i].FileName.Equals(manifest2.PackageFiles[i].FileName, StringComparison.InvariantCulture))
                {
                    return false;
                }
            }

            if (!manifest1.ReleaseNotes.File.Equals(manifest2.ReleaseNotes.File, StringComparison.InvariantCulture))
            {
                return false;
            }

            // Compared with != rather than Equals, so whatever equality the HashAlgorithm type
            // defines applies here.
            if (manifest1.ReleaseNotes.HashAlgorithm != manifest2.ReleaseNotes.HashAlgorithm)
            {
                return false;
            }

            if (!manifest1.ReleaseNotes.Sha256Value.Equals(manifest2.ReleaseNotes.Sha256Value, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (manifest1.Required != manifest2.Required)
            {
                return false;
            }

            if (!manifest1.Supported.Architecture.Equals(manifest2.Supported.Architecture, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (manifest1.Supported.InstrumentType.Count != manifest2.Supported.InstrumentType.Count)
            {
                return false;
            }

            // Instrument types are matched by index on product id and on their min, max and must
            // versions.
            for (int i = 0; i < manifest1.Supported.InstrumentType.Count; i++)
            {
                if (!manifest1.Supported.InstrumentType[i].ProductId.Equals(manifest2.Supported.InstrumentType[i].ProductId, StringComparison.InvariantCulture))
                {
                    return false;
                }

                if (!manifest1.Supported.InstrumentType[i].MinVersion.Equals(manifest2.Supported.InstrumentType[i].MinVersion, StringComparison.InvariantCulture))
                {
                    return false;
                }

                if (!manifest1.Supported.InstrumentType[i].MaxVersion.Equals(manifest2.Supported.InstrumentType[i].MaxVersion, StringComparison.InvariantCulture))
                {
                    return false;
                }

                if (!manifest1.Supported.InstrumentType[i].MustVersion.Equals(manifest2.Supported.InstrumentType[i].MustVersion, StringComparison.InvariantCulture))
                {
                    return false;
                }
            }

            // The operating-system check covers its contents and both version bounds.
            if (!manifest1.Supported.Os.Contents.Equals(manifest2.Supported.Os.Contents, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (!manifest1.Supported.Os.MinVersion.Equals(manifest2.Supported.Os.MinVersion, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (!manifest1.Supported.Os.MaxVersion.Equals(manifest2.Supported.Os.MaxVersion, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (!manifest1.SchemaVersion.Equals(manifest2.SchemaVersion, StringComparison.InvariantCulture))
            {
                return false;
            }

            if (!manifest1.Type.Equals(manifest2.Type, StringComparison.InvariantCulture))
            {
                return false;
            }

            // UpgradeCode is a string, so != compares it ordinally, unlike the culture-aware
            // checks elsewhere.
            if (manifest1.UpgradeCode != manifest2.UpgradeCode)
            {
                return false;
            }

            // Version is compared as text, so "1.0" and "1.0.0" count as different.
            return manifest1.Version.Equals(manifest2.Version, StringComparison.InvariantCulture);
        }
    }
}
