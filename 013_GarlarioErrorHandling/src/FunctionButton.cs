using System;
using System.Web;
using System.Web.SessionState;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.ErrorHandling
{
	/// <summary>
	/// User control to display a function button with label text
	/// </summary>
	public class FunctionButton : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Main panel
		/// </summary>
		protected System.Windows.Forms.Panel panelButton;
		/// <summary>
		/// The label to be displayed right to the button
		/// </summary>
		protected System.Windows.Forms.Label labelText;

		/// <summary>
		/// Occurs when the button next to the text is clicked
		/// </summary>
		[Description("Occurs when the button next to the text is clicked")]
		public new event System.EventHandler Click;

		/// <summary>
		/// The bitmap that is used for standard display of the button (no hover or selection)
		/// </summary>
		[Browsable(true)]
		[Description("The bitmap that is used for standard display of the button (no hover or selection)")]
		public System.Drawing.Bitmap PictureStandard
		{
			set
			{
				this._pictureStandard = value;
				// PictureStandard and PictureInactive refresh the panel at once. PictureSelected
				// and PictureHovered only apply on the next mouse event over the panel.
				SetDefaultImage();
			}
			get
			{
				return this._pictureStandard;
			}
		}

		/// <summary>
		/// The bitmap that is used when the button is pressed
		/// </summary>
		[Browsable(true)]
		[Description("The bitmap that is used when the button is pressed")]
		public System.Drawing.Bitmap PictureSelected
		{
			set
			{
				this._pictureSelected = value;
			}
			get
			{
				return this._pictureSelected;
			}
		}

		/// <summary>
		/// The bitmap that is used when the button is hovered
		/// </summary>
		[Browsable(true)]
		[Description("The bitmap that is used when the button is hovered")]
		public System.Drawing.Bitmap PictureHovered
		{
			set
			{
				this._pictureHover = value;
			}
			get
			{
				return this._pictureHover;
			}
		}

		/// <summary>
		/// The bitmap that is used when the button is inactive
		/// </summary>
		[Browsable(true)]
		[Description("The bitmap that is used when the button is inactive")]
		public System.Drawing.Bitmap PictureInactive
		{
			set
			{
				this._pictureInactive = value;
				SetDefaultImage();
			}
			get
			{
				return this._pictureInactive;
			}
		}

		/// <summary>
		/// The text displayed right to the button
		/// </summary>
		[Browsable(true)]
		[Localizable(true)]
		[Description("The text displayed right to the button")]
		public string LabelText
		{
			// The text is always stored, but it is only shown while the primary caption is in use.
			// Because the field starts as false, setting this alone does not change the label.
			set
			{
				_labelText = value;

				// Assign the text to the label
				if (_usePrimaryLabelText)
				{
					this.labelText.Text = _labelText;
				}
			}
			get
			{
				return _labelText;
			}
		}

		/// <summary>
		/// The alternate text to be displayed if the primary one does not fit
		/// </summary>
		[Browsable(true)]
		[Localizable(true)]
		[Description("The alternate text displayed right to the button")]
		public string LabelTextAlternate
		{
			// Stored even while the primary caption is shown, so a later switch of
			// UsePrimaryLabelText picks it up.
			set
			{
				_labelTextAlternate = value;

				// Check if the alternate text is to be displayed
				if (!_usePrimaryLabelText)
				{
					// Assign the alternate text to the label
					this.labelText.Text = _labelTextAlternate;
				}
			}
			get
			{
				return _labelTextAlternate;
			}
		}

		/// <summary>
		/// True, if the primary label text should be displayed, false if the LabelTextAlternate should be used
		/// </summary>
		[Browsable(true)]
		[Description("True, if the primary label text should be displayed, false if the LabelTextAlternate should be used")]
		public bool UsePrimaryLabelText
		{
			// Rewrites the label from the stored texts. Both start as empty strings, so switching
			// before either is set clears the caption.
			set
			{
				_usePrimaryLabelText = value;

				// Check which label shall be used
				if (_usePrimaryLabelText)
				{
					// Assign the text to the label
					this.labelText.Text = _labelText;
				}
				else
				{
					// Assign the text to the label
					this.labelText.Text = _labelTextAlternate;
				}
			}
			get
			{
				return _usePrimaryLabelText;
			}
		}

        // The text to be displayed right to the button
        string _labelText = string.Empty;
        // The alternate text to be displayed if the primary one does not fit
        string _labelTextAlternate = string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		public FunctionButton()
		{
			// Required designer setup.
			InitializeComponent();
		}

		/// <summary>
		/// Disposes resources
		/// </summary>
		/// <param name="disposing">True, if the object core should be disposed</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent here never creates this container, so the null check is
				// needed.
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Forward disposing
			base.Dispose( disposing );
		}

		/// <summary>
		/// Event handler for a mouse down
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void panelButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Check if pressed picture is available
			if (_pictureSelected != null)
			{
				// Use it
				panelButton.BackgroundImage = _pictureSelected;
			}

		}

		/// <summary>
		/// Event handler for a move that leaves this control
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void panelButton_MouseLeave(object sender, System.EventArgs e)
		{
			// Only the panel reacts to the mouse, and the label beside it has no handlers.
			// Pointing at the caption neither hovers nor clicks the button, and moving from the
			// panel onto the label lands here.
			SetDefaultImage();
		}

		/// <summary>
		/// Event handler for a mouse click
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void panelButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Check if anyone has registered
			if (Click != null)
			{
				// Raise a click event
				Click(this, e);
			}
		}

		/// <summary>
		/// Event handler for a mouse move
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void panelButton_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Check if hover picture is available
			if (_pictureHover != null)
			{
				// Use it
				panelButton.BackgroundImage = _pictureHover;
			}
		}

		/// <summary>
		/// The bitmap that is used for standard display
		/// </summary>
		private Bitmap _pictureStandard = null;

		/// <summary>
		/// The bitmap that is used when the mousebutton is holded
		/// </summary>
		private Bitmap _pictureSelected = null;

		/// <summary>
		/// The bitmap that is used when the mouse is hovered
		/// </summary>
		private Bitmap _pictureHover = null;

		/// <summary>
		/// The bitmap that is used when the control is inactive
		/// </summary>
		private Bitmap _pictureInactive = null;

		/// <summary>
		/// True, if the primary label text should be displayed, false if the LabelTextAlternate should be used
		/// </summary>
		private bool _usePrimaryLabelText = false;

		/// <summary>
		/// Designer var
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes this control
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionButton));
			this.panelButton = new System.Windows.Forms.Panel();
			this.labelText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// panelButton
			// 
			resources.ApplyResources(this.panelButton, "panelButton");
			this.panelButton.Name = "panelButton";
			this.panelButton.MouseLeave += new System.EventHandler(this.panelButton_MouseLeave);
			this.panelButton.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelButton_MouseMove);
			this.panelButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelButton_MouseClick);
			this.panelButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelButton_MouseDown);
			// 
			// labelText
			// 
			resources.ApplyResources(this.labelText, "labelText");
			this.labelText.Name = "labelText";
			// 
			// this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.panelButton);
			this.Name = "FunctionButton";
			this.EnabledChanged += new System.EventHandler(this.FunctionButton_EnabledChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#region Protected Member

		/// <summary>
		/// Event handler when the enable state is changed
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">Event args</param>
		private void FunctionButton_EnabledChanged(object sender, System.EventArgs e)
		{
			SetDefaultImage();
			// Keeps the current caption mode and rewrites the label from the stored texts.
			this.UsePrimaryLabelText = this._usePrimaryLabelText;
		}

		#endregion

		#region Private Member

		/// <summary>
		/// Sets the default image
		/// </summary>
		private void SetDefaultImage()
		{
			// A null picture for the current state leaves the panel's background unchanged, so a
			// hover or pressed picture can stay visible.
			if(base.Enabled)
			{
				if (_pictureStandard != null)
				{
					panelButton.BackgroundImage = _pictureStandard;
				}
			}
			else
			{
				if (_pictureInactive != null)
				{
					panelButton.BackgroundImage = _pictureInactive;
				}
			}
		}

		#endregion
	}
}
