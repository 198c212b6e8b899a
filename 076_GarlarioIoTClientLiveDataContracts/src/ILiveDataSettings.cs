namespace Garlario.IoT.Client.LiveData.Contracts
{
    /// <summary>
    /// The instrument's identity and the metadata sent with its live data.
    /// </summary>
    public interface ILiveDataSettings
    {
        string InstrumentId { get; }

        string ControllingApplication { get; }

        string Alias { get; }

        string WebcamUrl { get; }
    }
}
