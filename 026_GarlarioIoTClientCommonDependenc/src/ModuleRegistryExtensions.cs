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
                registry.RegisterDirectory(path, filter);
                return;
            }

            var executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var knownAssemblies = Directory.EnumerateFiles(executablePath, filter, SearchOption.AllDirectories)
                .ToDictionary(f => AssemblyName.GetAssemblyName(f).FullName);

            var files = Directory.EnumerateFiles(path, filter, SearchOption.AllDirectories);
            foreach (var file in files)
            {
                try
                {
                    var candidateAssembly = AssemblyName.GetAssemblyName(file);
                    var isPipeReaderPresent = candidateAssembly.FullName.IndexOf("Garlario.IoT.Client.LiveData.PipeReader", StringComparison.InvariantCulture) >= 0;

                    knownAssemblies.TryGetValue(candidateAssembly.FullName, out var knownPath);
                    var knownAssembly = Assembly.LoadFrom(knownPath ?? Path.Combine(path, file));
                    registry.RegisterAssembly(knownAssembly);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
            }
        }
    }
}
