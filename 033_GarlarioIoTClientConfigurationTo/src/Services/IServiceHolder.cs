/*
 * Gives read-only access to the clean-up, communication settings and registration services from
 * one object.
 */
namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface IServiceHolder
    {
        ICleanUpService CleanUpService { get; }
        ICommunicationSettingsService CommunicationSettingsService { get; }
        IInstrumentRegistrationService InstrumentRegistrationService { get; }
    }
}
