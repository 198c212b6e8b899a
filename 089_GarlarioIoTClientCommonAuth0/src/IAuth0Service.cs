using System.Threading.Tasks;

namespace Garlario.IoT.Client.Common.Auth0
{
    /// <summary>
    /// Gets access tokens from the Auth0 sign-in service.
    /// </summary>
    public interface IAuth0Service
    {
        /// <summary>
        /// The reason says what the token is for; an Auth0ServiceException tells that the sign-in
        /// service refused the request.
        /// </summary>
        Task<string> GetAccessTokenAsync(string reason);
    }
}
