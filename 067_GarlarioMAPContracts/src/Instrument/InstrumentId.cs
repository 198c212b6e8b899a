/*
 * Holds an instrument identifier string that is set once at construction.
 */
namespace Garlario.MAP.Contracts.Instrument
{
    public class InstrumentId
    {
        public InstrumentId(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
