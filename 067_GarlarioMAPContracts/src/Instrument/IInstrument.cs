/*
 * Contract for an instrument that exposes its identifier.
 */
namespace Garlario.MAP.Contracts.Instrument
{
    public interface IInstrument
    {
        InstrumentId InstrumentId { get; }
    }
}
