/*
 * Starts live-data feed reading: a new instance factory resolves the feed reader and settings,
 * then the configured instrument id, wrapped as InstrumentId, is passed to StartReadingFeed.
 */
namespace Garlario.IoT.Client.LiveData.WcfProxy
{
  using Garlario.IoT.Client.LiveData.Contracts;
  using Garlario.MAP.Contracts.Instrument;

  internal class WcfProxy
  {
    public void SetupProxy()
    {
      var instanceFactory = new InstanceFactory();

      var feedReader = instanceFactory.Get<IFeedReader>();
      var settings = instanceFactory.Get<ILiveDataSettings>();
      var instrumentId = settings.InstrumentId;
      feedReader.StartReadingFeed(new InstrumentId(instrumentId));
    }
  }
}
