/*
 * Contract for publishing run details, system state, the current user and system messages.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.LiveData
{
    public interface ISystemStatusFeed
    {
        void PublishRun( [NotNull] RunInfo run );

        void PublishSystemState( SystemState state );

        void PublishCurrentUser( [NotNull] string userId );

        void SendSystemMessage( [NotNull] string message, MessageType messageType );

        /// <summary>
        /// This overload adds an explicit severity; the shorter one takes only the message and
        /// type.
        /// </summary>
        void SendSystemMessage( [NotNull] string message, MessageType messageType, MessageSeverity messageSeverity );
    }
}
