/*
 * Turns type registrations into MEF RegistrationBuilder conventions. Each call marks a concrete
 * type as a part that exports one or more interface contracts, picks its constructor, and sets
 * whether instances are shared or made per request. MefRegistry reads the builder through
 * RegistrationBuilder and applies it to each assembly catalog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Registration;
using System.Linq;
using System.Reflection;

namespace Garlario.MAP.Services.DependencyInjection.MEF
{
    internal class MefTypeRegistry : TypeRegistryBase
    {
        private readonly RegistrationBuilder _registrationBuilder = new RegistrationBuilder();

        internal RegistrationBuilder RegistrationBuilder => _registrationBuilder;

        protected override void RegisterCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null)
        {
            // NonShared makes MEF create a new instance for each export it supplies.
            Register(interfaceType, concreteType, constructor, CreationPolicy.NonShared);
        }

        protected override void RegisterSingletonCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null)
        {
            // Shared keeps one instance per container.
            Register(interfaceType, concreteType, constructor, CreationPolicy.Shared);
        }

        protected override void RegisterSingletonCore(Type concreteType, ConstructorInfo constructor, IEnumerable<Type> interfaceTypes)
        {
            // Chains one Export per interface onto a single part, so every listed interface gets
            // the same shared instance.
            Register(
                part =>
                {
                    var newPart = part;
                    foreach (var interfaceType in interfaceTypes)
                    {
                        newPart = newPart.Export(b => b.AsContractType(interfaceType));
                    }
                    return newPart;
                },
                concreteType,
                constructor,
                CreationPolicy.Shared);
        }

        private void Register(Type interfaceType, Type concreteType, ConstructorInfo constructor, CreationPolicy creationPolicy)
        {
            Register(
                part => part.Export(b => b.AsContractType(interfaceType)), 
                concreteType, 
                constructor,
                creationPolicy);
        }

        private void Register(Func<PartBuilder, PartBuilder> exportRegistration, Type concreteType, ConstructorInfo constructor, CreationPolicy creationPolicy)
        {
            // With no constructor given, the first one in the array MEF passes is used; otherwise
            // the given constructor is returned whatever the array holds.
            Func<ConstructorInfo[], ConstructorInfo> constructorSelector = constructor == null
                ? constructors => constructors.First()
                : (Func<ConstructorInfo[], ConstructorInfo>)(constructors => constructor);

            exportRegistration(_registrationBuilder.ForType(concreteType))
                .SelectConstructor(constructorSelector)
                .SetCreationPolicy(creationPolicy);
        }
    }
}
