using System;
using Garlario.MAP.Contracts.Instrument;

namespace Garlario.IoT.Client.LiveData.Contracts
{
    /// <summary>
    /// Reads the live data feed of one instrument and hands it on to the live data feeds.
    /// </summary>
    public interface IFeedReader : IDisposable
    {
        void StartReadingFeed(InstrumentId instrumentId);

        void StopReadingFeed(InstrumentId instrumentId);
    }
}
