using System;

namespace Garlario.PipeComm.InterProcessComm
{
    /// <summary>
    /// A connection could not be made, or reading or writing on it failed.
    /// </summary>
    public class InterProcessIOException : Exception
    {
        public InterProcessIOException(string message)
            : base(message)
        {
        }

        public InterProcessIOException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
