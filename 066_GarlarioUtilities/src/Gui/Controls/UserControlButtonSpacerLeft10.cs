using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Controls
{
	/// <summary>
	/// Summary description for UserControlButtonSpacerLeft10.
	/// </summary>
	public sealed class UserControlButtonSpacerLeft10 : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox uiPictureBoxLight;
		private System.Windows.Forms.PictureBox uiPictureBoxDark;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UserControlButtonSpacerLeft10()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
		private void InitializeComponent() {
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
			// UserControlButtonSpacerLeft10
			// 
			this.Controls.Add(this.uiPictureBoxLight);
			this.Controls.Add(this.uiPictureBoxDark);
			this.DockPadding.Left = 1;
			this.Name = "UserControlButtonSpacerLeft10";
			this.Size = new System.Drawing.Size(10, 46);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
