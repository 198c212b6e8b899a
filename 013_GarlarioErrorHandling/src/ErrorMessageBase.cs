using System;
using System.Configuration;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using Garlario.ErrorHandling.MailHandling;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Base of the error dialogs: holds the shown message data, the pressed button's result and
    /// the dialog mode, and offers copying and mailing the message.
    /// </summary>
    public class ErrorMessageBase : Form
    {
        /// <summary>Registry key of the EVOware installation.</summary>
        private const string EVOWARE_REGISTRY_KEY = @"SOFTWARE\Garlario\EVOware";

        /// <summary>Value under the EVOware key holding the mail address given at registration.</summary>
        private const string EVOWARE_REGISTRATION_MAIL_VALUE = "RegistrationMailAddress";

        protected ErrorMessageData _errorMessageData;

        protected uint _returnValue = (uint)Garlario.ErrorHandling.DialogResult.None;

        protected Mode _currentMode = Mode.Normal;

        /// <summary>
        /// The pressed button's result as the error handling's DialogResult.
        /// </summary>
        public new DialogResult DialogResult
        {
            get { return (DialogResult)_returnValue; }
        }

        public Mode CurrentMode
        {
            get { return _currentMode; }
            set { _currentMode = value; }
        }

        /// <summary>
        /// Puts the message text on the clipboard.
        /// </summary>
        protected void CopyTextToClipboard()
        {
            Clipboard.SetText(_errorMessageData.ToString());
        }

        /// <summary>
        /// Opens the mail window, filled with the message, to send it with the EVOware mail settings.
        /// </summary>
        protected void SendMailEVOware()
        {
            EVOwareMailWindow mailWindow = new EVOwareMailWindow();
            mailWindow.PassData(_errorMessageData);
            mailWindow.ShowDialog(this);
        }

        /// <summary>
        /// Hands the message to the standard mail program of the machine.
        /// </summary>
        protected void SendMailStandard()
        {
            string to = ConfigurationManager.AppSettings["ErrorMailAddress"];
            if (to == null)
            {
                to = GetEVOwareRegistrationMailAddress();
            }
            string subject = string.Format("{0} Error {1} ({2})", _errorMessageData.Application, _errorMessageData.ErrorID, _errorMessageData.Description);
            string mailTo = string.Format("mailto:{0}?subject={1}&body={2}", to,
                Uri.EscapeDataString(subject), Uri.EscapeDataString(_errorMessageData.ToString()));
            try
            {
                Process.Start(mailTo);
            }
            catch (Exception ex)
            {
                Log.LogMessage("Error starting the standard mail program: " + ex.Message, Log.LogLevel.ERROR);
            }
        }

        /// <summary>
        /// Returns the mail address EVOware was registered with, or an empty string.
        /// </summary>
        protected string GetEVOwareRegistrationMailAddress()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EVOWARE_REGISTRY_KEY))
            {
                if (key == null)
                {
                    return string.Empty;
                }
                object value = key.GetValue(EVOWARE_REGISTRATION_MAIL_VALUE);
                return value == null ? string.Empty : value.ToString();
            }
        }
    }
}
