using System;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    /// <summary>
    /// Marks the interface a class is registered for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ImplementsDITypeAttribute : Attribute
    {
        public ImplementsDITypeAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }
}
