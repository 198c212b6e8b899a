/*
 * Overlays a NoKeyUpCombo on the grid cell while it is being edited, in place of the column's text
 * box. Edit records the row and data source and shows the combo. A committed selection or a click
 * sets _isEditing, and then either Commit or the combo losing focus writes the combo text into the
 * recorded row. Two optional callbacks report index changes and clicks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Controls
{
	public sealed class DataGridComboBoxColumn : DataGridFormattableTextBoxColumn
	{
		#region attribute

		private NoKeyUpCombo _comboBox;
		private CurrencyManager _source;
		private int _rowNum;
		private bool _isEditing;

		public NoKeyUpCombo ComboBox
		{
			get
			{
				return _comboBox;
			}
		}

		#endregion

		public DataGridComboBoxColumn(ComboValueChangedEventHandler valueChanging, ComboClickEventHandler click)
		{
			_source = null;
			_rowNum = 0;
			_isEditing = false;

			_valueChanging = valueChanging;
			_click = click;
			
			_comboBox = new NoKeyUpCombo();

			_comboBox.Leave += new EventHandler(comboBox_Leave);
			_comboBox.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);
			_comboBox.SelectionChangeCommitted += new EventHandler(comboBox_SelectionChangeCommitted);
			_comboBox.Click += new EventHandler(comboBox_Click);
		}

		/// <summary>
		/// Only editable columns swap in the combo; read-only cells keep the base text box
		/// behaviour.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);

			if (!ReadOnly)
			{
				_rowNum = rowNum;
				_source = source;

				_comboBox.Parent = TextBox.Parent;
				_comboBox.Text = TextBox.Text;
				_comboBox.Location = new Point(TextBox.Location.X - 1, TextBox.Location.Y - 1);
				_comboBox.Size = new Size(TextBox.Size.Width, _comboBox.Size.Height);

				// Removing before adding keeps exactly one subscription, even though Edit runs for
				// every cell edited.
				_comboBox.SelectedIndexChanged -= new EventHandler(comboBox_SelectedIndexChanged);
				_comboBox.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);

				TextBox.Visible = false;

				_comboBox.Visible = true;
				_comboBox.BringToFront();
				_comboBox.Focus();
			}
		}

		/// <summary>
		/// For an editable column this returns true whether or not a value was written; a value is
		/// written only after a selection or click has set _isEditing.
		/// </summary>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (!ReadOnly)
			{
				if (_isEditing)
				{
					_isEditing = false;
					SetColumnValueAtRow(dataSource, rowNum, _comboBox.Text);
				}
				return true;
			}
			else
			{
				return base.Commit (dataSource, rowNum);
			}
		}

		private void comboBox_Leave(object sender, System.EventArgs e)
		{
			if (!ReadOnly)
			{
				if (_isEditing)
				{
					SetColumnValueAtRow(_source, _rowNum, _comboBox.Text);
							
					_isEditing = false;

					Invalidate();
				}
				_comboBox.Hide();
			}
		}

		private ComboValueChangedEventHandler _valueChanging;
		private void comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( !ReadOnly && _valueChanging != null )
			{
				// This runs for every index change, including changes made in code, and passes the
				// row recorded by the latest Edit.
				_valueChanging(_rowNum, _comboBox.Text);
			}
		}
		
        private void comboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			if (!ReadOnly)
			{
				_isEditing = true;
				// Tells the grid the cell is dirty, so that the grid later calls Commit.
				base.ColumnStartedEditing(sender as System.Windows.Forms.Control);
			}
		}

		private ComboClickEventHandler _click;
		private void comboBox_Click(object sender, EventArgs e)
		{
			if (!ReadOnly)
			{
				_isEditing = true;
				if( this._click != null )
				{
					this._click();
				}
				_comboBox.Text = TextBox.Text;
			}
		}
	}
}
