using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    ///     EventArgs for NewTokenEvent
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class NewTokenEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        ///     Gets or sets the token required message.
        /// </summary>
        /// <value>
        ///     The token required message.
        /// </value>
        public InternalMessage TokenRequiredMessage { get; set; }

        #endregion
    }
}
