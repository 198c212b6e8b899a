/*
 * Bit flags naming which values count as null; All combines all four.
 */
using System;

namespace Garlario.Utilities.Gui.Controls
{
    [Flags]
    public enum NullModes
    {
        None = 0,
        MinValue = 1,
        DBNull = 2,
        Null = 4,
        MaxValue = 8,
        All = 15,
    }
}
