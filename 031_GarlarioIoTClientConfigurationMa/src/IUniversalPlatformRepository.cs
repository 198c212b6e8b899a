/*
 * Contract exposing the info file that holds the path settings.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IUniversalPlatformRepository
    {
        IUniversalInfoFile InfoFile { get; set; }
    }
}
