namespace Garlario.ErrorHandling
{
    /// <summary>
    /// How an error dialog is shown: editable, as a normal message, or from the history.
    /// </summary>
    public enum Mode
    {
        Edit,
        Normal,
        History
    }
}
