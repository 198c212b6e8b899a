using System;
using System.Drawing;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// IErrorMessage interface
    /// </summary>
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.Guid("E5ECBFFD-9408-4598-95A1-244DD1226D05")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IErrorMessage
    {
        /// <summary>Load the helpfile </summary>
        void SetHelpFilePath(string helpFilePath);

        /// <summary>Show error</summary>
        int ShowErrorCustom(
            string errorID,
            string description,
            object[] descriptionParams,
            string applicationName,
            string moduleName,
            string reason,
            object[] reasonParams,
            string solution,
            object[] solutionParams,
            uint helpID,
            string linkLabel1,
            string linkDestination1,
            LinkType linktype1,
            string linkLabel2,
            string linkDestination2,
            LinkType linktype2,
            string icon,
            string button1,
            string button2,
            string button3,
            string button4,
            string button5,
            int defaultButton,
            int timeOut,
            bool mandatoryMessage,
            bool modal,
            IntPtr parentWindow,
            bool requiresSignature);

        /// <summary> Shows error message </summary>
        System.Windows.Forms.DialogResult ShowError(
            string errorID,
            string description,
            object[] descriptionParams,
            string applicationName,
            string moduleName,
            string reason,
            object[] reasonParams,
            string solution,
            object[] solutionParams,
            uint helpID,
            string linkLabel1,
            string linkDestination1,
            LinkType linktype1,
            string linkLabel2,
            string linkDestination2,
            LinkType linktype2,
            string icon,
            MessageBoxButtons buttons,
            MessageBoxDefaultButton defaultButton,
            int timeOut,
            bool mandatoryMessage,            
            bool modal,
            IntPtr parentWindow,
            bool requiresSignature);

        /// <summary>Fills in description, reason and solution for given errorID</summary>
        void GetInformation(
            string errorID,
            object[] descriptionParams,
            object[] reasonParams,
            object[] solutionParams,
            ref string description,
            ref string reason,
            ref string solution,
            ref uint helpID,
            ref string linkLabel1,
            ref string linkDestination1,
            ref LinkType linkType1,
            ref string linkLabel2,
            ref string linkDestination2,
            ref LinkType linkType2,
            ref string icon);
        /// <summary>Display the history in a MessageBox</summary>
        void ShowHistory();

        /// <summary>Sets the system status for the library.</summary>
        void SetSystemStatus(SystemStatus status);

        /// <summary>Format function provided to Scripting</summary>
        string StringFormat(string formatString, object[] parameters);
    }
    /// <summary>Kind of link</summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum LinkType
    {
        /// <summary>Http</summary>
        HTTP,
        /// <summary>helpID</summary>
        HELPID,
        /// <summary>Custom actions</summary>
        CUSTOMACTION,
        /// <summary>No link</summary>
        NOLINK
    }

    /// <summary>
    /// BButton to be shown
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MessageBoxButtons
    {
        /// <summary>AbortRetryIgnore</summary>
        AbortRetryIgnore = 2,
        /// <summary>OK</summary>
        OK = 0,
        /// <summary>OKCancel</summary>
        OKCancel = 1,
        /// <summary>RetryCancel</summary>
        RetryCancel = 5,
        /// <summary>YesNo</summary>
        YesNo = 4,
        /// <summary>YesNoCancel</summary>
        YesNoCancel = 3,
    }

    /// <summary>
    /// Button that shall be default selected
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MessageBoxDefaultButton
    {
        /// <summary>Button1</summary>
        Button1 = 0,
        /// <summary>Button2</summary>
        Button2 = 256,
        /// <summary>Button3</summary>
        Button3 = 512,
    }
}
