/*
 * Draws a vertical etched divider on a 10-by-46 control. Two 1-pixel picture boxes are docked
 * right: the dark one sits at x 7 and the light one at x 8. The later entry in Controls docks
 * first, and the right padding of 1 leaves the last column empty.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Controls
{
	public sealed class UserControlButtonSpacerRight10 : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox uiPictureBoxLight;
		private System.Windows.Forms.PictureBox uiPictureBoxDark;
		private System.ComponentModel.Container components = null;

		public UserControlButtonSpacerRight10()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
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
			this.uiPictureBoxLight.Dock = System.Windows.Forms.DockStyle.Right;
			this.uiPictureBoxLight.Location = new System.Drawing.Point(8, 0);
			this.uiPictureBoxLight.Name = "uiPictureBoxLight";
			this.uiPictureBoxLight.Size = new System.Drawing.Size(1, 46);
			this.uiPictureBoxLight.TabIndex = 0;
			this.uiPictureBoxLight.TabStop = false;
			// 
			// uiPictureBoxDark
			// 
			this.uiPictureBoxDark.BackColor = System.Drawing.SystemColors.ControlDark;
			this.uiPictureBoxDark.Dock = System.Windows.Forms.DockStyle.Right;
			this.uiPictureBoxDark.Location = new System.Drawing.Point(7, 0);
			this.uiPictureBoxDark.Name = "uiPictureBoxDark";
			this.uiPictureBoxDark.Size = new System.Drawing.Size(1, 46);
			this.uiPictureBoxDark.TabIndex = 1;
			this.uiPictureBoxDark.TabStop = false;
			// 
			// UserControlButtonSpacerRight10
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.uiPictureBoxDark,
																		  this.uiPictureBoxLight});
			this.DockPadding.Right = 1;
			this.Name = "UserControlButtonSpacerRight10";
			this.Size = new System.Drawing.Size(10, 46);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
