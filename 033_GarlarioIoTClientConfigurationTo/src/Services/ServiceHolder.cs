namespace Garlario.IoT.Client.ConfigurationTool.Services;

/// <summary>
/// /implements Service holder class
/// </summary>
internal class ServiceHolder : IServiceHolder
{
    /// <summary>
    /// Referenced Clean up service
    /// </summary>
    public ICleanUpService CleanUpService { get; }

    /// <summary>
    /// Referenced communication settings service
    /// </summary>
    public ICommunicationSettingsService CommunicationSettingsService { get; }

    /// <summary>
    /// Referenced instrument registration service
    /// </summary>
    public IInstrumentRegistrationService InstrumentRegistrationService { get; }

    /// <summary>
    /// Instantiates this class
    /// </summary>
    public ServiceHolder(
        ICommunicationSettingsService communicationSettingsService,
        IInstrumentRegistrationService instrumentRegistrationService,
        ICleanUpService cleanUpService)
    {
        // Plain container; each service is injected once and exposed read-only for the lifetime of
        // the holder.
        CleanUpService = cleanUpService;
        CommunicationSettingsService = communicationSettingsService;
        InstrumentRegistrationService = instrumentRegistrationService;
    }
}
