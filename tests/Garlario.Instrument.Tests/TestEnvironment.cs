/*
 * Prepares the test run's environment: a module initializer points Mono's registry at a per-run
 * temp folder before any test code runs, and NewTempDirectory hands out new uniquely named
 * folders.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Defined here so the initializer below can carry this attribute where the framework does not
    /// supply it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Garlario.Instrument.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>Mono's registry of this test run (HKLM included) lives in a temp folder.</summary>
        public static readonly string RegistryRoot = Path.Combine(Path.GetTempPath(), "garlario-registry-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryRoot);
        }

        public static string NewTempDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "garlario-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
