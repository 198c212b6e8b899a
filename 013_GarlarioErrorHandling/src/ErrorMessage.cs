using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Collections.Generic;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// This error message window covers 3 usecases. Its is used for display an error message,
    /// show error message history and for editing messages. All three modes are always available
    /// for Garlario messages and depending on the implementation can be available for all messages. 
    /// </summary>
    public class ErrorMessage : ErrorMessageBase
    {
        #region Member

        #region Attributes

        /// <summary>
        /// Stores the mode which the message was showned with when it gots closed by pressing
        /// the back button (=small screen)
        /// </summary>
        private Mode _savedMode;

        /// <summary>
        /// Used for a proport. resizing
        /// </summary>
        private float _descriptionPanelHeightPercentage;

        /// <summary>
        /// Used for a proport. resizing
        /// </summary>
        private float _reasonPanelHeightPercentage;

        /// <summary>
        /// Used for a proport. resizing
        /// </summary>
        private float _solutionPanelHeightPercentage;

        /// <summary>
        /// Used for a proport. resizing
        /// </summary>
        private bool _heightPercentagesInitialized;

        /// <summary>
        /// This variable is used for a propor. resize of the corresponding fields. At constructor no
        /// _heightPercentagesInitialized exists for coumputing the default when the message has garlario data.
        /// </summary>
        private float _descriptionPanelDefaultHeightPercentage;

        /// <summary>
        /// This variable is used for a propor. resize of the corresponding fields. At constructor no
        /// _heightPercentagesInitialized exists for coumputing the default when the message has garlario data.
        /// </summary>
        private float _reasonPanelDefaultHeightPercentage;

        /// <summary>
        /// This variable is used for a propor. resize of the corresponding fields. At constructor no
        /// _heightPercentagesInitialized exists for coumputing the default when the message has garlario data.
        /// </summary>
        private float _solutionPanelDefaultHeightPercentage;

        /// <summary>
        /// Flag to know if the user has been validated for messages requiring a signature.
        /// </summary>
        private bool _userValidated = false;

        /// <summary>
        /// Flag to know that the user has saved the message
        /// </summary>
        private bool _commitedChanges = false;

        /// <summary>
        /// Flag to know if the check box auto resize has been changed by the user
        /// </summary>
        private bool _checkAutoResizeChanged;

        #endregion

        #region Control

        /// <summary>
        /// Container for components
        /// </summary>
        private IContainer components;
        
        /// <summary>
        /// Panel for the description
        /// </summary>
        private Panel panelDescription;

        /// <summary>
        /// Panel for the label
        /// </summary>
        private Panel panelTop;

        /// <summary>
        /// Panel for the reason
        /// </summary>
        private Panel panelReason;

        /// <summary>
        /// Panel for the buttons at the bottom
        /// </summary>
        private Panel panelBottom;

        /// <summary>
        /// Tool tip for buttons
        /// </summary>
        private ToolTip toolTip1;

        /// <summary>
        /// Icon of the message
        /// </summary>
        protected PictureBox pictureBox1;

        /// <summary>
        /// Label for error id label
        /// </summary>
        protected Label lblErrorIDLabel;

        /// <summary>
        /// Label for error id
        /// </summary>
        protected Label lblErrorID;

        /// <summary>
        /// Label for application
        /// </summary>
        protected Label lblApplication;

        /// <summary>
        /// Label for application name
        /// </summary>
        protected Label lblApplicationNameLabel;

        /// <summary>
        /// Label for module name
        /// </summary>
        protected Label lblModuleNameLabel;

        /// <summary>
        /// Label for module
        /// </summary>
        protected Label lblModuleName;

        /// <summary>
        /// Label for description
        /// </summary>
        protected Label lblDescriptionLabel;

        /// <summary>
        /// Label for reason
        /// </summary>
        protected Label labelReasonLabel;

        /// <summary>
        /// Label for possible solution
        /// </summary>
        protected Label lblSolutionLabel;

        /// <summary>
        /// Panel for the fields (errorid, module, description, reason, solution...)
        /// </summary>
        private Panel panelRightSide;

        /// <summary>
        /// Panel for the solution
        /// </summary>
        private Panel panelSolution;

        /// <summary>
        /// Splitter for positioning the reason panel
        /// </summary>
        private Splitter splitterReasonSolution; 

        /// <summary>
        /// Splitter for positioning the reason panel
        /// </summary>
        private Splitter splitterDescriptionReason; 

        /// <summary>
        /// Panel which contains the header line
        /// </summary>
        private Panel panelDecriptionHeaderLine;

        /// <summary>
        /// Panel which contains the header line
        /// </summary>
        private Panel panelReasonHeaderLine; 

        /// <summary>
        /// Panel which contains the header line
        /// </summary>
        private Panel panelSolutionHeaderLine;

        /// <summary>
        /// Container panel. Neccessary because the long text boxes
        /// need an extra line space
        /// </summary>
        private Panel panelDescriptionRTFContainer;

        /// <summary>
        /// Rich text box for description
        /// </summary>
        protected RichTextBox richTextBoxDescription;

        /// <summary>
        /// Container panel. Neccessary because the long text boxes
        /// need an extra line space
        /// </summary>
        private Panel panelReasonRTFContainer;

        /// <summary>
        /// Rich text box for reason
        /// </summary>
        protected RichTextBox richTextBoxReason;

        /// <summary>
        /// Container panel. Neccessary because the long text boxes
        /// need an extra line space
        /// </summary>
        private Panel panelSolutionRTFContainer;

        /// <summary>
        /// Rich text box for solution
        /// </summary>
        protected RichTextBox richTextBoxSolution;

        /// <summary>
        /// Simply a white line
        /// </summary>
        private Panel panelWhiteLine;

        /// <summary>
        /// Output property, used by the static access function to provide
        /// the return information which button has been pressed.
        /// </summary>
        [Browsable(false)]
        public uint ReturnValue
        {
            get
            {
                return _returnValue;
            }
        }

        public bool CommitedChanges
        {
            get
            {
                return this._commitedChanges;
            }
        }

        private Color _ColorRTFDisplay = Color.FromArgb(180, 213, 217);
        private Color _ColorRTFEdit = Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Save button
        /// </summary>
        private Button buttonSave;

        /// <summary>
        /// Cancel button
        /// </summary>
        private Button buttonCancel;

        /// <summary>
        /// Restore button
        /// </summary>
        private Button buttonRestore;

        /// <summary>
        /// Holds the localized text of the close button
        /// </summary>
        private Label labelCloseButtonText;

        /// <summary>
        /// Holds the localized text of the cancel button
        /// </summary>
        private Label labelCancelButtonText; 
        #endregion

        private int _3fieldHeight = 475;
        private int _2fieldHeight = 355;
        private int _1fieldHeight = 275;

        [Description("Sets the maximum height when 3 fields are filled")]
        [Browsable(true)]
        public int Max3FieldHeight
        {
            get { return _3fieldHeight; }
            set { _3fieldHeight = value; }
        }

        [Description("Sets the maximum height when 2 fields are filled")]
        [Browsable(true)]
        public int Max2FieldHeight 
        {
            get { return _2fieldHeight; }
            set { _2fieldHeight = value; }
        }

        [Description("Sets the maximum height when 1 field is filled")]
        [Browsable(true)]
        public int Max1FieldHeight
        {
            get { return _1fieldHeight; }
            set { _1fieldHeight = value; }
        }

        /// <summary>
        /// Disables the close button of the window
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // Class style 0x200 is the Win32 CS_NOCLOSE flag. It greys out the window's close
                // command, so the dialog can only be left through its own buttons.
                createParams.ClassStyle |= 0x200;
                return createParams;
            }
        }

        /// <summary>
        /// The check box used to manage the auto resizing of the popup message
        /// </summary>
        private CheckBox checkBoxAutoResize;

        #endregion

        #region Constructor

        #region ErrorMessage

        /// <summary>
        /// Constructor for saveModeForSmallScreen (the mode used for the constructor
        /// is the saved mode). 
        /// </summary>
        public ErrorMessage(Mode savedModeForSmallScreen)
        {
            InitializeComponent();

            _savedMode = savedModeForSmallScreen;

            // These handlers copy every text change back into _errorMessageData. _errorMessageData
            // must therefore be set before any box text changes, which AssembleMessage does before
            // it fills the boxes.
            richTextBoxDescription.TextChanged += new EventHandler(richTextBoxDescription_TextChanged);
            richTextBoxReason.TextChanged += new EventHandler(richTextBoxReason_TextChanged);
            richTextBoxSolution.TextChanged += new EventHandler(richTextBoxSolution_TextChanged);

            // The value is read only so that a bad GarlarioXMLPath throws while the dialog is being
            // constructed, not later.
            string garlarioXmlPath = XMLFilePathHandler.GarlarioXMLPath; // Used for checking GarlarioXMLPath. Raising Exception here is a kind of fail-fast

            // Each rich text box passes its back colour on to its container panel, so the extra
            // line space around the text gets the same colour. This cast needs every box to sit
            // directly inside a Panel.
            richTextBoxDescription.BackColorChanged += new EventHandler(richTextBox_BackColorChanged);
            richTextBoxReason.BackColorChanged += new EventHandler(richTextBox_BackColorChanged);
            richTextBoxSolution.BackColorChanged += new EventHandler(richTextBox_BackColorChanged);

            // Background color of the form
            BackColor = Color.FromArgb(217,217,217);

            // Default color 
            richTextBoxDescription.BackColor = this._ColorRTFDisplay;
            richTextBoxReason.BackColor = this._ColorRTFDisplay;
            richTextBoxSolution.BackColor = this._ColorRTFDisplay;

            // Important, not accessible from the dialogue editor
            int ownHeight = 0;
            ownHeight += panelDescription.Height;
            ownHeight += panelReason.Height;
            ownHeight += panelSolution.Height;
            ownHeight += splitterDescriptionReason.Height;
            ownHeight += splitterReasonSolution.Height;

            // These are the default shares of the designer heights. For example, with panels of
            // 100, 100 and 100 and two splitters of 3, the total is 306 and each panel gets 100 /
            // 306 * 100, about 32.7 percent. They are used when a visible panel has no height yet.
            _descriptionPanelDefaultHeightPercentage = Convert.ToSingle(panelDescription.Height) / Convert.ToSingle(ownHeight) * 100;
            _reasonPanelDefaultHeightPercentage = Convert.ToSingle(panelReason.Height) / Convert.ToSingle(ownHeight) * 100;
            _solutionPanelDefaultHeightPercentage = Convert.ToSingle(panelSolution.Height) / Convert.ToSingle(ownHeight) * 100;

            panelRightSide.BackColor = this._ColorRTFDisplay;

            // A new dialog starts in Edit mode. So until SetDynamicHeight runs in another mode,
            // all three panels are shown even when their text is empty.
            _currentMode = Mode.Edit;
            _commitedChanges = false;
        }

        /// <summary>
        /// Sets also the parent panels background color
        /// </summary>
        private void richTextBox_BackColorChanged(object sender, EventArgs e)
        {
           RichTextBox box = (RichTextBox)sender;
           Panel parent = (Panel)box.Parent;
           parent.BackColor = box.BackColor;
        }

        #endregion

        #endregion

        #region Methods

        #region public ErrorMessageResult AssembleMessage

        /// <summary>
        /// Assembles the message with the data given by the parameter. The caller is responsible
        /// to profile the data.
        /// </summary>
        /// <param name="dataObject">The message data</param>
        protected internal void AssembleMessage(ErrorMessageData dataObject)
        {
            if (dataObject == null)
            {
                throw new Exception("The data to display an error message is not present (ErrorMessageData is null). This is an internal software error");
            }

            // The reference is stored before the boxes are filled, because the TextChanged
            // handlers write into it.
            _errorMessageData = dataObject;

            // Get language strings
            string baseName = string.Format("{0}.{1}.{2}", GetType().Namespace, "Resources", "Resources");
            ResourceManager rm = new ResourceManager(baseName, GetType().Assembly);
            rm.GetString("Help", Thread.CurrentThread.CurrentUICulture);
            string textDescription = rm.GetString("Description", Thread.CurrentThread.CurrentUICulture);
            string textReason = rm.GetString("Reason", Thread.CurrentThread.CurrentUICulture);
            string textSolution = rm.GetString("PossibleSolution", Thread.CurrentThread.CurrentUICulture);
            string textRestore = rm.GetString("Restore", Thread.CurrentThread.CurrentUICulture);
            string textSave = rm.GetString("Save", Thread.CurrentThread.CurrentUICulture);
            string textCancel = rm.GetString("Cancel", Thread.CurrentThread.CurrentUICulture);
            string textAutoResize = rm.GetString("ResizeAutomatically", Thread.CurrentThread.CurrentUICulture);
            string textCloseButtonText = rm.GetString("Close", Thread.CurrentThread.CurrentUICulture);
            string textEditMode = rm.GetString("CaptionEdit", Thread.CurrentThread.CurrentUICulture);
            string textModule = rm.GetString("Module", Thread.CurrentThread.CurrentUICulture);
            string textErrorID = rm.GetString("ErrorID", Thread.CurrentThread.CurrentUICulture);
            string textApp = rm.GetString("AppShort", Thread.CurrentThread.CurrentUICulture);

            // Set to the window
            lblErrorIDLabel.Text = textErrorID + ":"; // reason label already has :
            lblModuleNameLabel.Text = textModule + ":"; // reason label already has :
            lblApplicationNameLabel.Text = textApp + ":"; // reason label already has :
            
            // Captions, buttons and tool tips
            this.Text = textEditMode;
            this.lblDescriptionLabel.Text = textDescription;
            this.labelReasonLabel.Text = textReason;
            this.lblSolutionLabel.Text = textSolution;

            labelCancelButtonText.Text = textCancel;
            labelCloseButtonText.Text = textCloseButtonText;
            checkBoxAutoResize.Text = textAutoResize;
            buttonRestore.Text = textRestore;
            buttonSave.Text = textSave;

            try
            {
                // Fill controls with garlario data
                lblErrorID.Text = _errorMessageData.ErrorIDOrNoneText;
                lblApplication.Text = _errorMessageData.Application;
                lblModuleName.Text = _errorMessageData.Module;
                richTextBoxDescription.Text = _errorMessageData.Description;
                // Plain text is set first, and RTF replaces it only when RTF is non-empty. A
                // message without RTF still shows its plain text.
                if (_errorMessageData.DescriptionRTF != null && _errorMessageData.DescriptionRTF != string.Empty)
                {
                    richTextBoxDescription.Rtf = _errorMessageData.DescriptionRTF;
                }

                richTextBoxReason.Text = _errorMessageData.Reason;
                if (_errorMessageData.ReasonRTF != null && _errorMessageData.ReasonRTF != string.Empty)
                {
                    richTextBoxReason.Rtf = _errorMessageData.ReasonRTF;
                }

                richTextBoxSolution.Text = _errorMessageData.Solution;
                if (_errorMessageData.SolutionRTF != null && _errorMessageData.SolutionRTF != string.Empty)
                {
                    richTextBoxSolution.Rtf = _errorMessageData.SolutionRTF;
                }

                pictureBox1.Image = _errorMessageData.Icon;
                Icon = _errorMessageData.IconAsIcon;
                // SetDynamicHeight and EvaluateButtons depend on the box texts, so they must run
                // after the boxes are filled.
                SetDynamicHeight();
                EvaluateButtons();
                
                Log.LogMessage(string.Format("ErrorID: {0}, Description: {1}", dataObject.ErrorIDOrNoneText, dataObject.Description), Log.LogLevel.INFO);

                
                // The rich text boxes get modified when we set RTF or plain text above. Reset flag here.
                richTextBoxDescription.Modified = false;
                richTextBoxReason.Modified = false;
                richTextBoxSolution.Modified = false;

                // Checked is set before the CheckedChanged handler is attached below, so loading
                // the stored value does not count as a user change.
                checkBoxAutoResize.Checked = _errorMessageData.AllowAutoResize;
            }
            catch (Exception e)
            {
                Log.LogMessage("An error occured when setting up Error window: " + e.Message, Log.LogLevel.ERROR);
            }

            // Resetting _returnValue to None here means FormClosing cancels every close until some
            // code sets another value.
            _returnValue = Convert.ToUInt32(DialogResult.None);

            // Attach event handlers
            checkBoxAutoResize.CheckedChanged += new EventHandler(checkBoxAutoResize_CheckedChanged);
        }

        #endregion

        /// <summary>
        /// In Edit mode changes in the controls content should be saved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void richTextBoxSolution_TextChanged(object sender, EventArgs e)
        {
            // This also runs while AssembleMessage loads text. The data object then holds the RTF
            // that the box produced, not only the RTF it was given.
            _errorMessageData.SolutionRTF = richTextBoxSolution.Rtf;
            _errorMessageData.Solution = richTextBoxSolution.Text;
        }

        /// <summary>
        /// In Edit mode changes in the controls content should be saved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void richTextBoxReason_TextChanged(object sender, EventArgs e)
        {
            _errorMessageData.ReasonRTF = richTextBoxReason.Rtf;
            _errorMessageData.Reason = richTextBoxReason.Text;
        }

        /// <summary>
        /// In Edit mode changes in the controls content should be saved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void richTextBoxDescription_TextChanged(object sender, EventArgs e)
        {
            _errorMessageData.DescriptionRTF = richTextBoxDescription.Rtf;
            _errorMessageData.Description = richTextBoxDescription.Text;
        }

        /// <summary>
        /// Rearranges the height for the fields. Important, the assembling must be done
        /// before.
        /// </summary>
        private void SetDynamicHeight()
        {
            List<Panel> visiblePanels = new List<Panel>(3);
            List<Panel> nonvisiblePanels = new List<Panel>(3);
            
            // In Edit mode every panel stays visible, even when its text is empty, so the user can
            // fill it in. In other modes empty panels are hidden.
            if (richTextBoxDescription.Text == string.Empty && this.CurrentMode != Mode.Edit)
            {
                nonvisiblePanels.Add(this.panelDescription);
            }
            else
            {
                visiblePanels.Add(this.panelDescription);
            }

            if (richTextBoxReason.Text == string.Empty && this.CurrentMode != Mode.Edit)
            {
                nonvisiblePanels.Add(this.panelReason);
            }
            else
            {
                visiblePanels.Add(this.panelReason);
            }

            if (richTextBoxSolution.Text == string.Empty && this.CurrentMode != Mode.Edit)
            {
                nonvisiblePanels.Add(this.panelSolution);
            }
            else
            {
                visiblePanels.Add(this.panelSolution);
            }

            // Both splitters are hidden first. The loop below shows only those that end up between
            // two visible text panels.
            this.splitterDescriptionReason.Visible = false;
            this.splitterReasonSolution.Visible = false;

            foreach (Panel panel in nonvisiblePanels)
            {
                panel.Visible = false;
            }

            foreach (Panel panel in visiblePanels)
            {
                // BringToFront moves each visible panel to index 0 of panelRightSide.Controls.
                // After the loop the panels are in the order solution, reason, description,
                // starting from index 0.
                panel.BringToFront();
                panel.Visible = true;
            }

            // Distribute space
            int count = 0;
            Splitter splitter = null;
            // The loop looks at neighbouring pairs (i, i + 1). The check below stops it at the
            // last control, so i + 1 never runs past the collection.
            for (int i = 0; i < panelRightSide.Controls.Count; i++)
            {
                if (panelRightSide.Controls.Count <= i + 1)
                {
                    break;
                }

                splitter = null;
                Control first = panelRightSide.Controls[i];
                Control second = panelRightSide.Controls[i + 1];
                if (first is Panel)
                {
                    if (first.Name == panelDescription.Name ||
                        first.Name == panelReason.Name ||
                        first.Name == panelSolution.Name)
                    {
                        if (second is Panel)
                        {
                            if (second.Name == panelDescription.Name ||
                                second.Name == panelReason.Name ||
                                second.Name == panelSolution.Name)
                            {
                                count++;
                                // The first adjacent pair of text panels gets
                                // splitterReasonSolution and the second gets
                                // splitterDescriptionReason. With only two splitters, a third pair
                                // gets none.
                                if (count == 1)
                                {
                                    splitter = this.splitterReasonSolution;
                                }

                                if (count == 2)
                                {
                                    splitter = this.splitterDescriptionReason;
                                }

                                if (splitter != null)
                                {
                                    // Putting the splitter at index i + 1 places it between the
                                    // two panels in the docking order. The next pass of the loop
                                    // then sees the splitter as its first control and skips that
                                    // pair.
                                    panelRightSide.Controls.SetChildIndex(splitter, i + 1);
                                    splitter.Visible = true;
                                }
                            }
                        }
                    }
                }
            }

            // The percentages are taken from the new layout. Later resizes then keep the
            // proportions of the panels that are now visible.
            CalculateHeightPercentages();
        }

        /// <summary>
        /// Calculates how many percent the height of the three fields has.
        /// The value is written into the member variables
        /// </summary>
        private void CalculateHeightPercentages()
        {
            // First. Add all visible heights for default. This is because to correct
            // calculation and initialize call on the right side
            int visibleHeightCount = 0;
            if (panelDescription.Visible)
            {
                visibleHeightCount += panelDescription.Height;
            }

            if (panelReason.Visible)
            {
                visibleHeightCount += panelReason.Height;
            }

            if (panelSolution.Visible)
            {
                visibleHeightCount += panelSolution.Height;
            }

            if (splitterDescriptionReason.Visible)
            {
                visibleHeightCount += splitterDescriptionReason.Height;
            }

            if (splitterReasonSolution.Visible)
            {
                visibleHeightCount += splitterReasonSolution.Height;
            }

            // Second. Set relative height
            _descriptionPanelHeightPercentage = 0;
            // If any visible panel has a height below 1, the measured shares are not used. The
            // constructor defaults are taken instead, and the layout is applied again straight
            // away.
            bool heightNull = false;
            if (panelDescription.Visible)
            {
                if (panelDescription.Height < 1)
                {
                    heightNull = true;
                }
                else
                {
                    // For example, description 150 out of a visible total of 306 gives about 49
                    // percent.
                    _descriptionPanelHeightPercentage = Convert.ToSingle(panelDescription.Height) / Convert.ToSingle(visibleHeightCount) * 100;
                }

                // The flag is set only when at least one text panel is visible. Until then
                // ErrorMessage_Resize does nothing.
                _heightPercentagesInitialized = true;
            }
            
            _reasonPanelHeightPercentage = 0;
            if (panelReason.Visible)
            {
                if (panelReason.Height < 1)
                {
                    heightNull = true;
                }
                else
                {
                    _reasonPanelHeightPercentage = Convert.ToSingle(panelReason.Height) / Convert.ToSingle(visibleHeightCount) * 100;
                }

                _heightPercentagesInitialized = true;
            }

            _solutionPanelHeightPercentage = 0;
            if (panelSolution.Visible)
            {
                if (panelSolution.Height < 1)
                {
                    heightNull = true;
                }
                else
                {
                    _solutionPanelHeightPercentage = Convert.ToSingle(panelSolution.Height) / Convert.ToSingle(visibleHeightCount) * 100;
                }

                _heightPercentagesInitialized = true;
            }

            if (heightNull)
            {
                _descriptionPanelHeightPercentage = _descriptionPanelDefaultHeightPercentage;
                _reasonPanelHeightPercentage = _reasonPanelDefaultHeightPercentage;
                _solutionPanelHeightPercentage = _solutionPanelDefaultHeightPercentage;
                // The handler is called directly to apply the default shares. It does not use
                // sender or the event arguments.
                ErrorMessage_Resize(this, null);
            }
        }

        /// <summary>
        /// Enables/disables the buttons depending on the current edit mode and the state of the form.
        /// </summary>
        private void EvaluateButtons()
        {
            // Restore
            this.buttonRestore.Enabled = true;
            switch (_currentMode)
            {
                case Mode.Edit:
                    // Save is enabled only when a box or the auto resize option has changed. The
                    // cancel button then reads Cancel instead of Close.
                    if (richTextBoxDescription.Modified || richTextBoxReason.Modified || 
                        richTextBoxSolution.Modified || _checkAutoResizeChanged)
                    {
                        buttonSave.Enabled = true;
                        buttonCancel.Text = labelCancelButtonText.Text;
                    }
                    else
                    {
                        buttonSave.Enabled = false;
                        buttonCancel.Text = labelCloseButtonText.Text;
                    }

                    // The description is always read-only in Edit mode. Only the reason and
                    // solution get the white edit colour and can be typed into.
                    richTextBoxDescription.BackColor = this._ColorRTFDisplay;
                    richTextBoxReason.BackColor = this._ColorRTFEdit;
                    richTextBoxSolution.BackColor = this._ColorRTFEdit;
                    richTextBoxDescription.ReadOnly = true;
                    richTextBoxReason.ReadOnly = false;
                    richTextBoxSolution.ReadOnly = false;
                    break;
                case Mode.Normal:
                    buttonSave.Enabled = false;
                    buttonRestore.Enabled = true; // Restore in normal mode does not really revert changes. It just displays the garlario data
                    buttonCancel.Text = labelCloseButtonText.Text;
                    richTextBoxDescription.BackColor = this._ColorRTFDisplay;
                    richTextBoxReason.BackColor = this._ColorRTFDisplay;
                    richTextBoxSolution.BackColor = this._ColorRTFDisplay;
                    richTextBoxDescription.ReadOnly = true;
                    richTextBoxReason.ReadOnly = true;
                    richTextBoxSolution.ReadOnly = true;

                    break;
                // History mode enables Save, which SaveChanges_Click uses to switch into Edit
                // mode. The cancel button text is left as it is.
                case Mode.History:
                    buttonSave.Enabled = true;
                    buttonRestore.Enabled = true;
                    richTextBoxDescription.BackColor = this._ColorRTFDisplay;
                    richTextBoxReason.BackColor = this._ColorRTFDisplay;
                    richTextBoxSolution.BackColor = this._ColorRTFDisplay;
                    richTextBoxDescription.ReadOnly = true;
                    richTextBoxReason.ReadOnly = true;
                    richTextBoxSolution.ReadOnly = true;
                    break;
            }
        }

        /// <summary>
        /// Triggered when FunctionButtonCopyToClipboard is pressed
        /// </summary>
        private void functionButtonCopy_Click(object sender, EventArgs e)
        {
            CopyTextToClipboard();
        }

        /// <summary>
        /// Triggered when functionButtonEMail is pressed
        /// </summary>
        private void functionButtonEMail_Click(object sender, EventArgs e)
        {
            SendMailEVOware();
        }

        /// <summary>
        /// Discards user changes. Reads the profile entries and expresses them on the controls
        /// </summary>
        private void Restore_Click(object sender, EventArgs e)
        {
            // Answering No keeps the current edits and leaves everything unchanged.
            if (ShowCancelWarningMessage() == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            // In edit mode the description must be the original one. Do not use Application.Resourcemanager
            // becuase of single instance applications. The message is current in the resource of the dll.

            ErrorMessageData storeDataForRestore = _errorMessageData.ErrorMessageDataOriginalData;

            // Lets see if there are modifications we can undone in edit mode
            bool restoreMessageToScreen = false;
            // The garlario data takes priority. The original data is used only when no garlario data
            // exists.
            if (_errorMessageData.ErrorMessageDataGarlarioData != null)
            {
                _errorMessageData = (ErrorMessageData)_errorMessageData.ErrorMessageDataGarlarioData.Clone();
                restoreMessageToScreen = true;
            }

            // Second take original data
            if (_errorMessageData.ErrorMessageDataOriginalData != null && !restoreMessageToScreen)
            {
                restoreMessageToScreen = true;
                // Take the original data (not garlario data because we are in edit mode)
                _errorMessageData = (ErrorMessageData)_errorMessageData.ErrorMessageDataOriginalData.Clone();
            }

            // Attaching the original data again means a later Restore can still fall back to it.
            _errorMessageData.ErrorMessageDataOriginalData = storeDataForRestore;
           
            if (restoreMessageToScreen)
            {
                AssembleMessage(_errorMessageData);
            }

            // After a restore the boxes are marked modified, so Save stays enabled and the
            // restored text can be stored.
            richTextBoxDescription.Modified = true;
            richTextBoxReason.Modified = true;
            richTextBoxSolution.Modified = true;
            // Unchecking raises CheckedChanged if the box was checked, which also marks the auto
            // resize option as changed.
            checkBoxAutoResize.Checked = false;

            EvaluateButtons();
        }

        /// <summary>
        /// Saves changes made by user
        /// </summary>
        private void SaveChanges_Click(object sender, EventArgs e)
        {
            if (this._currentMode == Mode.Edit)
            {
                // With auto resize the stored width and height are cleared, so no fixed size is
                // saved with the message.
                if (checkBoxAutoResize.Checked)
                {
                    _errorMessageData.Height = null;
                    _errorMessageData.Width = null;
                    _errorMessageData.AllowAutoResize = true;
                }
                else
                {
                    _errorMessageData.AllowAutoResize = false;
                }

                // The Modified flags and the auto resize flag are cleared only after
                // SaveCustomizedInformation returns. If it throws, the dialog keeps its pending
                // changes.
                _errorMessageData.SaveCustomizedInformation();
                richTextBoxDescription.Modified = false;
                richTextBoxReason.Modified = false;
                richTextBoxSolution.Modified = false;
                _checkAutoResizeChanged = false;
               
                // After saving, the dialog leaves Edit mode. Empty panels can then be hidden and
                // all boxes become read-only.
                _currentMode = Mode.Normal;
                SetDynamicHeight();
                EvaluateButtons();
                this._commitedChanges = true;
            }
            else
            {
                // Outside Edit mode the Save button switches the dialog into Edit mode. It does
                // not save anything.
                CurrentMode = Mode.Edit;
                SetDynamicHeight();
                EvaluateButtons();
            }
        }

        /// <summary>
        /// Rearranges the sizes of the boxes
        /// </summary>
        private void ErrorMessage_Resize(object sender, EventArgs e)
        {
            if (!_heightPercentagesInitialized)
            {
                return;
            }

            // Get height of the form
            int rightPanelHeight = panelRightSide.Height - panelTop.Height;
            if (panelDescription.Visible)
            {
                // Convert.ToInt32 rounds a float to the nearest whole number, with halves going to
                // the even number. So the panel heights can differ from the total by a pixel.
                panelDescription.Height = Convert.ToInt32(rightPanelHeight / 100f * _descriptionPanelHeightPercentage);
            }

            if (panelReason.Visible)
            {
                panelReason.Height = Convert.ToInt32(rightPanelHeight / 100f * _reasonPanelHeightPercentage);
            }

            if (panelSolution.Visible)
            {
                panelSolution.Height = Convert.ToInt32(rightPanelHeight / 100f * _solutionPanelHeightPercentage);
            }
        }

        /// <summary>
        /// Splitter for the controls
        /// </summary>
        private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Dragging a splitter changes the panel heights, so the new proportions are stored for
            // the next resize.
            CalculateHeightPercentages();
        }

        /// <summary>
        /// Load event for the error message 
        /// </summary>
        private void ErrorMessage_Load(object sender, EventArgs e)
        {
            // This runs again at Load because the sizes can change once the form is laid out.
            CalculateHeightPercentages();
        }

        /// <summary>
        /// Triggered when the content of a rich text box has been modified
        /// </summary>
        private void richTextBox_ModifiedChanged(object sender, EventArgs e)
        {
            EvaluateButtons();
        }

        private void ErrorMessage_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled while a signature is still required and the user has not been
            // validated. It is also cancelled while _returnValue still holds DialogResult.None.
            if (_errorMessageData.RequiresSignature && !_userValidated)
            {
                e.Cancel = true;
            }
            if (_returnValue == Convert.ToUInt32(DialogResult.None))
            {
                e.Cancel = true;
            }
        }
      
        /// <summary>
        /// Returns to small view
        /// </summary>
        private void Back_Click(object sender, EventArgs e)
        {
            // The warning is shown only for unsaved edits in Edit mode. In every other case the
            // dialog goes back to the small view straight away.
            if (_currentMode == Mode.Edit && !this._commitedChanges)
            {
                if (richTextBoxDescription.Modified || richTextBoxReason.Modified || richTextBoxSolution.Modified)
                {
                    if (ShowCancelWarningMessage() == System.Windows.Forms.DialogResult.No)
                    {                     
                        return;
                    }
                }
            }  
          
            // Hide this window
            this.Hide();

            
            // Show small screen
            bool historyMode = false;
            // The small view opens in history style only when the dialog was opened from history.
            if (_savedMode == Mode.History)
            {
                historyMode = true;
            }

            ErrorMessageSimple simpleMode = new ErrorMessageSimple(historyMode);
            // The small view receives the current data object, including any edits that were not
            // saved.
            simpleMode.AssembleMessage(_errorMessageData);
            this.Close();
        }

        /// <summary>
        /// Information and warning messages must be language independent.
        /// </summary>
        private System.Windows.Forms.DialogResult ShowCancelWarningMessage()
        {
            // Use current implementation resource manager to get the right string constant
            ResourceManager rm = new ResourceManager(this.GetType());
            string message = rm.GetString("DiscardChanges", Thread.CurrentThread.CurrentUICulture);
            return MessageBox.Show(message, string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Indicates us to realign the message after changing this value
        /// </summary>
        private void checkBoxAutoResize_CheckedChanged(object sender, EventArgs e)
        {
            // A user change of this option counts as a pending change, just like edited text, so
            // Save is enabled.
            this._checkAutoResizeChanged = true;
            this.EvaluateButtons();
        }

        #region Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposing the components container also releases the tooltip that was created with
            // it.
            if( disposing && components != null ) {
                components.Dispose(  );
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorMessage));
            this.lblDescriptionLabel = new System.Windows.Forms.Label();
            this.panelDescription = new System.Windows.Forms.Panel();
            this.panelDescriptionRTFContainer = new System.Windows.Forms.Panel();
            this.richTextBoxDescription = new System.Windows.Forms.RichTextBox();
            this.panelDecriptionHeaderLine = new System.Windows.Forms.Panel();
            this.panelReason = new System.Windows.Forms.Panel();
            this.panelReasonRTFContainer = new System.Windows.Forms.Panel();
            this.richTextBoxReason = new System.Windows.Forms.RichTextBox();
            this.panelReasonHeaderLine = new System.Windows.Forms.Panel();
            this.labelReasonLabel = new System.Windows.Forms.Label();
            this.lblSolutionLabel = new System.Windows.Forms.Label();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.checkBoxAutoResize = new System.Windows.Forms.CheckBox();
            this.labelCancelButtonText = new System.Windows.Forms.Label();
            this.labelCloseButtonText = new System.Windows.Forms.Label();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panelRightSide = new System.Windows.Forms.Panel();
            this.splitterReasonSolution = new System.Windows.Forms.Splitter();
            this.panelSolution = new System.Windows.Forms.Panel();
            this.panelSolutionRTFContainer = new System.Windows.Forms.Panel();
            this.richTextBoxSolution = new System.Windows.Forms.RichTextBox();
            this.panelSolutionHeaderLine = new System.Windows.Forms.Panel();
            this.splitterDescriptionReason = new System.Windows.Forms.Splitter();
            this.panelTop = new System.Windows.Forms.Panel();
            this.lblModuleName = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblErrorIDLabel = new System.Windows.Forms.Label();
            this.lblErrorID = new System.Windows.Forms.Label();
            this.lblApplication = new System.Windows.Forms.Label();
            this.lblModuleNameLabel = new System.Windows.Forms.Label();
            this.lblApplicationNameLabel = new System.Windows.Forms.Label();
            this.panelWhiteLine = new System.Windows.Forms.Panel();
            this.panelDescription.SuspendLayout();
            this.panelDescriptionRTFContainer.SuspendLayout();
            this.panelReason.SuspendLayout();
            this.panelReasonRTFContainer.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelRightSide.SuspendLayout();
            this.panelSolution.SuspendLayout();
            this.panelSolutionRTFContainer.SuspendLayout();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDescriptionLabel
            // 
            this.lblDescriptionLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblDescriptionLabel, "lblDescriptionLabel");
            this.lblDescriptionLabel.Name = "lblDescriptionLabel";
            // 
            // panelDescription
            // 
            this.panelDescription.Controls.Add(this.panelDescriptionRTFContainer);
            this.panelDescription.Controls.Add(this.panelDecriptionHeaderLine);
            this.panelDescription.Controls.Add(this.lblDescriptionLabel);
            resources.ApplyResources(this.panelDescription, "panelDescription");
            this.panelDescription.Name = "panelDescription";
            // 
            // panelDescriptionRTFContainer
            // 
            this.panelDescriptionRTFContainer.Controls.Add(this.richTextBoxDescription);
            resources.ApplyResources(this.panelDescriptionRTFContainer, "panelDescriptionRTFContainer");
            this.panelDescriptionRTFContainer.Name = "panelDescriptionRTFContainer";
            // 
            // richTextBoxDescription
            // 
            this.richTextBoxDescription.AcceptsTab = true;
            this.richTextBoxDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBoxDescription, "richTextBoxDescription");
            this.richTextBoxDescription.EnableAutoDragDrop = true;
            this.richTextBoxDescription.Name = "richTextBoxDescription";
            this.richTextBoxDescription.ReadOnly = true;
            this.richTextBoxDescription.ModifiedChanged += new System.EventHandler(this.richTextBox_ModifiedChanged);
            // 
            // panelDecriptionHeaderLine
            // 
            resources.ApplyResources(this.panelDecriptionHeaderLine, "panelDecriptionHeaderLine");
            this.panelDecriptionHeaderLine.BackColor = System.Drawing.SystemColors.ButtonShadow;
            this.panelDecriptionHeaderLine.Name = "panelDecriptionHeaderLine";
            // 
            // panelReason
            // 
            this.panelReason.Controls.Add(this.panelReasonRTFContainer);
            this.panelReason.Controls.Add(this.panelReasonHeaderLine);
            this.panelReason.Controls.Add(this.labelReasonLabel);
            resources.ApplyResources(this.panelReason, "panelReason");
            this.panelReason.Name = "panelReason";
            // 
            // panelReasonRTFContainer
            // 
            this.panelReasonRTFContainer.Controls.Add(this.richTextBoxReason);
            resources.ApplyResources(this.panelReasonRTFContainer, "panelReasonRTFContainer");
            this.panelReasonRTFContainer.Name = "panelReasonRTFContainer";
            // 
            // richTextBoxReason
            // 
            this.richTextBoxReason.AcceptsTab = true;
            this.richTextBoxReason.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBoxReason, "richTextBoxReason");
            this.richTextBoxReason.EnableAutoDragDrop = true;
            this.richTextBoxReason.Name = "richTextBoxReason";
            this.richTextBoxReason.ReadOnly = true;
            this.richTextBoxReason.ModifiedChanged += new System.EventHandler(this.richTextBox_ModifiedChanged);
            // 
            // panelReasonHeaderLine
            // 
            resources.ApplyResources(this.panelReasonHeaderLine, "panelReasonHeaderLine");
            this.panelReasonHeaderLine.BackColor = System.Drawing.SystemColors.ButtonShadow;
            this.panelReasonHeaderLine.Name = "panelReasonHeaderLine";
            // 
            // labelReasonLabel
            // 
            this.labelReasonLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.labelReasonLabel, "labelReasonLabel");
            this.labelReasonLabel.Name = "labelReasonLabel";
            // 
            // lblSolutionLabel
            // 
            this.lblSolutionLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblSolutionLabel, "lblSolutionLabel");
            this.lblSolutionLabel.Name = "lblSolutionLabel";
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.checkBoxAutoResize);
            this.panelBottom.Controls.Add(this.labelCancelButtonText);
            this.panelBottom.Controls.Add(this.labelCloseButtonText);
            this.panelBottom.Controls.Add(this.buttonRestore);
            this.panelBottom.Controls.Add(this.buttonSave);
            this.panelBottom.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // checkBoxAutoResize
            // 
            resources.ApplyResources(this.checkBoxAutoResize, "checkBoxAutoResize");
            this.checkBoxAutoResize.Name = "checkBoxAutoResize";
            this.checkBoxAutoResize.UseVisualStyleBackColor = true;
            // 
            // labelCancelButtonText
            // 
            resources.ApplyResources(this.labelCancelButtonText, "labelCancelButtonText");
            this.labelCancelButtonText.Name = "labelCancelButtonText";
            // 
            // labelCloseButtonText
            // 
            resources.ApplyResources(this.labelCloseButtonText, "labelCloseButtonText");
            this.labelCloseButtonText.Name = "labelCloseButtonText";
            // 
            // buttonRestore
            // 
            resources.ApplyResources(this.buttonRestore, "buttonRestore");
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.UseVisualStyleBackColor = true;
            this.buttonRestore.Click += new System.EventHandler(this.Restore_Click);
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.SaveChanges_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.Back_Click);
            // 
            // panelRightSide
            // 
            this.panelRightSide.Controls.Add(this.splitterReasonSolution);
            this.panelRightSide.Controls.Add(this.panelSolution);
            this.panelRightSide.Controls.Add(this.panelReason);
            this.panelRightSide.Controls.Add(this.splitterDescriptionReason);
            this.panelRightSide.Controls.Add(this.panelDescription);
            this.panelRightSide.Controls.Add(this.panelTop);
            resources.ApplyResources(this.panelRightSide, "panelRightSide");
            this.panelRightSide.Name = "panelRightSide";
            // 
            // splitterReasonSolution
            // 
            resources.ApplyResources(this.splitterReasonSolution, "splitterReasonSolution");
            this.splitterReasonSolution.Name = "splitterReasonSolution";
            this.splitterReasonSolution.TabStop = false;
            this.splitterReasonSolution.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
            // 
            // panelSolution
            // 
            this.panelSolution.Controls.Add(this.panelSolutionRTFContainer);
            this.panelSolution.Controls.Add(this.panelSolutionHeaderLine);
            this.panelSolution.Controls.Add(this.lblSolutionLabel);
            resources.ApplyResources(this.panelSolution, "panelSolution");
            this.panelSolution.Name = "panelSolution";
            // 
            // panelSolutionRTFContainer
            // 
            this.panelSolutionRTFContainer.Controls.Add(this.richTextBoxSolution);
            resources.ApplyResources(this.panelSolutionRTFContainer, "panelSolutionRTFContainer");
            this.panelSolutionRTFContainer.Name = "panelSolutionRTFContainer";
            // 
            // richTextBoxSolution
            // 
            this.richTextBoxSolution.AcceptsTab = true;
            this.richTextBoxSolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBoxSolution, "richTextBoxSolution");
            this.richTextBoxSolution.EnableAutoDragDrop = true;
            this.richTextBoxSolution.Name = "richTextBoxSolution";
            this.richTextBoxSolution.ReadOnly = true;
            this.richTextBoxSolution.ModifiedChanged += new System.EventHandler(this.richTextBox_ModifiedChanged);
            // 
            // panelSolutionHeaderLine
            // 
            resources.ApplyResources(this.panelSolutionHeaderLine, "panelSolutionHeaderLine");
            this.panelSolutionHeaderLine.BackColor = System.Drawing.SystemColors.ButtonShadow;
            this.panelSolutionHeaderLine.Name = "panelSolutionHeaderLine";
            // 
            // splitterDescriptionReason
            // 
            resources.ApplyResources(this.splitterDescriptionReason, "splitterDescriptionReason");
            this.splitterDescriptionReason.Name = "splitterDescriptionReason";
            this.splitterDescriptionReason.TabStop = false;
            this.splitterDescriptionReason.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
            // 
            // panelTop
            // 
            this.panelTop.BackgroundImage = global::Garlario.ErrorHandling.Properties.Resources.bg_header_1_tile_h;
            this.panelTop.Controls.Add(this.lblModuleName);
            this.panelTop.Controls.Add(this.pictureBox1);
            this.panelTop.Controls.Add(this.lblErrorIDLabel);
            this.panelTop.Controls.Add(this.lblErrorID);
            this.panelTop.Controls.Add(this.lblApplication);
            this.panelTop.Controls.Add(this.lblModuleNameLabel);
            this.panelTop.Controls.Add(this.lblApplicationNameLabel);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Name = "panelTop";
            // 
            // lblModuleName
            // 
            resources.ApplyResources(this.lblModuleName, "lblModuleName");
            this.lblModuleName.BackColor = System.Drawing.Color.Transparent;
            this.lblModuleName.Name = "lblModuleName";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // lblErrorIDLabel
            // 
            resources.ApplyResources(this.lblErrorIDLabel, "lblErrorIDLabel");
            this.lblErrorIDLabel.BackColor = System.Drawing.Color.Transparent;
            this.lblErrorIDLabel.Name = "lblErrorIDLabel";
            // 
            // lblErrorID
            // 
            resources.ApplyResources(this.lblErrorID, "lblErrorID");
            this.lblErrorID.BackColor = System.Drawing.Color.Transparent;
            this.lblErrorID.Name = "lblErrorID";
            // 
            // lblApplication
            // 
            resources.ApplyResources(this.lblApplication, "lblApplication");
            this.lblApplication.BackColor = System.Drawing.Color.Transparent;
            this.lblApplication.Name = "lblApplication";
            // 
            // lblModuleNameLabel
            // 
            resources.ApplyResources(this.lblModuleNameLabel, "lblModuleNameLabel");
            this.lblModuleNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.lblModuleNameLabel.Name = "lblModuleNameLabel";
            // 
            // lblApplicationNameLabel
            // 
            resources.ApplyResources(this.lblApplicationNameLabel, "lblApplicationNameLabel");
            this.lblApplicationNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.lblApplicationNameLabel.Name = "lblApplicationNameLabel";
            // 
            // panelWhiteLine
            // 
            this.panelWhiteLine.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.panelWhiteLine, "panelWhiteLine");
            this.panelWhiteLine.ForeColor = System.Drawing.Color.White;
            this.panelWhiteLine.Name = "panelWhiteLine";
            // 
            // ErrorMessage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelWhiteLine);
            this.Controls.Add(this.panelRightSide);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.Name = "ErrorMessage";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ErrorMessage_Load);
            this.Resize += new System.EventHandler(this.ErrorMessage_Resize);
            this.panelDescription.ResumeLayout(false);
            this.panelDescription.PerformLayout();
            this.panelDescriptionRTFContainer.ResumeLayout(false);
            this.panelReason.ResumeLayout(false);
            this.panelReason.PerformLayout();
            this.panelReasonRTFContainer.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.panelRightSide.ResumeLayout(false);
            this.panelSolution.ResumeLayout(false);
            this.panelSolution.PerformLayout();
            this.panelSolutionRTFContainer.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        #endregion       
    }
}
