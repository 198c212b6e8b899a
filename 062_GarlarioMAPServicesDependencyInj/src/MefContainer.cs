/*
 * Adapts a MEF CompositionContainer to IContainer and resolves by type through the container's
 * exports; a null container is replaced by a new CollectionEnabledCompositionContainer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection.MEF
{
    public class MefContainer : IContainer
    {
        public CompositionContainer InnerContainer { get; }

        public MefContainer(CompositionContainer innerContainer)
        {
            InnerContainer = innerContainer ?? new CollectionEnabledCompositionContainer();
        }

        public void Dispose()
        {
            // Disposes the wrapped container; containers made by MefRegistry.CreateContainer all
            // wrap the same one, so disposing any of them disposes it for all.
            InnerContainer.Dispose();
        }

        public bool IsRegistered(Type interfaceType)
        {
            // An empty contract name makes MEF use the type's default contract name.
            return InnerContainer.GetExports(interfaceType, null, string.Empty).Any();
        }

        public TInterface Resolve<TInterface>()
        {
            return InnerContainer.GetExportedValue<TInterface>();
        }

        public object Resolve(Type interfaceType)
        {
            // First throws when no export matches, and reading Value creates or fetches the
            // instance.
            return InnerContainer.GetExports(interfaceType, null, string.Empty).First().Value;
        }

        public IEnumerable<TInterface> ResolveAll<TInterface>()
        {
            return InnerContainer.GetExportedValues<TInterface>();
        }

        public IEnumerable<object> ResolveAll(Type interfaceType)
        {
            // Every export's Value is read in the loop, so all instances exist before the list is
            // returned.
            var exports = InnerContainer.GetExports(interfaceType, null, string.Empty);

            var result = new List<object>();
            foreach (var export in exports)
            {
                result.Add(export.Value);
            }

            return result;
        }
    }
}
