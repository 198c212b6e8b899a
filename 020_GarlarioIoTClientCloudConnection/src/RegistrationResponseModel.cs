/*
 * Registration result whose success depends only on ConnectionString.
 */
namespace Garlario.IoT.Client.CloudConnection.Register.Contracts
{
    public class RegistrationResponseModel
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// False for both a null and an empty ConnectionString; any other value counts as success.
        /// </summary>
        public bool IsSuccessfulRegistered
        {
            get { return !string.IsNullOrEmpty(ConnectionString); }
        }
    }
}
