namespace Garlario.PipeComm.InterProcessComm
{
    /// <summary>
    /// What a connection is doing or did last.
    /// </summary>
    public enum InterProcessConnectionState
    {
        NotSet,
        Creating,
        Created,
        Connecting,
        ConnectingToListener,
        ConnectingToSender,
        Connected,
        ConnectedToServer,
        Writing,
        WroteData,
        Reading,
        ReadData,
        Closing,
        Closed,
        Broken
    }
}
