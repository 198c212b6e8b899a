/*
 * Shows an error in a resizable tool window: the public constructors chain into one that fills a
 * bold header, a scrollable multiline error text, an explanation label and an optional reaction
 * label, titles the window with the product name and error id, and picks a system icon from a
 * MessageBoxIcon. The private constructor runs first, so the controls exist before any of them is
 * filled in.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui
{
    public class ErrorDialog : Form
    {
        private PictureBox uiPictureBox;
        private Label uiLabelHeader;
        private Label uiLabelExplanation;
        private TextBox uiTextBoxMessage;
        private Label uiLabelReaction;
        private Button uiButtonDismiss;
        private Container components;

        private ErrorDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to the error icon, no word wrap and an empty explanation and reaction, so the
        /// reaction label stays hidden.
        /// </summary>
        public ErrorDialog(ulong errorId, string header, string errorText) : this(errorId, header, errorText, false, MessageBoxIcon.Hand, "", "")
        {
        }

        public ErrorDialog(ulong errorId, string header, string errorText, MessageBoxIcon icon, string explanation, string reaction) : this(errorId, header, errorText, false, icon, explanation, reaction)
        {
        }

        public ErrorDialog(ulong errorId, string header, string errorText, bool useWordWrap, MessageBoxIcon icon, string explanation, string reaction) : this()
        {
            // For example, error id 42 gives the title "<product name>: Error 42".
            Text = Application.ProductName + ": Error " + errorId;

            uiLabelHeader.Text = header;
            uiTextBoxMessage.Text = errorText;
            uiTextBoxMessage.WordWrap = useWordWrap;

            // Error and Stop share Hand's value, Warning shares Exclamation's and Information
            // shares Asterisk's, so they hit those cases; None leaves the picture box empty.
            switch (icon)
            {
                case MessageBoxIcon.Asterisk:
                    uiPictureBox.Image = SystemIcons.Asterisk.ToBitmap();
                    break;
                case MessageBoxIcon.Hand:
                    uiPictureBox.Image = SystemIcons.Error.ToBitmap();
                    break;
                case MessageBoxIcon.Question:
                    uiPictureBox.Image = SystemIcons.Question.ToBitmap();
                    break;
                case MessageBoxIcon.Exclamation:
                    uiPictureBox.Image = SystemIcons.Warning.ToBitmap();
                    break;
                case MessageBoxIcon.None:
                    break;
            }

            uiLabelExplanation.Text = explanation;
            // The label starts hidden, so a null or empty reaction keeps it hidden.
            if (reaction != null && reaction.Length > 0)
            {
                uiLabelReaction.Text = reaction;
                uiLabelReaction.Visible = true;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            uiPictureBox = new PictureBox();
            uiLabelHeader = new Label();
            uiLabelExplanation = new Label();
            uiTextBoxMessage = new TextBox();
            uiLabelReaction = new Label();
            uiButtonDismiss = new Button();
            SuspendLayout();
            // 
            // uiPictureBox
            // 
            uiPictureBox.Location = new Point(8, 7);
            uiPictureBox.Name = "uiPictureBox";
            uiPictureBox.Size = new Size(56, 48);
            uiPictureBox.TabIndex = 0;
            uiPictureBox.TabStop = false;
            // 
            // uiLabelHeader
            // 
            uiLabelHeader.Anchor = (AnchorStyles.Left | AnchorStyles.Right) | AnchorStyles.Top;
            uiLabelHeader.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            uiLabelHeader.Location = new Point(72, 20);
            uiLabelHeader.Name = "uiLabelHeader";
            uiLabelHeader.Size = new Size(430, 16);
            uiLabelHeader.TabIndex = 1;
            uiLabelHeader.Text = "Header";
            // 
            // uiLabelExplanation
            // 
            uiLabelExplanation.Anchor = (AnchorStyles.Left | AnchorStyles.Right) | AnchorStyles.Top;
            uiLabelExplanation.Location = new Point(8, 64);
            uiLabelExplanation.Name = "uiLabelExplanation";
            uiLabelExplanation.Size = new Size(494, 40);
            uiLabelExplanation.TabIndex = 2;
            uiLabelExplanation.Text = "Explanation:";
            // 
            // uiTextBoxMessage
            // 
            uiTextBoxMessage.Anchor = (((AnchorStyles.Left | AnchorStyles.Right) | AnchorStyles.Top) | AnchorStyles.Bottom);
            uiTextBoxMessage.Location = new Point(8, 112);
            uiTextBoxMessage.Multiline = true;
            uiTextBoxMessage.Name = "uiTextBoxMessage";
            uiTextBoxMessage.ScrollBars = ScrollBars.Both;
            uiTextBoxMessage.Size = new Size(494, 120);
            uiTextBoxMessage.TabIndex = 1;
            uiTextBoxMessage.Text = "textBox1";
            uiTextBoxMessage.WordWrap = false;
            // 
            // uiLabelReaction
            // 
            uiLabelReaction.Anchor = (AnchorStyles.Left | AnchorStyles.Right) | AnchorStyles.Bottom;
            uiLabelReaction.Location = new Point(12, 240);
            uiLabelReaction.Name = "uiLabelReaction";
            uiLabelReaction.Size = new Size(494, 28);
            uiLabelReaction.TabIndex = 4;
            uiLabelReaction.Text = "Reaction";
            uiLabelReaction.Visible = false;
            // 
            // uiButtonDismiss
            // 
            uiButtonDismiss.Anchor = AnchorStyles.Bottom;
            uiButtonDismiss.FlatStyle = FlatStyle.System;
            uiButtonDismiss.Location = new Point(215, 274);
            uiButtonDismiss.Name = "uiButtonDismiss";
            uiButtonDismiss.Size = new Size(100, 24);
            uiButtonDismiss.TabIndex = 0;
            uiButtonDismiss.Text = "OK";
            uiButtonDismiss.Click += new EventHandler(uiButtonDismiss_Click);
            // 
            // ErrorDialog
            // 
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(512, 302);
            Controls.Add(uiButtonDismiss);
            Controls.Add(uiLabelReaction);
            Controls.Add(uiTextBoxMessage);
            Controls.Add(uiLabelExplanation);
            Controls.Add(uiLabelHeader);
            Controls.Add(uiPictureBox);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimumSize = new Size(418, 296);
            Name = "ErrorDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "ErrorDialog";
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// The button only closes the form; it sets no DialogResult.
        /// </summary>
        private void uiButtonDismiss_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
