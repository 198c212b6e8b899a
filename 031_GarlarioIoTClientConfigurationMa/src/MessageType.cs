/*
 * Message kinds that tag status messages and notification lookups; their underlying values run
 * from 0 to 4.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public enum MessageType
    {
        UPDATE_SOFTWARE,
        UPDATE_CONFIGURATION,
        UPDATE_FEEDBACK,
        ResetProperty,
        Log,
    }
}
