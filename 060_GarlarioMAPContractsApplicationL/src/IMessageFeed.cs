/*
 * Contract for sending text messages at four levels from comment to error, each with a required
 * message and an optional recipient list.
 */
using System.Collections.Generic;

using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.LiveData
{
    public interface IMessageFeed
    {
        /// <summary>
        /// Recipients defaults to null, so callers may leave it out.
        /// </summary>
        void SendComment( [NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null );

        void SendInfo( [NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null );

        void SendWarning( [NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null );

        void SendError( [NotNull] string message, [CanBeNull] IEnumerable<string> recipients = null );
    }
}
