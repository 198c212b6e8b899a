/*
 * Declares a disposable connection between two processes that connects, writes text or bytes,
 * reads text, closes and reports its state.
 */
using System;

namespace Garlario.PipeComm.InterProcessComm
{
    /// <summary>
    /// One connection between two processes.
    /// </summary>
    public interface IInterProcessConnection : IDisposable
    {
        void Connect();
        void Write(string text);
        void WriteBytes(byte[] bytes);
        string Read();
        void Close();
        InterProcessConnectionState GetState();
    }
}
