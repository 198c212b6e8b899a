/*
 * Argument guards that throw on the first failed check and otherwise return silently. The
 * not-empty overloads run the null check first, so a null argument raises ArgumentNullException
 * rather than ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garlario.MAP.Common.Units.Guards
{
    /// <summary>
    /// Argument checks that throw the matching ArgumentException naming the parameter.
    /// </summary>
    public static class PreCondition
    {
        public static void AssertNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void AssertNotNullOrEmpty(string value, string name)
        {
            AssertNotNull(value, name);
            if (value.Length == 0)
            {
                throw new ArgumentException("Value must not be empty.", name);
            }
        }

        public static void AssertNotNullOrEmpty<T>(IEnumerable<T> value, string name)
        {
            AssertNotNull(value, name);
            // Any() stops at the first element, so only one item of a lazy sequence is enumerated
            // here, and the caller enumerates it again later.
            if (!value.Any())
            {
                throw new ArgumentException("Value must not be empty.", name);
            }
        }

        /// <summary>
        /// Throws unless <paramref name="value"/> is greater than <paramref name="reference"/>.
        /// </summary>
        public static void AssertGreaterThan<T>(T reference, T value, string name) where T : IComparable<T>
        {
            // Equality fails too: with reference 0, a value of 0 throws and a value of 1 passes.
            // Note that the reference comes before the value in the argument order.
            if (value.CompareTo(reference) <= 0)
            {
                throw new ArgumentOutOfRangeException(name, value, $"Value must be greater than {reference}.");
            }
        }
    }
}
