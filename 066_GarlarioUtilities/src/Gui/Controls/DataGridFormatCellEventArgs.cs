namespace Garlario.Utilities.Gui.Controls
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Arguments of the SetCellFormat event: handlers may change the font and brushes of one cell
	/// or ask for the base class drawing.
	/// </summary>
	public class DataGridFormatCellEventArgs : EventArgs
	{
		private string _mappingName;
		private int _rowNum;
		private Font _textFont;
		private Brush _backBrush;
		private Brush _foreBrush;
		private bool _useBaseClassDrawing;

		public DataGridFormatCellEventArgs(string mappingName, int rowNum, Font font, Brush backBrush, Brush foreBrush)
		{
			_mappingName = mappingName;
			_rowNum = rowNum;
			_textFont = font;
			_backBrush = backBrush;
			_foreBrush = foreBrush;
			_useBaseClassDrawing = false;
		}

		public string MappingName
		{
			get { return _mappingName; }
		}

		public int RowNum
		{
			get { return _rowNum; }
		}

		public Font TextFont
		{
			get { return _textFont; }
			set { _textFont = value; }
		}

		public Brush BackBrush
		{
			get { return _backBrush; }
			set { _backBrush = value; }
		}

		public Brush ForeBrush
		{
			get { return _foreBrush; }
			set { _foreBrush = value; }
		}

		public bool UseBaseClassDrawing
		{
			get { return _useBaseClassDrawing; }
			set { _useBaseClassDrawing = value; }
		}
	}
}
