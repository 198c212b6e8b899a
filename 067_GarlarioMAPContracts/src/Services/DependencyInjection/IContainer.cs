/*
 * Container contract: it resolves one or all registrations of an interface, reports whether an
 * interface is registered, and is disposable.
 */
using System;
using System.Collections.Generic;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    public interface IContainer : IDisposable
    {
        TInterface Resolve<TInterface>();

        object Resolve(Type interfaceType);

        IEnumerable<TInterface> ResolveAll<TInterface>();

        IEnumerable<object> ResolveAll(Type interfaceType);

        bool IsRegistered(Type interfaceType);
    }
}
