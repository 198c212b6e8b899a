/*
 * Feeds registrations into MEF: type registrations become conventions in a RegistrationBuilder,
 * each finished assembly is added to an aggregate catalog with those conventions, and ready-made
 * instances are composed straight into the single container that every created MefContainer wraps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection.MEF
{
    public class MefRegistry : ModuleRegistryBase
    {
        private readonly CompositionContainer _container;
        /// <summary>
        /// The aggregate catalog raises change notifications, so assemblies added after the
        /// container is built still reach it.
        /// </summary>
        private readonly AggregateCatalog _innerCatalog = new AggregateCatalog();
        private readonly MefTypeRegistry _registry = new MefTypeRegistry();

        public MefRegistry()
        {
            _container = new CollectionEnabledCompositionContainer(_innerCatalog);
        }

        public override void RegisterInstance(object instance, IEnumerable<Type> interfaceTypes)
        {
            PreCondition.AssertNotNull(instance, nameof(instance));
            PreCondition.AssertNotNullOrEmpty(interfaceTypes, nameof(interfaceTypes));

            // All interface exports for the instance go into one batch and are composed together,
            // and each one returns the same object.
            var batch = new CompositionBatch();

            foreach (var t in interfaceTypes)
            {
                var contractName = AttributedModelServices.GetContractName(t);
                var typeIdentity = AttributedModelServices.GetTypeIdentity(t);

                IDictionary<string, object> meta = new Dictionary<string, object>();
                // Typed imports constrain on this ExportTypeIdentity metadata as well as on the
                // contract name, so without it a lookup by type would not match this export.
                meta.Add("ExportTypeIdentity", typeIdentity);

                batch.AddExport(new Export(contractName, meta, () => instance));
            }

            _container.Compose(batch);
        }

        public override IContainer CreateContainer()
        {
            return new MefContainer(_container);
        }

        protected override ITypeRegistry TypeRegistry => _registry;

        protected override void FinishAssemblyRegistration(System.Reflection.Assembly assembly)
        {
            _innerCatalog.Catalogs.Add(new AssemblyCatalog(assembly, _registry.RegistrationBuilder));
        }
    }
}
