namespace Garlario.MAP.Contracts.Instrument
{
    /// <summary>
    /// The instrument currently connected, or null while none is.
    /// </summary>
    public interface IInstrumentConnection
    {
        IInstrument ConnectedInstrument { get; }
    }
}
