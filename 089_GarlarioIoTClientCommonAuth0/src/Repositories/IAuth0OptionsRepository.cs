namespace Garlario.IoT.Client.Common.Auth0.Repositories
{
    /// <summary>
    /// Data is null while no Auth0 options are stored.
    /// </summary>
    public interface IAuth0OptionsRepository
    {
        IAuth0Options Data { get; }
    }
}
