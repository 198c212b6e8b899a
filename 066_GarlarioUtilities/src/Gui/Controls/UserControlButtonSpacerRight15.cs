/*
 * Draws a fixed 15×46 spacer with a two-pixel vertical edge at its right: a dark line just left of
 * a light line, held one pixel in from the edge by the right dock padding.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Controls
{
    public sealed class UserControlButtonSpacerRight15 : UserControl
    {
        private PictureBox uiPictureBoxLight;
        private PictureBox uiPictureBoxDark;
        private Container components = null;

        public UserControlButtonSpacerRight15()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            uiPictureBoxLight = new PictureBox();
            uiPictureBoxDark = new PictureBox();
            SuspendLayout();
            //
            // uiPictureBoxLight
            //
            uiPictureBoxLight.BackColor = SystemColors.ControlLightLight;
            uiPictureBoxLight.Dock = DockStyle.Right;
            uiPictureBoxLight.Location = new Point(13, 0);
            uiPictureBoxLight.Name = "uiPictureBoxLight";
            uiPictureBoxLight.Size = new Size(1, 46);
            uiPictureBoxLight.TabIndex = 0;
            uiPictureBoxLight.TabStop = false;
            //
            // uiPictureBoxDark
            //
            uiPictureBoxDark.BackColor = SystemColors.ControlDark;
            uiPictureBoxDark.Dock = DockStyle.Right;
            uiPictureBoxDark.Location = new Point(12, 0);
            uiPictureBoxDark.Name = "uiPictureBoxDark";
            uiPictureBoxDark.Size = new Size(1, 46);
            uiPictureBoxDark.TabIndex = 1;
            uiPictureBoxDark.TabStop = false;
            //
            // UserControlButtonSpacerRight15
            //
            Controls.Add(uiPictureBoxDark);
            Controls.Add(uiPictureBoxLight);
            DockPadding.Right = 1;
            Name = "UserControlButtonSpacerRight15";
            Size = new Size(15, 46);
            ResumeLayout(false);
        }
    }
}
