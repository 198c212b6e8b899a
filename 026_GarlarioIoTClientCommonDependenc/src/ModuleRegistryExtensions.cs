/*
 * Loads module assemblies from a directory and registers them with a module registry. In
 * aggregated mode it first indexes, by full assembly name, the matching files under the executing
 * assembly's folder. Then, for each matching file in the target directory, it loads the local copy
 * when one has the same identity, and falls back to the directory's own file otherwise. Files that
 * are not managed assemblies are skipped.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Common.Units.Guards;


namespace Garlario.IoT.Client.Common.DependencyInjection
{
    public static class ModuleRegistryExtensions
    {
        public static void RegisterDirectory(this IModuleRegistry registry, string path, string filter, bool aggregated = true)
        {
            PreCondition.AssertNotNull(path, nameof(path));
            PreCondition.AssertNotNull(filter, nameof(filter));

            if (!aggregated)
            {
                // Hands the whole directory to the registry's own two-argument RegisterDirectory
                // with no local de-duplication.
                registry.RegisterDirectory(path, filter);
                return;
            }

            var executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Grouping by full name and keeping the first path stops ToDictionary from throwing on
            // duplicates. For example, two copies of the same name and version in the executable
            // folder and a subfolder map to whichever file is enumerated first.
            var knownAssemblies = Directory.EnumerateFiles(executablePath, filter, SearchOption.AllDirectories)
                .Select(f => new { File = f, Name = TryGetAssemblyFullName(f) })
                .Where(x => x.Name != null)
                .GroupBy(x => x.Name)
                .ToDictionary(g => g.Key, g => g.First().File);

            var files = Directory.EnumerateFiles(path, filter, SearchOption.AllDirectories).ToList();
            // With the pipe reader present this process reads live data from the pipe; the WCF reader
            // and the pipe writer (MAP.LiveData) register the same interfaces for the WcfProxy process.
            var isPipeReaderPresent = files.Any(f => Path.GetFileName(f).IndexOf("Garlario.IoT.Client.LiveData.PipeReader", StringComparison.InvariantCulture) >= 0);
            foreach (var file in files)
            {
                try
                {
                    var candidateAssembly = AssemblyName.GetAssemblyName(file);
                    if (isPipeReaderPresent && (candidateAssembly.Name == "Garlario.IoT.Client.LiveData.WcfReader" || candidateAssembly.Name == "Garlario.MAP.LiveData"))
                    {
                        continue;
                    }

                    // When no local copy matches, knownPath stays null, so the file from the
                    // target directory is loaded instead.
                    knownAssemblies.TryGetValue(candidateAssembly.FullName, out var knownPath);
                    var knownAssembly = Assembly.LoadFrom(knownPath ?? Path.Combine(path, file));
                    registry.RegisterAssembly(knownAssembly);
                }
                catch (BadImageFormatException)
                {
                    // Native DLLs and other non-assembly files that match the filter are ignored.
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns null for files that are not managed assemblies, so the Where clause drops them
        /// from the index.
        /// </summary>
        private static string TryGetAssemblyFullName(string file)
        {
            try
            {
                return AssemblyName.GetAssemblyName(file).FullName;
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }
    }
}
