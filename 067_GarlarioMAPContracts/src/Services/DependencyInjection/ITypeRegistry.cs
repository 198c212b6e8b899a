using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    /// <summary>
    /// Registrations of one module. The expression forms name the constructor to use, with
    /// <see cref="Argument.Of{T}"/> standing for each injected parameter. Registering one interface
    /// several times makes all of them resolvable as IEnumerable of that interface.
    /// </summary>
    public interface ITypeRegistry
    {
        void RegisterSingleton<TInterface, TConcrete>() where TConcrete : TInterface;

        void RegisterSingleton<TInterface, TConcrete>(Expression<Func<TConcrete>> constructorCall) where TConcrete : TInterface;

        void RegisterSingleton<TConcrete>(Expression<Func<TConcrete>> constructorCall, IEnumerable<Type> interfaceTypes);
    }
}
