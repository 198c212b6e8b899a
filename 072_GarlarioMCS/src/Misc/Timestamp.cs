using System;

namespace Garlario.MCS.Misc
{
    /// <summary>
    /// Time stamps as MCS messages carry them.
    /// </summary>
    public static class Timestamp
    {
        public const string FORMAT = "yyyyMMddHHmmssfff";

        public static string Make(DateTime time)
        {
            return time.ToString(FORMAT);
        }
    }
}
