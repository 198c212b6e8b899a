/*
 * Keeps one lazily created, process-wide instance of a derived factory type and gives it access to
 * a module registry and a dependency container. The derived type is built by reflection, so it can
 * keep a non-public constructor. It registers module assemblies from a shared folder through
 * Registry and resolves services through Container. Dispose releases the container once.
 */
using System;
using System.Collections.Generic;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Common.DependencyInjection
{
    public abstract class InstanceFactoryBase<TB> : IDisposable where TB : class
    {
        private const string MODULES_PATH = @"Garlario\IoT Client\Modules\Active";
        private static readonly object _padlock = new object();
        private static TB _instance;
        public IModuleRegistry Registry;
        public IContainer Container;

        public static TB Instance()
        {
            // The lock makes the null check and the creation one step, so concurrent first calls
            // still create a single instance.
            lock (_padlock)
            {
                var instance = _instance;
                if (instance == null)
                {
                    // nonPublic: true lets Activator call a private or protected parameterless
                    // constructor of TB.
                    instance = Activator.CreateInstance(typeof(TB), nonPublic: true) as TB;
                    _instance = instance;
                }

                return instance;
            }
        }

        protected void RegisterSharedModules()
        {
            // CommonApplicationData is machine-wide, so every user of the machine reads the same
            // active-modules folder.
            var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), MODULES_PATH);
            this.RegisterSharedModules(path);
        }

        protected void RegisterSharedModules(string path, string filter = "Garlario.*.dll", bool aggregated = true)
        {
            PreCondition.AssertNotNull(path, nameof(path));
            Registry.RegisterDirectory(path, filter, aggregated);
        }

        public T Get<T>()
        {
            return Container.Resolve<T>();
        }

        public IEnumerable<T> GetAll<T>()
        {
            return Container.ResolveAll<T>();
        }


        private bool _alreadyDisposed = false;
        public void Dispose()
        {
            // Later calls return early, so the container is disposed only once.
            if (_alreadyDisposed)
                return;

            _alreadyDisposed = true;
            ((IDisposable)this.Container).Dispose();
        }

    }
}
