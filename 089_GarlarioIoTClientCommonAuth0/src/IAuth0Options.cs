namespace Garlario.IoT.Client.Common.Auth0
{
    /// <summary>
    /// Where and as whom the client signs in; stored in the data store as "IAuth0Options".
    /// </summary>
    public interface IAuth0Options
    {
        string Scheme { get; }

        string Domain { get; }

        string ClientId { get; }

        string ClientSecret { get; }

        string Audience { get; }
    }
}
