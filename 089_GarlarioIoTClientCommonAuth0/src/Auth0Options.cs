namespace Garlario.IoT.Client.Common.Auth0
{
    public class Auth0Options : IAuth0Options
    {
        public string Scheme { get; set; } = "https";

        public string Domain { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string Audience { get; set; }
    }
}
