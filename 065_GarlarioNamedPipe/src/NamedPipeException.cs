using System;

namespace Garlario.NamedPipe
{
    /// <summary>
    /// Class NamedPipeException is derived from Exeption class.
    /// It is used to pass an error on <c>NamedPipe</c> <see cref="NamedPipe"/>.
    /// </summary>
    public sealed class NamedPipeException : Exception
    {
        private string _errorMessage;
        /// <summary>
        /// Gets the <c>_errorMessage</c> string property.
        /// </summary>
        /// <value> The string <c>_errorMessage</c> property value.</value>
        public override string Message
        {
            // Message is overridden to return only the stored description, so the base Exception
            // text is never shown, and a null description gives a null Message.
            get { return _errorMessage; }
        }

        /// <summary>
        /// The <c>NamedPipeException</c> for that instance is initialized with an error description.
        /// </summary>
        /// <remarks>The error description is available with the <c>Message</c> propeperty.</remarks>
        /// <param name="errorMessage">The error description to store for this instance.</param>
        internal NamedPipeException(string errorMessage)
        {
            // The base constructor is not given the description, so only this field carries it.
            _errorMessage = errorMessage;
        }
    }
}
