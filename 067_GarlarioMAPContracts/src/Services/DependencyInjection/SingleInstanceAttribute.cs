using System;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    /// <summary>
    /// Marks a constructor parameter that takes the one shared instance of its type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class SingleInstanceAttribute : Attribute
    {
    }
}
