/*
 * Draws anti-aliased text on a transparent, double-buffered user control, placing it by one of
 * nine ContentAlignment values. Changes to the text, the alignment or right-to-left each call
 * Refresh. OnPaint measures the text through TextSize, turns the alignment into a horizontal and a
 * vertical position, and draws into a rectangle of the measured size. SetOptimalHeight reuses the
 * same measurement to size the control.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Statics
{
	public class SmoothLabel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Backs TextAlign; the RightToLeft setter also overwrites it, so whichever of the two
		/// setters runs last wins.
		/// </summary>
		ContentAlignment Alignment = ContentAlignment.TopLeft;

		private enum Pos {
			Start,
			Center,
			End
		}

		public SmoothLabel() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// SupportsTransparentBackColor must be set before the alpha-0 BackColor below, since
			// WinForms rejects a transparent back color on a control without this style.
			this.SetStyle(	ControlStyles.SupportsTransparentBackColor,true);
			this.SetStyle(	ControlStyles.UserPaint							,true);
			this.SetStyle(	ControlStyles.AllPaintingInWmPaint				,true);
			this.SetStyle(	ControlStyles.DoubleBuffer						,true);
			this.SetStyle(	ControlStyles.CacheText							,true);
			this.BackColor= Color.FromArgb(0,0,0,0);
			this.TabStop=false;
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

		[DefaultValue(false), Category("Appearance"), Bindable(true), Localizable(true)]
		public ContentAlignment TextAlign {
			get {
				return Alignment;
			}
			set {
				Alignment = value;
				Refresh();
			}
		}

		[Bindable(true), Category("Appearance"), Localizable(true), DefaultValue(false)]
		public String Label {
			get {
				return Text;
			}
			set {
				Text=value;
			}
		}

		public override RightToLeft RightToLeft {
			get {
				return base.RightToLeft ;
			}
			set {
				base.RightToLeft = value;
				// Setting RightToLeft discards any alignment chosen earlier: Yes gives TopRight,
				// and every other value gives TopLeft.
				Alignment = (value == RightToLeft.Yes) ? ContentAlignment.TopRight : ContentAlignment.TopLeft;
				Refresh();
			}
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged (e);
			Refresh ();
		}

		protected override void OnPaint(PaintEventArgs e) { 
			base.OnPaint (e);

			e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

			SizeF sf = TextSize;

			Pos hpos = Pos.Center;
			Pos vpos = Pos.Center;

			float x = 0;
			float y = 0;

			// Each ContentAlignment value maps to a horizontal and a vertical Pos; both start as
			// Center, so a value outside the nine cases draws centred.
			switch (Alignment) {
				case ContentAlignment.BottomCenter:
					hpos = Pos.Center;
					vpos = Pos.End;
					break;
				case ContentAlignment.BottomLeft:
					hpos = Pos.Start;
					vpos = Pos.End;
					break;
				case ContentAlignment.BottomRight:
					hpos = Pos.End;
					vpos = Pos.End;
					break;
			
				case ContentAlignment.MiddleCenter:
					hpos = Pos.Center;
					vpos = Pos.Center;
					break;
				case ContentAlignment.MiddleLeft:
					hpos = Pos.Start;
					vpos = Pos.Center;
					break;
				case ContentAlignment.MiddleRight:
					hpos = Pos.End;
					vpos = Pos.Center;
					break;
			
				case ContentAlignment.TopCenter:
					hpos = Pos.Center;
					vpos = Pos.Start;
					break;
				case ContentAlignment.TopLeft:
					hpos = Pos.Start;
					vpos = Pos.Start;
					break;
				case ContentAlignment.TopRight:
					hpos = Pos.End;
					vpos = Pos.Start;
					break;
			}

			switch (hpos) {
				case Pos.Start:
					x = 0;
					break;
				case Pos.Center:
					// Width/2 is integer division before the float subtraction: Width 101 and a
					// text 40 wide give 50 - 20 = 30.
					x = Width/2 - sf.Width/2;
					break;
				case Pos.End:
					x = Width - sf.Width;
					break;
			}

			switch (vpos) {
				case Pos.Start:
					y = 0;
					break;
				case Pos.Center:
					y = Height/2 - sf.Height/2;
					break;
				case Pos.End:
					// End puts the text bottom on the control bottom; text taller than the control
					// gets a negative y and loses its top part.
					y = Height - sf.Height;
					break;
			}

			// Draw string to screen.
			e.Graphics.DrawString(Text,Font,new SolidBrush(ForeColor),new RectangleF(x, y, sf.Width, sf.Height));

		}

		public SizeF TextSize {
			get {
				using (Graphics g = Graphics.FromHwnd(Handle)) {
				
					// The control width is the wrap limit, so long text reports a multi-line
					// height.
					SizeF ret = g.MeasureString(Text, Font, Width);
				
					return ret;
				}
			}
		}

		public int SetOptimalHeight() {
			// The cast truncates: a text height of 20 gives Height 34, and 21 gives 35.7, stored
			// as 35.
			Height = (int)(TextSize.Height*1.7);
			
			return Height;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
