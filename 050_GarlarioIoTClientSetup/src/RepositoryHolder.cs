/*
 * Wraps the connection settings repository in one object, so Program can hand the same instance to
 * both AutoRegistration and SetupHelper.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.Setup
{
    /// <summary>
    /// Holds the repositories Setup works on.
    /// </summary>
    public class RepositoryHolder
    {
        public RepositoryHolder(IConnectionSettingsRepository connectionSettingsRepository)
        {
            ConnectionSettingsRepository = connectionSettingsRepository;
        }

        public IConnectionSettingsRepository ConnectionSettingsRepository { get; }
    }
}
