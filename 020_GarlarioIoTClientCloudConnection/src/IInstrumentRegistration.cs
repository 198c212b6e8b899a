/*
 * Asynchronous registration call that sends a request with a token and yields a response.
 */
using System.Threading.Tasks;

namespace Garlario.IoT.Client.CloudConnection.Register.Contracts
{
    public interface IInstrumentRegistration
    {
        Task<RegistrationResponseModel> RegisterAsync(string token, RegistrationRequestModel request);
    }
}
