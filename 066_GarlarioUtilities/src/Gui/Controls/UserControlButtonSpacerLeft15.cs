/*
 * A fixed 15 by 46 pixel control showing only two one-pixel vertical lines in system colours, dark
 * then light, after one pixel of left padding.
 */
namespace Garlario.Utilities.Gui.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;



	/// <summary>
	/// This Control creates a spacer used for the right alignment of Buttons
	/// </summary>
	public sealed class UserControlButtonSpacerLeft15 : System.Windows.Forms.UserControl
	{	
		#region Attribute
        
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;



		private System.Windows.Forms.PictureBox uiPictureBoxLight;
		private System.Windows.Forms.PictureBox uiPictureBoxDark;

		#endregion



		#region CTOR

		public UserControlButtonSpacerLeft15()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// The light box is added first; left-docked controls are laid out from the last added, so
		/// the dark line lands at x=1 and the light one at x=2.
		/// </summary>
		private void InitializeComponent()
		{
			this.uiPictureBoxLight = new System.Windows.Forms.PictureBox();
			this.uiPictureBoxDark = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// uiPictureBoxLight
			// 
			this.uiPictureBoxLight.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.uiPictureBoxLight.Dock = System.Windows.Forms.DockStyle.Left;
			this.uiPictureBoxLight.Location = new System.Drawing.Point(2, 0);
			this.uiPictureBoxLight.Name = "uiPictureBoxLight";
			this.uiPictureBoxLight.Size = new System.Drawing.Size(1, 46);
			this.uiPictureBoxLight.TabIndex = 0;
			this.uiPictureBoxLight.TabStop = false;
			// 
			// uiPictureBoxDark
			// 
			this.uiPictureBoxDark.BackColor = System.Drawing.SystemColors.ControlDark;
			this.uiPictureBoxDark.Dock = System.Windows.Forms.DockStyle.Left;
			this.uiPictureBoxDark.Location = new System.Drawing.Point(1, 0);
			this.uiPictureBoxDark.Name = "uiPictureBoxDark";
			this.uiPictureBoxDark.Size = new System.Drawing.Size(1, 46);
			this.uiPictureBoxDark.TabIndex = 1;
			this.uiPictureBoxDark.TabStop = false;
			// 
			// UserControlButtonSpacerLeft15
			// 
			this.Controls.Add(this.uiPictureBoxLight);
			this.Controls.Add(this.uiPictureBoxDark);
			this.DockPadding.Left = 1;
			this.Name = "UserControlButtonSpacerLeft15";
			this.Size = new System.Drawing.Size(15, 46);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
