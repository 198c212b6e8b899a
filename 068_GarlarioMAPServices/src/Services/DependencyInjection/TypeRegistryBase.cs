/*
 * Funnels the three public registration forms into abstract core methods that the concrete
 * registry implements. The parameterless form passes no constructor and leaves the choice to the
 * subclass. The expression forms take a ConstructorInfo from the lambda body without compiling or
 * running it, so Argument.Of never executes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection
{
    /// <summary>
    /// Turns the registration calls of the modules into type/constructor registrations; an
    /// expression form names the constructor through its body (new T(Argument.Of&lt;...&gt;()...)).
    /// </summary>
    public abstract class TypeRegistryBase : ITypeRegistry
    {
        public void RegisterSingleton<TInterface, TConcrete>() where TConcrete : TInterface
        {
            RegisterSingletonCore(typeof(TInterface), typeof(TConcrete));
        }

        public void RegisterSingleton<TInterface, TConcrete>(Expression<Func<TConcrete>> constructorCall) where TConcrete : TInterface
        {
            RegisterSingletonCore(typeof(TInterface), typeof(TConcrete), GetConstructor(constructorCall));
        }

        public void RegisterSingleton<TConcrete>(Expression<Func<TConcrete>> constructorCall, IEnumerable<Type> interfaceTypes)
        {
            // In this form the concrete type comes first and the interfaces are passed on as
            // given, so one registration can name several interfaces.
            RegisterSingletonCore(typeof(TConcrete), GetConstructor(constructorCall), interfaceTypes);
        }

        protected abstract void RegisterCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null);

        protected abstract void RegisterSingletonCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null);

        protected abstract void RegisterSingletonCore(Type concreteType, ConstructorInfo constructor, IEnumerable<Type> interfaceTypes);

        private static ConstructorInfo GetConstructor<TConcrete>(Expression<Func<TConcrete>> constructorCall)
        {
            // Only a plain new expression works here. A lambda that returns a method call or uses
            // an object initializer (new T { ... }) fails with InvalidCastException.
            return ((NewExpression)constructorCall.Body).Constructor;
        }
    }
}
