/*
 * Checks that every constructor argument of the configuration tool's parts can be resolved. A
 * recording registry captures each interface-to-class registration of the DiModule without
 * creating anything. Each parameter of each registered class must then be one of those interfaces
 * or be registered in the container ToolHost builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Garlario.IoT.Client.ConfigurationTool.Properties;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Xunit;

namespace Garlario.IoT.Client.ConfigurationTool.Tests
{
    /// <summary>
    /// What the tool's DiModule registers, without building its parts (MEF cannot read the tool's
    /// WPF assembly under Mono).
    /// </summary>
    internal sealed class RecordingTypeRegistry : ITypeRegistry
    {
        /// <summary>
        /// Keyed by interface. Dictionary.Add throws on a duplicate key, so registering the same
        /// interface twice fails the test.
        /// </summary>
        public Dictionary<Type, Type> Registrations { get; } = new Dictionary<Type, Type>();

        public void RegisterSingleton<TInterface, TConcrete>() where TConcrete : TInterface => Registrations.Add(typeof(TInterface), typeof(TConcrete));

        public void RegisterSingleton<TInterface, TConcrete>(Expression<Func<TConcrete>> constructorCall) where TConcrete : TInterface =>
            Registrations.Add(typeof(TInterface), typeof(TConcrete));

        /// <summary>
        /// One class exported under several interfaces gets one entry per interface.
        /// </summary>
        public void RegisterSingleton<TConcrete>(Expression<Func<TConcrete>> constructorCall, IEnumerable<Type> interfaceTypes)
        {
            foreach (var interfaceType in interfaceTypes)
            {
                Registrations.Add(interfaceType, typeof(TConcrete));
            }
        }
    }

    public class CompositionTests
    {
        [Fact]
        public void EveryConstructorArgumentOfTheToolsPartsIsRegistered()
        {
            var registry = new RecordingTypeRegistry();
            new DiModule().Register(registry);

            using (var host = new ToolHost())
            {
                var modules = host.CreateContainer();
                // Distinct checks a class only once even when it is registered under several
                // interfaces. Single requires each class to have exactly one public constructor.
                // Each gap is reported as, for example, "Part(IArgument)".
                var missing = registry.Registrations.Values.Distinct()
                    .SelectMany(part => part.GetConstructors().Single().GetParameters(), (part, parameter) => (Part: part, Argument: parameter.ParameterType))
                    .Where(x => !registry.Registrations.ContainsKey(x.Argument) && !modules.IsRegistered(x.Argument))
                    .Select(x => $"{x.Part.Name}({x.Argument.Name})");

                // On failure the message lists the missing Part(Argument) names.
                Assert.Empty(missing);
            }
        }
    }
}
