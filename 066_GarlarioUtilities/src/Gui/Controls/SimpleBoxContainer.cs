/*
 * Draws a bordered box whose client area is split into an upper and a lower part, each filled with
 * a solid colour or a linear gradient, and lets it hold child controls. Each appearance setter
 * calls Invalidate(true), and OnInvalidated and OnSizeChanged then drop the cached bitmap. OnPaint
 * rebuilds that bitmap from the current fields and copies it to the screen. GradientPercentage
 * sets where the split falls, along the axis chosen by GradientAngle. The gradient brushes are
 * kept between paints and rebuilt when the stored rectangle no longer matches the client size.
 * After drawing, child controls whose type name contains TransparentLabel are invalidated so they
 * repaint over the new background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;

namespace Garlario.Utilities.Gui.Controls
{
	/// <summary>
	/// ParentControlDesigner lets the designer treat the box as a container, so controls can be
	/// dropped onto it.
	/// </summary>
	[Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
	public class SimpleBoxContainer : UserControl
	{

		#region Enums
		/// <summary>
		/// OnPaint only draws for Box; for the other values it copies an empty, transparent bitmap.
		/// </summary>
		public enum LineStyle : int
		{
			None,
			Vertical,
			Horizontal,
			Box
		}

		/// <summary>
		/// Horizontal maps to a 0 degree gradient and a split along the width; Vertical maps to 90
		/// degrees and a split along the height.
		/// </summary>
		public enum GradientDirection
		{
			Horizontal = 1,
			Vertical = 2
		}
		#endregion
	
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Size the cached gradient brushes were built for; OnInvalidated resets it to Empty, so
        /// the next Box paint sees a mismatch and rebuilds them.
        /// </summary>
        private Rectangle _previousRectangle;
		
		#region Members



		private Color _color = Color.Black;
		private Color _fillColor = Color.Transparent;
		private Color _gradient = Color.Transparent;
		private GradientDirection _gradientAngle = GradientDirection.Vertical;
		private Color _fillColor2 = Color.Transparent;
		private Color _gradient2 = Color.Transparent;
		private LineStyle _lineStyle;
		private int _lineWidth;
        /// <summary>
        /// Gradient brushes cached across paints; they are only assigned when UseGradient is true
        /// at rebuild time.
        /// </summary>
        private Brush _upperBrush;
        private Brush _lowerBrush;
        private bool _fitToParent;
        private bool _useGradient;
		/// <summary>
		/// Cached rendering of the fill and border, sized to the client area; null means OnPaint
		/// must draw it again.
		/// </summary>
		private Bitmap _backBuffer;
        /// <summary>
        /// Percent of the client width or height given to the upper part; 0 lets the upper part
        /// cover everything and leaves the lower fill unused.
        /// </summary>
        private int _percentage = 0;
		#endregion

		#region Properties


        [Category("Custom")]
        public GradientDirection GradientAngle
        {
            get
            {
                return _gradientAngle;
            }
            set
            {
                _gradientAngle = value;
                this.Invalidate(true);
            }
        }

        [Category("Custom"), Description("When set to 0, only the first gradient colors are used")]
        public int GradientPercentage
        {
            get
            {
                return _percentage;
            }
            set
            {
                _percentage = value;
                this.Invalidate(true);
            }
        }

		[Category("Custom")]
        public bool FitToParent
        {
            get
            {
                return _fitToParent;
            }
            set
            {
                _fitToParent = value;
                this.Invalidate(true);
            }
        }

        [Category("Custom")]
        public bool UseGradient
        {
            get
            {
                return _useGradient;
            }
            set
            {
                _useGradient = value;
                this.Invalidate(true);

                // Altering the stored size stops it matching the current client size, which is
                // what triggers a brush rebuild on the next Box paint.
                _previousRectangle.Width += 1;
                _previousRectangle.Height += 1;
            }
        }

		[Category("Custom")]
		public Color FillColor
		{
			get
			{
                return _fillColor;
			}
			set
			{
                _fillColor = value;
				this.Invalidate(true);
			}
		}

		[Category("Custom")]
        public Color FillColor2
		{
			get
			{
                return _fillColor2;
			}
			set
			{
                _fillColor2 = value;
				this.Invalidate(true);
			}
		}

		[Category("Custom")]
        public Color Gradient
		{
			get
			{
                return _gradient;
			}
			set
			{
                _gradient = value;
				this.Invalidate(true);
			}
		}

		[Category("Custom")]
        public Color Gradient2
		{
			get
			{
                return _gradient2;
			}
			set
			{
                _gradient2 = value;
				this.Invalidate(true);
			}
		}

		[Category("Custom")]
		public Color LineColor
		{
			get
			{
				// A transparent line colour is replaced by the parent's back colour and stored, so
				// later reads return that colour; this read needs Parent to be set.
				if(_color == Color.Transparent)
					_color = this.Parent.BackColor;
	  
				return _color;
			}
			set
			{
				_color = value;
				this.Invalidate(true);
			}
		}

		[Category("Custom")]
		public int LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				_lineWidth = value;
				this.Invalidate(true);
			}
		}

		[Browsable(false)]
		public LineStyle Style
		{
			get
			{
				return _lineStyle;
			}

			set
			{
				// A box no larger than its line width has no interior, so the control is first
				// resized to 50 by 50; for example, LineWidth 4 with Width 3 triggers the resize.
				if(value == LineStyle.Box && (this.Width <= LineWidth || this.Height <= LineWidth))
				{
					this.Height = 50;
					this.Width  = 50;
				}
	  
				_lineStyle = value;
				this.Invalidate(true);
			}
		}

        #endregion
	
		public SimpleBoxContainer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Opaque stops the system from painting the background, so the bitmap from OnPaint has
            // to cover the client area; ResizeRedraw repaints the whole control on every resize.
            this.SetStyle(ControlStyles.Opaque, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
       
            // Going through the property runs the Box size check; with the 304 by 264 size from
            // InitializeComponent and LineWidth 0, no resize happens.
            this.Style = LineStyle.Box;
			this.GradientAngle = GradientDirection.Vertical;
            
			this.Invalidate(true);
		}

		#region Dispose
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
		#endregion

		#region Paint Events

        protected override void InitLayout() 
        {
            base.InitLayout(); 

            // The fallbacks below read the parent, so nothing happens until the control has one.
            if(this.Parent == null)
                return;

            if(_fillColor == Color.Transparent)
                _fillColor = this.Parent.BackColor;

            // A None style becomes a borderless vertical Box, and the control is centred
            // horizontally with its top at the parent's vertical middle. The fields are written
            // directly, bypassing the setters.
            if(this._lineStyle == LineStyle.None)
            {
                _lineStyle = LineStyle.Box; 

                _lineWidth      = 0; 
                _gradientAngle  = GradientDirection.Vertical;

                this.Left       = (this.Parent.Width / 2) - (this.Width / 2);
                this.Top        = this.Parent.Height / 2;

                this.Invalidate(true);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // A bitmap of the old size cannot be reused, so it is discarded and rebuilt on the
            // next paint.
            if(_backBuffer != null)
            {
                _backBuffer.Dispose();
                _backBuffer = null;
            }
          
            base.OnSizeChanged (e);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // The setters invalidate after a change of appearance, so the buffer and the
            // gradient brushes are built anew on the next paint.
            if(_backBuffer != null)
            {
                _backBuffer.Dispose();
                _backBuffer = null;
            }
            _previousRectangle = Rectangle.Empty;

            base.OnInvalidated(e);
        }

		protected override void OnPaint(PaintEventArgs e)
		{
            System.Windows.Forms.Form form = this.FindForm();

            // Nothing is painted without a containing form or while that form is minimized.
            if(form == null || form.WindowState == FormWindowState.Minimized)
                return;

			// Effects at design-time need to update every repaint

			if(_backBuffer == null || this.DesignMode)
			{	
				// A new bitmap starts transparent, and only the Box branch draws into it.
				_backBuffer = new Bitmap(this.ClientSize.Width,
					this.ClientSize.Height);

				Graphics doubleBuffer = Graphics.FromImage(_backBuffer);
				Pen borderPen = new Pen(_color, this._lineWidth);

				if(_lineStyle == LineStyle.Box)
				{
					Rectangle upperRect = this.ClientRectangle;
					Rectangle lowerRect = this.ClientRectangle;

					// The gradient brushes are tied to the rectangles they were built for, so they
					// are rebuilt only when the client size changes or the control was invalidated.
					bool resetBrush = (this.ClientRectangle.Height != _previousRectangle.Height || this.ClientRectangle.Width != _previousRectangle.Width) ? true : false;

                    // Horizontal example: a client width of 200 at 30 percent gives 2 * 30 = 60
                    // for the upper width. The lower part then starts at x 59 with width 200 - 60
                    // + 1 = 141, so the two parts overlap by one pixel.
                    if(_percentage > 0)
                    {
                        if(_gradientAngle == GradientDirection.Horizontal)
                        {
                            upperRect.Width = Convert.ToInt32((decimal.Divide(this.ClientRectangle.Width, 100)) * _percentage);

                            // Convert.ToInt32 rounds half to even, so a height of 5 at 10 percent
                            // gives 0.5, which rounds to 0; the minimum of 1 keeps the upper part
                            // non-empty.
                            if(upperRect.Width == 0)
                                upperRect.Width = 1;

                            lowerRect.Location = new Point(upperRect.Width - 1, lowerRect.Location.Y);
                       
                            lowerRect.Width    = this.ClientRectangle.Width - upperRect.Width + 1;
                        }
                        else
                        {
                            upperRect.Height = Convert.ToInt32((decimal.Divide(this.ClientRectangle.Height, 100)) * _percentage);

                            if(upperRect.Height == 0)
                                upperRect.Height = 1;

                            lowerRect.Location = new Point(lowerRect.Location.X, upperRect.Height - 1);
                       
                            lowerRect.Height    = this.ClientRectangle.Height - upperRect.Height + 1;
                        }
                    }

					if(resetBrush)
					{
						_previousRectangle = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
                        
						if(_useGradient)
						{
							// The upper part runs from FillColor to Gradient and the lower from
							// Gradient2 to FillColor2, each across its own rectangle.
							_upperBrush = new LinearGradientBrush(upperRect, _fillColor, _gradient, (_gradientAngle == GradientDirection.Horizontal ? 0 : 90), false);
                            _lowerBrush = new LinearGradientBrush(lowerRect, _gradient2, _fillColor2, (_gradientAngle == GradientDirection.Horizontal ? 0 : 90), false);
						}
					}

                    Brush upper, lower;
					
                    if(_useGradient)
                    {
                        upper = _upperBrush;
                        lower = _lowerBrush;
                    }
                    else
                    {
                        upper = new SolidBrush(_fillColor);
                        lower = new SolidBrush(_fillColor2);
                    }

                    // The lower part is painted first, so the upper fill covers the shared pixel.
                    if(_percentage > 0)
                        doubleBuffer.FillRectangle(lower, lowerRect);

					doubleBuffer.FillRectangle(upper, upperRect);

					// Take the remainder of the Width / 2 and add to 0 or 1

					decimal remainder = decimal.Remainder(_lineWidth, new Decimal(2));
					// The pen draws centred on the outline, so each rectangle is inset by half the
					// width, and odd widths above 1 get one pixel back. Width 3 offsets by 1 and
					// shrinks a 200 wide rectangle to 198. Width 1 offsets by 0 and gives 199,
					// since DrawRectangle covers width + 1 pixels.
					int addition = 0;

					if(remainder != 0 && _lineWidth != 1)
						addition = 1;

					upperRect.Offset(_lineWidth / 2, _lineWidth / 2);

					upperRect.Height -= _lineWidth;
                    upperRect.Height += addition;

					upperRect.Width  -= _lineWidth;
                    upperRect.Width  += addition;

					if(_lineWidth > 0)
						doubleBuffer.DrawRectangle(borderPen, upperRect);

                    // The lower outline gets the same inset; at percentage 0 it equals the upper
                    // outline, so the same border is drawn twice.
                    lowerRect.Offset(_lineWidth / 2, _lineWidth / 2);

					lowerRect.Height -= _lineWidth;
                    lowerRect.Height += addition;

					lowerRect.Width  -= _lineWidth;
                    lowerRect.Width  += addition;

					if(_lineWidth > 0)
						doubleBuffer.DrawRectangle(borderPen, lowerRect);
				}

				doubleBuffer.Dispose();
			}
			// Outside design mode the stored image is reused until a resize or an invalidation
			// discards it.
			e.Graphics.DrawImageUnscaled(_backBuffer, 0, 0);

            // redraw the controls if they are transparent

            if(this.Controls != null)
            {
                // Only children whose bounds test against this paint's clip succeeds, and whose
                // type name contains TransparentLabel, are invalidated so they redraw over the
                // freshly copied background.
                foreach(Control control in this.Controls)
                {
                    if(e.Graphics.ClipBounds.IntersectsWith(control.ClientRectangle))
                    {
                        string name = control.GetType().Name;
                        int i = name.IndexOf("TransparentLabel");

                        if(i >= 0)
                            control.Invalidate(true);
                    }
                }
            }
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// SimpleBoxContainer
			// 

			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "SimpleBoxContainer";
			this.Size = new System.Drawing.Size(304, 264);
        }
		#endregion
	}
}
