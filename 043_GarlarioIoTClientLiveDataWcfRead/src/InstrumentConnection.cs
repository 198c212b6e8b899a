using Garlario.MAP.Contracts.Instrument;

namespace Garlario.IoT.Client.LiveData.WcfReader
{
    /// <summary>
    /// The instrument whose events session is open; null while the WcfReader has no session.
    /// </summary>
    internal class InstrumentConnection : IInstrumentConnection
    {
        public IInstrument ConnectedInstrument { get; private set; }

        internal void Connect(InstrumentId instrumentId)
        {
            ConnectedInstrument = new Instrument(instrumentId);
        }

        internal void Disconnect()
        {
            ConnectedInstrument = null;
        }

        private class Instrument : IInstrument
        {
            public Instrument(InstrumentId instrumentId)
            {
                InstrumentId = instrumentId;
            }

            public InstrumentId InstrumentId { get; }
        }
    }
}
