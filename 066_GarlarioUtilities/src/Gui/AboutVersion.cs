using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace Garlario.Utilities.Gui
{
	/// <summary>
	/// Summary description for AboutVersion.
	/// </summary>
	public sealed class AboutVersion : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button uibtnClose;
		private System.Windows.Forms.PictureBox uipicLogo;
		private System.Windows.Forms.Label uilblTitle;
		private System.Windows.Forms.Label uilblVersion;
		private System.Windows.Forms.Label uilblCopyRight;
		private System.Windows.Forms.Label uilblDescription;
		/// <summary>
		//// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		private Assembly _assembly;

		public AboutVersion()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// GetCallingAssembly yields the assembly whose code called this constructor, so the
			// labels describe that caller rather than this library.
			_assembly = Assembly.GetCallingAssembly();

			uilblTitle.Text = (ReadAttribute(typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute)?.Title ?? String.Empty;
			uilblDescription.Text = (ReadAttribute(typeof(AssemblyDescriptionAttribute)) as AssemblyDescriptionAttribute)?.Description ?? String.Empty;
			string[] sections = _assembly.FullName.Split(",".ToCharArray());
			string[] sl1Version = sections[1].Split("=".ToCharArray());
			uilblVersion.Text = "Version: " + sl1Version[1];

			uilblCopyRight.Text = (ReadAttribute(typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute)?.Copyright ?? String.Empty;

			// Replaces the caption set in InitializeComponent with the running product's name.
			Text = Application.ProductName + " version info";

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutVersion));
			this.uibtnClose = new System.Windows.Forms.Button();
			this.uipicLogo = new System.Windows.Forms.PictureBox();
			this.uilblTitle = new System.Windows.Forms.Label();
			this.uilblVersion = new System.Windows.Forms.Label();
			this.uilblCopyRight = new System.Windows.Forms.Label();
			this.uilblDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// uibtnClose
			// 
			this.uibtnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.uibtnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.uibtnClose.Location = new System.Drawing.Point(97, 240);
			this.uibtnClose.Name = "uibtnClose";
			this.uibtnClose.Size = new System.Drawing.Size(64, 23);
			this.uibtnClose.TabIndex = 0;
			this.uibtnClose.Text = "Close";
			this.uibtnClose.Click += new System.EventHandler(this.uibtnClose_Click);
			// 
			// uipicLogo
			// 
			this.uipicLogo.Image = ((System.Drawing.Image)(resources.GetObject("uipicLogo.Image")));
			this.uipicLogo.Location = new System.Drawing.Point(32, 16);
			this.uipicLogo.Name = "uipicLogo";
			this.uipicLogo.Size = new System.Drawing.Size(192, 72);
			this.uipicLogo.TabIndex = 1;
			this.uipicLogo.TabStop = false;
			// 
			// uilblTitle
			// 
			this.uilblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.uilblTitle.Location = new System.Drawing.Point(32, 96);
			this.uilblTitle.Name = "uilblTitle";
			this.uilblTitle.Size = new System.Drawing.Size(192, 23);
			this.uilblTitle.TabIndex = 2;
			this.uilblTitle.Text = "Title";
			this.uilblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uilblVersion
			// 
			this.uilblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uilblVersion.Location = new System.Drawing.Point(32, 176);
			this.uilblVersion.Name = "uilblVersion";
			this.uilblVersion.Size = new System.Drawing.Size(192, 23);
			this.uilblVersion.TabIndex = 3;
			this.uilblVersion.Text = "Version";
			this.uilblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uilblCopyRight
			// 
			this.uilblCopyRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uilblCopyRight.Location = new System.Drawing.Point(32, 208);
			this.uilblCopyRight.Name = "uilblCopyRight";
			this.uilblCopyRight.Size = new System.Drawing.Size(192, 23);
			this.uilblCopyRight.TabIndex = 4;
			this.uilblCopyRight.Text = "Copyright";
			this.uilblCopyRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uilblDescription
			// 
			this.uilblDescription.Location = new System.Drawing.Point(16, 120);
			this.uilblDescription.Name = "uilblDescription";
			this.uilblDescription.Size = new System.Drawing.Size(232, 40);
			this.uilblDescription.TabIndex = 5;
			this.uilblDescription.Text = "Description";
			this.uilblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AboutVersion
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(258, 272);
			this.Controls.Add(this.uilblDescription);
			this.Controls.Add(this.uilblCopyRight);
			this.Controls.Add(this.uilblVersion);
			this.Controls.Add(this.uilblTitle);
			this.Controls.Add(this.uipicLogo);
			this.Controls.Add(this.uibtnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "AboutVersion";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = " DashBoard version info";
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Returns the first matching attribute, or null when there is none, which the constructor
		/// turns into an empty label.
		/// </summary>
		private System.Attribute ReadAttribute(System.Type attributeToGet)
		{
			object[] customAttributes = _assembly.GetCustomAttributes(attributeToGet, true);
			if((customAttributes == null) || (customAttributes.Length == 0))
			{
				return null;
			}
			return ((System.Attribute)(customAttributes[0]));
		}

		private void uibtnClose_Click(object sender, System.EventArgs e)
		{
			// Hiding keeps the form instance alive, so the same object can be shown again.
			this.Hide();
		}
	}
}
