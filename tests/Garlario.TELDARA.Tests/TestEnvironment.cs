using System;
using System.IO;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Garlario.TELDARA.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>Mono's registry of this test run lives in a temp folder.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewTempDirectory());
        }

        public static string NewTempDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "garlario-teldara-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>An EVOware installation folder with database\EVOware.xml.</summary>
        public static string NewEvowareHome()
        {
            string home = NewTempDirectory();
            Directory.CreateDirectory(Path.Combine(home, "database"));
            File.WriteAllText(Path.Combine(home, "database", "EVOware.xml"),
                "<Settings><EVOware><Version>2.8.1</Version><CurrentUICulture>EN</CurrentUICulture></EVOware></Settings>");
            return home;
        }

        /// <summary>
        /// EVOware runs in one process, so every test shares one host. Its pipe stays closed: the
        /// pipe name is machine-wide and other test runs serve it too.
        /// </summary>
        public static readonly global::EVOware.EvowareHost Host = new global::EVOware.EvowareHost(NewEvowareHome(), false);
    }
}
