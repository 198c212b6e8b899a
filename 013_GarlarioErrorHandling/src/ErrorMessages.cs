namespace Garlario.ErrorHandling
{
    #region Enums

    /// <summary>
    /// Enumerator for the builtin icons for the error messages
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum BuiltInIcons
    {
        /// <summary>
        /// Error icon
        /// </summary>
        ERROR,
        /// <summary>
        /// Information icon
        /// </summary>
        INFO,
        /// <summary>
        /// Warning icon
        /// </summary>
        WARNING,
        /// <summary>
        /// Question icon
        /// </summary>
        QUESTION
    }

    /// <summary>
    /// Specifies identifiers to indicate the return value of a dialog box.
    /// This is a alternative to the standard use of the .NET Framework 
    /// System.Windows.Forms.DialogResult. This enumerator is just for
    /// easier programming cross platform
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum DialogResult
    {
        /// <summary>
        /// Nothing is returned from the dialog box. This means that the modal 
        /// dialog continues running.
        /// </summary>
        None,

        /// <summary>
        /// The dialog box return value is OK (usually sent from a button labeled OK).
        /// </summary>
        OK,

        /// <summary>
        /// The dialog box return value is Cancel (usually sent from a button 
        /// labeled Cancel).
        /// </summary>
        Cancel,

        /// <summary>
        /// The dialog box return value is Abort (usually sent from a button labeled Abort).
        /// </summary>
        Abort,

        /// <summary>
        /// The dialog box return value is Retry (usually sent from a button labeled Retry).
        /// </summary>
        Retry,

        /// <summary>
        /// The dialog box return value is Ignore (usually sent from a button labeled Ignore).
        /// </summary>
        Ignore,

        /// <summary>
        /// The dialog box return value is Yes (usually sent from a button labeled Yes).
        /// </summary>
        Yes,

        /// <summary>
        /// The dialog box return value is No (usually sent from a button labeled No).
        /// </summary>
        No
    }
    #endregion
}
