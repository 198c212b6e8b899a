/*
 * Service contract that sends a registration request asynchronously and returns its response
 * model, and that supplies a reset-password link as a string.
 */
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface IInstrumentRegistrationService : IService
    {
        string RetrieveResetPasswordLink();
        Task<RegistrationResponseModel> RegisterInstrumentAsync(RegistrationRequestModel requestModel);
    }
}
