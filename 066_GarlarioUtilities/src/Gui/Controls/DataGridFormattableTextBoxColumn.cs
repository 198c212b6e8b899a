namespace Garlario.Utilities.Gui.Controls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;


	/// <summary>
	/// This class sets the format of a datagric cell with the pattern defined
	/// in the Format property.
	/// </summary>
	public class DataGridFormattableTextBoxColumn : DataGridTextBoxColumn
	{
		public DataGridFormattableTextBoxColumn()
		{
		}
		
		/// <summary>
		/// This event is raised on every cell paint, once per visible cell per repaint, so handlers
		/// run very often.
		/// </summary>
		public event FormatCellEventHandler SetCellFormat;

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			// New arguments are built for each paint from the grid font and the given brushes.
			// Handlers may replace the font and brushes or ask for base drawing.
			DataGridFormatCellEventArgs e = new DataGridFormatCellEventArgs(
				MappingName,
				rowNum,
				DataGridTableStyle.DataGrid.Font,
				backBrush,
				foreBrush);
			if (SetCellFormat != null)
				SetCellFormat(this, e);
			if (e.UseBaseClassDrawing) 
				base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
			else
				DrawCell(g, source, rowNum, bounds, e.TextFont, e.ForeBrush, e.BackBrush);

			// Release the created GDI+ font if one was created for us
			if (e.TextFont != DataGridTableStyle.DataGrid.Font) 
				e.TextFont.Dispose();
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
		}

		private void DrawCell(
			Graphics g, 
			CurrencyManager source, 
			int rowNum, 
			Rectangle bounds, 
			Font textFont, 
			Brush foreBrush, 
			Brush backBrush)
		{
			// Fill the cell with its background
			g.FillRectangle(backBrush, bounds);

			// Get string to render from raw data cell
			object val = this.GetColumnValueAtRow(source, rowNum);
			string text = string.Empty;
			// Format applies only to double, float and decimal, and other values such as int are
			// drawn with plain ToString. For example, 3.14159 with Format "N2" gives "3.14", with
			// the current culture's decimal separator.
			if(val is double)
				text = Convert.ToDouble(val).ToString(Format);
			else if(val is float)
				text = Convert.ToSingle(val).ToString(Format);
			else if (val is decimal)
				text = Convert.ToDecimal(val).ToString(Format);
			else
				text = val.ToString();

			// Render the free-format string
			g.DrawString(text, textFont, foreBrush, bounds.X, bounds.Y);
		}
	}
}
