using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Defined here because .NET Standard 2.0 does not provide it; the compiler finds these
    /// attributes by name.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue |
        AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// One flag applies the same nullability to the type and all its generic arguments.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            NullableFlags = new byte[] { flag };
        }

        /// <summary>
        /// Gets the <see cref="NullableAttribute"/> flags.
        /// </summary>
        public byte[] NullableFlags { get; }

        /// <summary>
        /// Initializes an instance of the <see cref="NullableAttribute"/> class.
        /// </summary>
        /// <param name="flags">the <see cref="NullableAttribute"/> flags.</param>
        /// <remarks>The <paramref name="flags"/> that has a value of 0 represents nullability of oblivious, 1 represents not-nullable, and 2 represents nullable.</remarks>
        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
    }
}
