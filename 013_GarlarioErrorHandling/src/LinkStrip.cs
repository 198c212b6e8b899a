using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Control to display a link label (squared) on the screen
    /// </summary>
    [Description("Control to display a link label (squared) on the screen")]
    public class LinkStrip : UserControl
    {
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
        // True, if the mouse is clicked down currently
        private bool _mouseDown = false;
        // True, if this button is the active one
        private bool _active = false;

        private IContainer components;
        private Label labelText;
        private ToolTip toolTip1;
        private ToolTip toolTipLabel;

        /// <summary>
        /// Constructor
        /// </summary>
        public LinkStrip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A tooltip only shows while the pointer is over the control it is set on, so the text
        /// goes on both the strip and its child label. Otherwise the caption area would show
        /// nothing.
        /// </summary>
        public void SetToolTip(string text)
        {
            toolTip1.SetToolTip(this, text);
            toolTipLabel.SetToolTip(this.labelText, text);
        }

        /// <summary>
        /// The bitmap that is used for standard display of the button (no hover or selection)
        /// </summary>
        [Browsable(true)]
        [Description("The bitmap that is used for standard display of the button (no hover or selection)")]
        public Bitmap PictureStandard
        {
            set 
            {
                _pictureStandard = value;
                // Refreshes at once so a new standard picture appears without waiting for a mouse
                // or enabled change. The selected and hovered setters don't do this, so they only
                // take effect on the next mouse event.
                SetDefaultImage();
            }
            get 
            {
                return _pictureStandard;
            }
        }

        /// <summary>
        /// The bitmap that is used when the button is pressed
        /// </summary>
        [Browsable(true)]
        [Description("The bitmap that is used when the button is pressed")]
        public Bitmap PictureSelected
        {
            set
            {
                _pictureSelected = value;
            }
            get
            {
                return _pictureSelected;
            }
        }

        /// <summary>
        /// The bitmap that is used when the button is hovered
        /// </summary>
        [Browsable(true)]
        [Description("The bitmap that is used when the button is hovered")]
        public Bitmap PictureHovered
        {
            set
            {
                _pictureHover = value;
            }
            get
            {
                return _pictureHover;
            }
        }

        /// <summary>
        /// The bitmap that is used when the button is inactive
        /// </summary>
        [Browsable(true)]
        [Description("The bitmap that is used when the button is inactive")]
        public Bitmap PictureInactive
        {
            set
            {
                _pictureInactive = value;
                // Refreshing here shows a new inactive picture straight away when the strip is
                // already disabled.
                SetDefaultImage();
            }
            get
            {
                return _pictureInactive;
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
            get
            {
                return labelText.Text;
            }
            set
            {
                this.labelText.Text = value;
            }
        }

        [Browsable(false)]
        public bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                _active = value;
            }
            
        }

        /// <summary>
        /// Event handler for mouse down
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event args</param>
        private void LinkStrip_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Set before swapping the picture so MouseMove, which keeps firing while the button is
            // held, doesn't replace the pressed picture with the hover one.
            _mouseDown = true;

            // Check if a catched image is available
			if (_pictureSelected != null)
			{
				// And assign it
				this.BackgroundImage = _pictureSelected;
			}

        }

        /// <summary>
        /// Event handler for mouse leaves
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event args</param>
        private void LinkStrip_MouseLeave(object sender, System.EventArgs e)
        {
            // Moving onto the child label also counts as leaving the strip. The label's forwarded
            // MouseMove then brings the hover picture back.
            _mouseDown = false;

            // Set the default image, 
            // since we are currently not hovering this button
            SetDefaultImage();
        }

        /// <summary>
        /// Event handler for mouse move
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event args</param>
        private void LinkStrip_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // If the mouse is down currently, do not proceed
            if (_mouseDown)
            {
                return;
            }

			// Check if a catched image is available for hovering
			if (_pictureHover != null)
			{
				// Yes, assign it
				this.BackgroundImage = _pictureHover;
			}
		}

        /// <summary>
        /// Event handler when the enable state is changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event args</param>
        private void LinkStrip_EnabledChanged(object sender, System.EventArgs e)
        {
            SetDefaultImage();
        }

        /// <summary>
        /// The label covers part of the strip and takes its mouse events, so they are forwarded to
        /// keep the pictures consistent over the caption.
        /// </summary>
        private void labelText_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            LinkStrip_MouseDown(sender, e);
        }

        private void labelText_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            LinkStrip_MouseMove(sender, e);
        }

        /// <summary>
        /// Sets the default image
        /// </summary>
        private void SetDefaultImage()
        {
            // A null picture for the current state leaves the background as it is. For example,
            // the hover picture remains after leaving if no standard picture is set.
            if (Enabled)
            {
                if (_pictureStandard != null)
                {
                    this.BackgroundImage = _pictureStandard;
                }
            }
            else
            {
                if (_pictureInactive != null)
                {
                    this.BackgroundImage = _pictureInactive;
                }
            }
        }

        private void labelText_Click(object sender, System.EventArgs e)
        {
            // Raises the strip's own Click so its subscribers also see clicks on the caption, with
            // the strip as sender rather than the label.
            OnClick(e);
        }

        /// <summary>
        /// When the control is clicked
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
        }

        private void LinkStrip_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only clears the flag. The pressed picture stays until the next move shows the hover
            // picture or leaving restores the default.
            _mouseDown = false;
        }

        /// <summary>
        /// Releases all resources used by this Form.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                // components holds both tooltips. The assigned bitmaps are not disposed here and
                // remain with whoever set them.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Setting AutomaticDelay first resets the other tooltip delays from it, and the explicit
        /// values after it then override those. The result is a 50 ms show delay and a one-second
        /// display. The label is transparent so the strip's background picture shows behind the
        /// caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkStrip));
            this.labelText = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.toolTipLabel = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // labelText
            // 
            resources.ApplyResources(this.labelText, "labelText");
            this.labelText.BackColor = System.Drawing.Color.Transparent;
            this.labelText.ForeColor = System.Drawing.Color.White;
            this.labelText.Name = "labelText";
            this.labelText.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labelText_MouseMove);
            this.labelText.Click += new System.EventHandler(this.labelText_Click);
            this.labelText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelText_MouseDown);
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 50;
            this.toolTip1.AutoPopDelay = 1000;
            this.toolTip1.InitialDelay = 50;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 10;
            // 
            // toolTipLabel
            // 
            this.toolTipLabel.AutomaticDelay = 50;
            this.toolTipLabel.AutoPopDelay = 1000;
            this.toolTipLabel.InitialDelay = 50;
            this.toolTipLabel.IsBalloon = true;
            this.toolTipLabel.ReshowDelay = 10;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelText);
            this.Name = "LinkStrip";
            this.MouseLeave += new System.EventHandler(LinkStrip_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(LinkStrip_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(LinkStrip_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(LinkStrip_MouseUp);
            this.EnabledChanged += new System.EventHandler(LinkStrip_EnabledChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
