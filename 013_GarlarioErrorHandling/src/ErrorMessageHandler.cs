/*
 * Builds the data for an error message and then shows, records or returns it, for .NET and COM
 * callers. ShowErrorCustom takes five free button texts and ShowError takes a MessageBoxButtons
 * set; otherwise the two follow the same path. Each passes its arguments, plus the help file path
 * held in a static field, to ErrorMessageData.GetInstance. It then hands the result to Show, which
 * records it in the history before the dialog opens. GetInformation builds the same data but only
 * copies the resolved texts back into its ref arguments. Both static fields are shared by every
 * instance, so SetHelpFilePath only affects messages built after the call.
 */
using System;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Entry point of the error handling (also for COM clients): builds the message data from the
    /// arguments and the content XML files, records it in the history and shows the error dialog.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ErrorMessageHandler : IErrorMessage
    {
        private static string _helpFilePath = string.Empty;
        private static SystemStatus _systemStatus = SystemStatus.Normal;

        public void SetHelpFilePath(string helpFilePath)
        {
            // Only stored here; each later GetInstance call reads it, and messages built earlier
            // keep their path.
            _helpFilePath = helpFilePath;
        }

        public int ShowErrorCustom(string errorID, string description, object[] descriptionParams, string applicationName, string moduleName,
            string reason, object[] reasonParams, string solution, object[] solutionParams, uint helpID,
            string linkLabel1, string linkDestination1, LinkType linktype1, string linkLabel2, string linkDestination2, LinkType linktype2,
            string icon, string button1, string button2, string button3, string button4, string button5, int defaultButton,
            int timeOut, bool mandatoryMessage, bool modal, IntPtr parentWindow, bool requiresSignature)
        {
            ErrorMessageData data = ErrorMessageData.GetInstance(errorID, description, descriptionParams, applicationName, moduleName,
                reason, reasonParams, solution, solutionParams, helpID, _helpFilePath,
                linkLabel1, linkDestination1, linktype1, linkLabel2, linkDestination2, linktype2,
                icon, button1, button2, button3, button4, button5, defaultButton, timeOut, mandatoryMessage, modal, parentWindow, requiresSignature);
            // The uint result is cast to int for callers of the custom-button variant, who compare
            // it with their own button results.
            return (int)Show(data);
        }

        public System.Windows.Forms.DialogResult ShowError(string errorID, string description, object[] descriptionParams, string applicationName, string moduleName,
            string reason, object[] reasonParams, string solution, object[] solutionParams, uint helpID,
            string linkLabel1, string linkDestination1, LinkType linktype1, string linkLabel2, string linkDestination2, LinkType linktype2,
            string icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton,
            int timeOut, bool mandatoryMessage, bool modal, IntPtr parentWindow, bool requiresSignature)
        {
            // Same as ShowErrorCustom, except that the buttons and default come as
            // MessageBoxButtons and MessageBoxDefaultButton values.
            ErrorMessageData data = ErrorMessageData.GetInstance(errorID, description, descriptionParams, applicationName, moduleName,
                reason, reasonParams, solution, solutionParams, helpID, _helpFilePath,
                linkLabel1, linkDestination1, linktype1, linkLabel2, linkDestination2, linktype2,
                icon, buttons, defaultButton, timeOut, mandatoryMessage, modal, parentWindow, requiresSignature);
            // the buttons of this form return DialogResult values
            return (System.Windows.Forms.DialogResult)Show(data);
        }

        /// <summary>
        /// Records the message in the history, then shows it; returns the pressed button's result
        /// (DialogResult.None for a modeless message).
        /// </summary>
        private static uint Show(ErrorMessageData data)
        {
            // The entry is added before the dialog opens, so a message that times out, or a
            // modeless one, is still in the history.
            ErrorMessageHistoryHandler.AddHistoryEntry(data);
            // false selects normal mode: the message's own buttons and time out are used rather
            // than a single close button.
            ErrorMessageSimple dialog = new ErrorMessageSimple(false);
            dialog.AssembleMessage(data);
            // For a modal message this runs after the dialog has closed, so it holds the pressed
            // button's result.
            return dialog.ReturnValue;
        }

        public void GetInformation(string errorID, object[] descriptionParams, object[] reasonParams, object[] solutionParams,
            ref string description, ref string reason, ref string solution, ref uint helpID,
            ref string linkLabel1, ref string linkDestination1, ref LinkType linkType1,
            ref string linkLabel2, ref string linkDestination2, ref LinkType linkType2, ref string icon)
        {
            // The current values of the ref arguments go in as inputs; application, module,
            // buttons and the modal flag are fixed placeholders, since nothing is shown.
            ErrorMessageData data = ErrorMessageData.GetInstance(errorID, description, descriptionParams, string.Empty, string.Empty,
                reason, reasonParams, solution, solutionParams, helpID, _helpFilePath,
                linkLabel1, linkDestination1, linkType1, linkLabel2, linkDestination2, linkType2,
                icon, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1, 0, false, true, IntPtr.Zero, false);
            description = data.Description;
            reason = data.Reason;
            solution = data.Solution;
            helpID = data.HelpID;
            // The icon is returned as its path or name, not as an image.
            icon = data.IconPathOrName;
            // Link 1 is only overwritten when the data has at least one help label; otherwise the
            // caller's values stay as they were.
            if (data.HelpLabels.Count > 0)
            {
                linkLabel1 = data.HelpLabels[0].Label;
                linkDestination1 = data.HelpLabels[0].Destination;
                linkType1 = data.HelpLabels[0].LinkType;
            }
            // With exactly one help label, link 2 keeps the caller's values.
            if (data.HelpLabels.Count > 1)
            {
                linkLabel2 = data.HelpLabels[1].Label;
                linkDestination2 = data.HelpLabels[1].Destination;
                linkType2 = data.HelpLabels[1].LinkType;
            }
        }

        public void ShowHistory()
        {
            ErrorMessageHistoryHandler.ShowHistory();
        }

        public void SetSystemStatus(SystemStatus status)
        {
            // Kept in a static field, so the status is shared by all instances.
            _systemStatus = status;
        }

        public string StringFormat(string formatString, object[] parameters)
        {
            // For example, "Axis {0} failed" with { 3 } gives "Axis 3 failed"; a placeholder index
            // beyond the array length makes string.Format throw a FormatException.
            return string.Format(formatString, parameters);
        }
    }
}
