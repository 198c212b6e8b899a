/*
 * Paints a control whose face is one of five images chosen by interaction state, with optional
 * centred text on top. Mouse, keyboard, focus and enabled-state handlers all call ChangeState.
 * ChangeState indexes the image array by the States value, swaps Normal for Default when the
 * default flag is set, and repaints. SetImages must run first with one image per States value;
 * until then ChangeState only repaints, and nothing but text is drawn. Space, or Return on a
 * default button, raises Click when the key is released.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Buttons.Misc
{
	/// <summary>
	/// Summary description for MultiImageButton.
	/// </summary>
	public class MultiImageButton : System.Windows.Forms.Control
	{
		#region enums

		/// <summary>
		/// The numeric values double as indices into the array given to SetImages, so that array
		/// must follow this order: Selected at 0 through Normal at 4.
		/// </summary>
		public enum States
		{
			// Please DO NOT CHANGE THE NUMERICAL ORDER (defined in specification)!!!
			Selected = 0,
			Inactive = 1,
			Default = 2,
			Pressed = 3,
			Normal = 4
		};

		#endregion

		#region attributes
		
		/// <summary>
		/// The images of all possible states.
		/// </summary>
		private Image[] _images;

		/// <summary>
		/// The current image.
		/// </summary>
		private Image _selImage;

		/// <summary>
		/// Boolean flag which indicates if this button's default stats is default.
		/// </summary>
		private bool _defaultButton;
		#endregion

		/// <summary>
		/// Standard contructor
		/// </summary>
		public MultiImageButton()
		{
			// A transparent BackColor needs SupportsTransparentBackColor. UserPaint with
			// AllPaintingInWmPaint and DoubleBuffer lets OnPaint draw the whole face off-screen in
			// one pass.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			this.BackColor = Color.FromArgb(0, 0, 0, 0);
			this.Text = string.Empty;
		}

		/// <summary>
		/// Setter of the images.
		/// </summary>
		public void SetImages(Image[] inImages)
		{
			// ChangeState sets _selImage to the Normal (or Default) image, and that image's size
			// becomes the control's size. Every image is drawn at its own size from the top-left,
			// so larger ones are cut off at the control bounds.
			_images = inImages;
			this.ChangeState(MultiImageButton.States.Normal);
			this.Size = new Size(_selImage.Width, _selImage.Height);
		}

		/// <summary>
		/// Getter of the images.
		/// </summary>
		public Image[] GetImages()
		{
			return _images;
		}

		#region window messages handlers
		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged (e);
			this.ChangeState(this.Enabled ? MultiImageButton.States.Normal : MultiImageButton.States.Inactive);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);
			this.ChangeState(MultiImageButton.States.Pressed);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);
			if (this.Enabled) {
				this.ChangeState(MultiImageButton.States.Normal);
			}
		}

		/// <summary>
		/// Space always counts as a trigger; Return counts only while the Default property has been
		/// set to true.
		/// </summary>
		private bool IsTrigger(Keys inKeyCode) {
			return ((inKeyCode == Keys.Space) ||
				((this._defaultButton)
				&&
				((inKeyCode == Keys.Return) || (inKeyCode == Keys.Return)) ));
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown (e);
			if(IsTrigger(e.KeyCode)) {
				this.ChangeState(MultiImageButton.States.Pressed);
			}
		}

		protected override void OnKeyUp(KeyEventArgs e) {
			lock(this){
				Console.WriteLine("OnKeyUp at " + DateTime.Now.ToString());
			if (this.Enabled) {
				// Click is raised on release rather than on press, and only when no earlier
				// handler marked the key as handled.
				if((IsTrigger(e.KeyCode)) && (!e.Handled)) {
					base.OnClick(e);
					e.Handled=true;
					this.ChangeState(this.Enabled ? MultiImageButton.States.Normal : MultiImageButton.States.Inactive);
				}
				// ignore tabulator key
				else if (e.KeyCode != Keys.Tab)
				{
					this.ChangeState(this.Enabled ? MultiImageButton.States.Normal : MultiImageButton.States.Inactive);
				}
			}
			}
			base.OnKeyUp (e);
		}
		protected override void OnClick(EventArgs e) {
			lock(this){
			base.OnClick (e);
			}
		}

		protected override void OnMouseEnter(EventArgs e) {
			// Hovering and focusing share the Selected image.
			base.OnMouseEnter (e);
			this.ChangeState(MultiImageButton.States.Selected);
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave (e);
			this.ChangeState(this.Enabled ? MultiImageButton.States.Normal : MultiImageButton.States.Inactive);
		}

		protected override void OnEnter(EventArgs e) {
			base.OnEnter (e);
			this.ChangeState(MultiImageButton.States.Selected);
		}

		protected override void OnLeave(EventArgs e) {
			base.OnLeave (e);
			this.ChangeState(this.Enabled ? MultiImageButton.States.Normal : MultiImageButton.States.Inactive);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint (e);
			Graphics g;

			if (_selImage != null) {
				g = e.Graphics;
				g.DrawImage(_selImage, new Rectangle(this.ClientRectangle.Location, _selImage.Size) );
			}

			if (this.Text != string.Empty) {
				e.Graphics.TextRenderingHint=System.Drawing.Text.TextRenderingHint.AntiAlias;
				// Centring example: a control 100 pixels wide with text 40 pixels wide gives x =
				// 50 - 20 = 30.
				SizeF textSize = e.Graphics.MeasureString(base.Text, base.Font);
				e.Graphics.DrawString(this.Text, 
					base.Font, new SolidBrush(this.ForeColor), 
					new Point(
						(int)(this.Width / 2.0 - textSize.Width / 2.0),
						(int)(this.Height / 2.0 - textSize.Height / 2.0)));
			}
		}
		#endregion  // window messages handlers
 
		/// <summary>
		/// Make the specified image visible.
		/// </summary>
		/// <param name="inState">The image to make visible.</param>
		public void ChangeState(MultiImageButton.States inState) {
			// The lookup happens only when the array length equals the number of States names
			// (five); otherwise the previous image stays, though the control still repaints.
			if ((_images != null) && (_images.Length == Enum.GetNames(typeof(MultiImageButton.States)).Length)) {
				// For a default button, ChangeState(Normal) shows _images[2].
				if ((inState == MultiImageButton.States.Normal) && (this._defaultButton)) {
					inState = MultiImageButton.States.Default;
				}
				_selImage = _images[(int) inState];
			}
			Refresh();
		}

		/// <summary>
		/// Setter of the IsDefault bool flag
		/// </summary>
		public bool Default {
			set {
				this._defaultButton = value;
				this.ChangeState(this._defaultButton ? MultiImageButton.States.Default : MultiImageButton.States.Normal);			
			}
		}
	}
}
