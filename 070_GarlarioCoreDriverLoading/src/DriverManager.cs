/*
 * Scans the driver directory on every GetClassTypes call, and keeps one lazily created instance
 * per type in a hashtable for GetSingleton. The two members are independent: types found by the
 * scan are not instantiated until they are passed to GetSingleton.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Garlario.Core.DriverLoading
{
    /// <summary>
    /// Looks for driver classes in the assemblies of the driver directory.
    /// </summary>
    internal class DriverManager : IDriverManager
    {
        private readonly string _driverDirectory;
        private readonly Hashtable _singletons = new Hashtable();

        public DriverManager(string driverDirectory)
        {
            _driverDirectory = driverDirectory;
        }

        /// <summary>
        /// Returns every public, creatable class of the driver assemblies that implements or
        /// derives from the given type.
        /// </summary>
        public ArrayList GetClassTypes(Type type)
        {
            ArrayList result = new ArrayList();
            // A missing driver directory yields an empty list rather than an error.
            if (!Directory.Exists(_driverDirectory))
                return result;

            foreach (string file in Directory.GetFiles(_driverDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                // Only public types are considered, and a concrete class equal to the given type
                // is returned as well.
                foreach (Type t in assembly.GetExportedTypes())
                {
                    if (t.IsClass && !t.IsAbstract && type.IsAssignableFrom(t))
                        result.Add(t);
                }
            }
            return result;
        }

        public object GetSingleton(Type type)
        {
            lock (_singletons)
            {
                // Hashtable returns null for an unknown key, which triggers creation. The lock
                // makes concurrent callers share one instance.
                object instance = _singletons[type];
                if (instance == null)
                {
                    // Requires a public parameterless constructor on the driver type.
                    instance = Activator.CreateInstance(type);
                    _singletons[type] = instance;
                }
                return instance;
            }
        }
    }
}
