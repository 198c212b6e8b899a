/*
 * Builds the error dialog in code and fills it from an ErrorMessageData in AssembleMessage.
 * Captions come from the assembly's string resources in the current UI culture, and the
 * description, reason and solution go into one rich text box. The buttons, or the timer when a
 * time out is set, write the inherited _returnValue and close the form. AssembleMessage then shows
 * the form modally or modeless, and ReturnValue reads the result back. The data and the mode are
 * handed on unchanged to the detailed dialog that the Details link opens.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// The normal error dialog: icon, error ID, application and module, the description, reason
    /// and solution, and the message's buttons. The pressed button's result is
    /// <see cref="ReturnValue"/>. A message with a time out closes itself with the default
    /// button's result. Opened from the history, it only has a close button.
    /// </summary>
    public class ErrorMessageSimple : ErrorMessageBase
    {
        /// <summary>
        /// Fixed at construction; decides between one close button and the message's own buttons,
        /// and forces a modal display.
        /// </summary>
        private readonly bool _historyMode;
        private readonly PictureBox _pictureBoxIcon = new PictureBox();
        private readonly Label _labelHeader = new Label();
        private readonly RichTextBox _richTextBoxMessage = new RichTextBox();
        private readonly FlowLayoutPanel _panelButtons = new FlowLayoutPanel();
        private readonly FlowLayoutPanel _panelFunctions = new FlowLayoutPanel();
        /// <summary>
        /// Only created when the message has a time out; both the button clicks and Dispose check
        /// it for null.
        /// </summary>
        private System.Windows.Forms.Timer _timeOutTimer;

        public ErrorMessageSimple(bool history)
        {
            _historyMode = history;
            // The inherited mode is handed on to the detailed dialog opened from Details.
            _currentMode = history ? Mode.History : Mode.Normal;

            Size = new Size(520, 360);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = Color.FromArgb(217, 217, 217);

            _pictureBoxIcon.SizeMode = PictureBoxSizeMode.Zoom;
            _pictureBoxIcon.SetBounds(10, 10, 48, 48);
            _labelHeader.SetBounds(70, 10, 430, 48);
            _richTextBoxMessage.SetBounds(10, 65, 490, 200);
            _richTextBoxMessage.ReadOnly = true;
            _richTextBoxMessage.BackColor = Color.FromArgb(180, 213, 217);
            _panelFunctions.SetBounds(10, 270, 490, 30);
            _panelButtons.SetBounds(10, 300, 490, 30);
            // Right to left, so the first button added sits at the right edge.
            _panelButtons.FlowDirection = FlowDirection.RightToLeft;

            Controls.Add(_pictureBoxIcon);
            Controls.Add(_labelHeader);
            Controls.Add(_richTextBoxMessage);
            Controls.Add(_panelFunctions);
            Controls.Add(_panelButtons);
        }

        public uint ReturnValue
        {
            // Meaningful only after a modal display has returned; for a modeless message it is
            // read while the form is still open.
            get { return _returnValue; }
        }

        /// <summary>
        /// Fills the dialog with the data and shows it; a modal message (and the history view)
        /// returns when the dialog is closed.
        /// </summary>
        protected internal void AssembleMessage(ErrorMessageData dataObject)
        {
            // Nothing is built or shown without data; the exception reaches the caller of Show or
            // ShowSelected.
            if (dataObject == null)
            {
                throw new Exception("The data to display an error message is not present (ErrorMessageData is null). This is an internal software error");
            }
            _errorMessageData = dataObject;

            // The resource base name is the class's namespace followed by ".Resources.Resources",
            // looked up in this assembly.
            string baseName = string.Format("{0}.{1}.{2}", GetType().Namespace, "Resources", "Resources");
            ResourceManager rm = new ResourceManager(baseName, GetType().Assembly);

            Text = string.Format("{0} - {1}", _errorMessageData.Application, _errorMessageData.Module);
            // Three header lines: error ID, application and module, each with its localized
            // caption.
            _labelHeader.Text = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}",
                rm.GetString("ErrorID", Thread.CurrentThread.CurrentUICulture), _errorMessageData.ErrorIDOrNoneText,
                rm.GetString("AppShort", Thread.CurrentThread.CurrentUICulture), _errorMessageData.Application,
                rm.GetString("Module", Thread.CurrentThread.CurrentUICulture), _errorMessageData.Module);
            _pictureBoxIcon.Image = _errorMessageData.Icon;
            // Two forms of the same icon: an image for the picture box and an Icon for the title
            // bar.
            Icon = _errorMessageData.IconAsIcon;

            // Each section is skipped when its text is empty, so an empty reason leaves no caption
            // behind.
            AppendSection(rm.GetString("Description", Thread.CurrentThread.CurrentUICulture), _errorMessageData.Description);
            AppendSection(rm.GetString("Reason", Thread.CurrentThread.CurrentUICulture), _errorMessageData.Reason);
            AppendSection(rm.GetString("PossibleSolution", Thread.CurrentThread.CurrentUICulture), _errorMessageData.Solution);

            AddFunctionButton(rm.GetString("Details", Thread.CurrentThread.CurrentUICulture), Details_Click);
            // The anonymous delegates fit the parameterless methods to the EventHandler that
            // AddFunctionButton expects.
            AddFunctionButton(rm.GetString("CopyToClipboard", Thread.CurrentThread.CurrentUICulture), delegate { CopyTextToClipboard(); });
            AddFunctionButton(rm.GetString("SendMail", Thread.CurrentThread.CurrentUICulture), delegate { SendMailEVOware(); });

            if (_historyMode)
            {
                // DialogResult.None converts to 0; in history mode this is the only button, and it
                // is the default.
                AddButton(rm.GetString("Close", Thread.CurrentThread.CurrentUICulture), Convert.ToUInt32(DialogResult.None), true);
            }
            else
            {
                // The default index is compared with each slot; 0 and 1 both make button 1 the
                // default.
                uint defaultIndex = _errorMessageData.DefaultButtonIndex;
                // added right to left, so the first button ends up leftmost
                AddButton(_errorMessageData.ButtonText5, _errorMessageData.ButtonResult5, defaultIndex == 5);
                AddButton(_errorMessageData.ButtonText4, _errorMessageData.ButtonResult4, defaultIndex == 4);
                AddButton(_errorMessageData.ButtonText3, _errorMessageData.ButtonResult3, defaultIndex == 3);
                AddButton(_errorMessageData.ButtonText2, _errorMessageData.ButtonResult2, defaultIndex == 2);
                AddButton(_errorMessageData.ButtonText1, _errorMessageData.ButtonResult1, defaultIndex <= 1);

                // Zero or less means no time out, so no timer is created.
                if (_errorMessageData.TimeOut > 0)
                {
                    // Worked out once before showing; for example, an index of 3 closes with
                    // ButtonResult3 when the time runs out.
                    uint timeOutResult = DefaultButtonResult(defaultIndex);
                    _timeOutTimer = new System.Windows.Forms.Timer();
                    // The time out is in seconds; for example, 15 gives an interval of 15000 ms.
                    _timeOutTimer.Interval = _errorMessageData.TimeOut * 1000;
                    _timeOutTimer.Tick += delegate
                    {
                        // Stopped first so the tick fires only once, even if Close does not finish
                        // at once.
                        _timeOutTimer.Stop();
                        Log.LogMessage(string.Format("Error message {0} timed out", _errorMessageData.ErrorIDOrNoneText), Log.LogLevel.INFO);
                        _returnValue = timeOutResult;
                        Close();
                    };
                    // Started on Shown, so the countdown runs from the moment the dialog is
                    // visible, not from when it was built.
                    Shown += delegate { _timeOutTimer.Start(); };
                }
            }

            // A null or zero-handle parent gives no owner, so a zero handle is never passed as the
            // form's owner.
            IWin32Window owner = _errorMessageData.ParentWindow != null && _errorMessageData.ParentWindow.Handle != IntPtr.Zero
                ? _errorMessageData.ParentWindow : null;
            // The history view is always modal, whatever the stored message says.
            if (_historyMode || _errorMessageData.ModalMessage)
            {
                ShowDialog(owner);
            }
            else
            {
                // Show returns at once, so ReturnValue is read while the dialog is still open and
                // before any button is pressed.
                Show(owner);
            }
        }

        private uint DefaultButtonResult(uint defaultIndex)
        {
            // Any index other than 2 to 5, such as 0, 1 or 7, gives button 1's result.
            switch (defaultIndex)
            {
                case 2: return _errorMessageData.ButtonResult2;
                case 3: return _errorMessageData.ButtonResult3;
                case 4: return _errorMessageData.ButtonResult4;
                case 5: return _errorMessageData.ButtonResult5;
                default: return _errorMessageData.ButtonResult1;
            }
        }

        private void AppendSection(string caption, string text)
        {
            // Empty or null text adds neither the caption nor the blank lines.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // SelectionFont applies to the text appended next, so only the caption is bold.
            _richTextBoxMessage.SelectionFont = new Font(_richTextBoxMessage.Font, FontStyle.Bold);
            _richTextBoxMessage.AppendText(caption + Environment.NewLine);
            // Reset to the normal font for the section text.
            _richTextBoxMessage.SelectionFont = _richTextBoxMessage.Font;
            // Two line breaks leave a blank line between sections.
            _richTextBoxMessage.AppendText(text + Environment.NewLine + Environment.NewLine);
        }

        private void AddButton(string text, uint result, bool isDefault)
        {
            // Empty text means an unused slot, so no button is created; if it was the default
            // slot, the form has no AcceptButton.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += delegate
            {
                // The timer is stopped so that a late tick cannot overwrite the pressed button's
                // result.
                if (_timeOutTimer != null)
                {
                    _timeOutTimer.Stop();
                }
                _returnValue = result;
                Close();
            };
            _panelButtons.Controls.Add(button);
            if (isDefault)
            {
                // AcceptButton makes Enter press this button, and ActiveControl gives it the focus
                // when the form opens.
                AcceptButton = button;
                ActiveControl = button;
            }
        }

        private void AddFunctionButton(string text, EventHandler click)
        {
            LinkLabel link = new LinkLabel();
            link.Text = text;
            link.AutoSize = true;
            // The link's click is forwarded with this form as the sender.
            link.LinkClicked += delegate { click(this, EventArgs.Empty); };
            _panelFunctions.Controls.Add(link);
        }

        /// <summary>
        /// Shows the message in the detailed (editable) dialog.
        /// </summary>
        private void Details_Click(object sender, EventArgs e)
        {
            // The current mode is given both to the constructor and to CurrentMode before the data
            // is assembled.
            ErrorMessage details = new ErrorMessage(_currentMode);
            details.CurrentMode = _currentMode;
            details.AssembleMessage(_errorMessageData);
            // Modal over this dialog, so it returns when the details window closes.
            details.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer exists only for messages with a time out, so it is disposed only then.
            if (disposing && _timeOutTimer != null)
            {
                _timeOutTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
