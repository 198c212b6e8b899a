/*
 * Exposes an IContainer as a MEF export provider: the import's contract name is matched to a
 * loaded type by full name, and when the container has that type registered, the provider answers
 * with one lazily resolved export or, for ZeroOrMore imports, with one export per instance from
 * ResolveAll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection.MEF
{
    public class ContainerExportProvider : ExportProvider
    {
        private readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        public IContainer Container { get; }

        public ContainerExportProvider(IContainer container)
        {
            Container = container;
        }

        protected override IEnumerable<Export> GetExportsCore(ImportDefinition definition, AtomicComposition atomicComposition)
        {
            var contractType = GetType(definition.ContractName);

            if (contractType != null && Container.IsRegistered(contractType))
            {
                // ZeroOrOne and ExactlyOne come before ZeroOrMore in ImportCardinality, so this
                // branch covers the single-value cardinalities; Resolve runs only when Value is
                // read.
                if (definition.Cardinality <= ImportCardinality.ExactlyOne)
                {
                    return new List<Export>
                    {
                        new Export(definition.ContractName, () => Container.Resolve(contractType))
                    };
                }
                else
                {
                    // All instances are resolved now, while the exports are built, and each export
                    // then returns its captured instance.
                    return ((System.Collections.IEnumerable)Container.ResolveAll(contractType)).Cast<object>()
                        .Select(instance => new Export(definition.ContractName, () => instance))
                        .ToList();
                }
            }
            return Enumerable.Empty<Export>();
        }

        /// <summary>
        /// Searches the exported types of the non-dynamic loaded assemblies and caches the result
        /// by contract name, storing null for names with no match so they are not searched again;
        /// only names equal to a type's FullName resolve.
        /// </summary>
        private Type GetType(string contractName)
        {
            if (!(_typeCache.TryGetValue(contractName, out var type)))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.ExportedTypes).FirstOrDefault(t => t.FullName == contractName);
                _typeCache.Add(contractName, type);
            }
            return type;
        }
    }
}
