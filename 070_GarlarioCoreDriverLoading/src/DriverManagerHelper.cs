using System;
using System.IO;
using System.Reflection;

namespace Garlario.Core.DriverLoading
{
    /// <summary>
    /// Process-wide access to the driver manager. Drivers live in the "CIDDrivers" folder beside the
    /// application.
    /// </summary>
    public class DriverManagerHelper
    {
        private static DriverManagerHelper _instance;
        private static readonly object _padLock = new object();

        private readonly string _driverDirectory;
        private readonly IDriverManager _driverManager;
        private bool _resolvingAdded;

        private DriverManagerHelper()
        {
            _driverDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CIDDrivers");
            _driverManager = new DriverManager(_driverDirectory);
        }

        public static DriverManagerHelper GetInstance()
        {
            return GetInstance(false);
        }

        /// <summary>
        /// With addAssemblyResolving, the driver directory is also hooked into assembly resolving.
        /// </summary>
        public static DriverManagerHelper GetInstance(bool addAssemblyResolving)
        {
            lock (_padLock)
            {
                if (_instance == null)
                    _instance = new DriverManagerHelper();
            }
            if (addAssemblyResolving)
                _instance.AddAssemblyResolving();
            return _instance;
        }

        public IDriverManager DriverManager
        {
            get { return _driverManager; }
        }

        /// <summary>
        /// Lets assemblies the drivers reference be loaded from the driver directory. Returns false
        /// when there is no driver directory.
        /// </summary>
        public bool AddAssemblyResolving()
        {
            if (!Directory.Exists(_driverDirectory))
                return false;

            lock (_padLock)
            {
                if (!_resolvingAdded)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                    _resolvingAdded = true;
                }
            }
            return true;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string file = Path.Combine(_driverDirectory, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }
    }
}
