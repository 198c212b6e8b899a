/*
 * Edits a numeric grid column through one NumericUpDown laid over the current cell instead of the
 * inherited text box. Edit loads the row's value into the spinner, falling back to Minimum when
 * that fails, moves it over the cell, records the CurrencyManager and row, and subscribes to the
 * grid's Scroll event. When the spinner loses focus, its value is written to the recorded row
 * through SetColumnValueAtRow and it is hidden. A scroll instead unsubscribes, hides it and ends
 * the edit. Most public properties forward straight to the spinner, and each value change goes to
 * the optional NumericUpDownValueChanged callback.
 */
namespace Garlario.Utilities.Gui.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// datagrid column with textboxes in their grid cells that are
    /// numeric up-down-controls
    /// </summary>
    public sealed class DataGridNumericUpDownColumn : DataGridFormattableTextBoxColumn
    {
        /// <summary>
        /// The one spinner shared by every cell of this column; it is moved over whichever cell is
        /// being edited and hidden afterwards.
        /// </summary>
        private NumericUpDown _numericUpDown;
        /// <summary>
        /// CurrencyManager and row of the last cell that Edit opened; numericUpDown_Leave writes
        /// the spinner's value back to this position.
        /// </summary>
        private CurrencyManager _source;
        private int _rowNum;
        /// <summary>
        /// Single callback that receives the spinner's new value on each change; assigning the
        /// property replaces any earlier callback, and null means nothing is called.
        /// </summary>
        private NumericUpDownValueChangedEventHandler _numericUpDownValueChanged;


        public NumericUpDown NumericUpDown
        {
            get { return _numericUpDown; }
        }

        public NumericUpDownValueChangedEventHandler NumericUpDownValueChanged
        {
            set { _numericUpDownValueChanged = value; }
            get { return _numericUpDownValueChanged; }
        }

        /// <summary>
        /// Each of these properties reads and writes the spinner directly, so a setting applies to
        /// every cell the column edits; the Category attribute only groups them in the designer's
        /// property grid.
        /// </summary>
        [
            Category("Data"),
        ]
        public int DecimalPlaces
        {
            set { _numericUpDown.DecimalPlaces = value; }
            get { return _numericUpDown.DecimalPlaces; }
        }

        [
            Category("Data"),
        ]
        public Decimal Increment
        {
            set { _numericUpDown.Increment = value; }
            get { return _numericUpDown.Increment; }
        }

        /// <summary>
        /// NumericUpDown keeps its Value inside Minimum..Maximum, so moving a bound here can also
        /// change Value.
        /// </summary>
        [
            Category("Data"),
        ]
        public Decimal Maximum
        {
            set { _numericUpDown.Maximum = value; }
            get { return _numericUpDown.Maximum; }
        }

        [
            Category("Data"),
        ]
        public Decimal Minimum
        {
            set { _numericUpDown.Minimum = value; }
            get { return _numericUpDown.Minimum; }
        }

        public object Tag
        {
            set { _numericUpDown.Tag = value; }
            get { return _numericUpDown.Tag; }
        }

        [
            Category("Data"),
        ]
        public bool ThousandsSeparator
        {
            set { _numericUpDown.ThousandsSeparator = value; }
            get { return _numericUpDown.ThousandsSeparator; }
        }


        [
            Category("Appearance"),
        ]
        public bool Hexadecimal
        {
            set { _numericUpDown.Hexadecimal = value; }
            get { return _numericUpDown.Hexadecimal; }
        }

        [
            Category("Appearance"),
        ]
        public RightToLeft RightToLeft
        {
            set { _numericUpDown.RightToLeft = value; }
            get { return _numericUpDown.RightToLeft; }
        }

        [
            Category("Appearance"),
        ]
        public HorizontalAlignment TextAlign
        {
            set { _numericUpDown.TextAlign = value; }
            get { return _numericUpDown.TextAlign; }
        }

        [
            Category("Appearance"),
        ]
        public LeftRightAlignment UpDownAlign
        {
            set { _numericUpDown.UpDownAlign = value; }
            get { return _numericUpDown.UpDownAlign; }
        }

        /// <summary>
        /// Setting a value outside Minimum..Maximum makes the spinner throw
        /// ArgumentOutOfRangeException, so set the range first.
        /// </summary>
        [
            Category("Appearance"),
        ]
        public Decimal Value
        {
            set { _numericUpDown.Value = value; }
            get { return _numericUpDown.Value; }
        }

        [
            Category("Behavior"),
        ]
        public bool InterceptArrowKeys
        {
            set { _numericUpDown.InterceptArrowKeys = value; }
            get { return _numericUpDown.InterceptArrowKeys; }
        }


        /// <summary>
        /// constructor
        /// </summary>
        public DataGridNumericUpDownColumn()
        {
            _source = null;
            _rowNum = 0;
            // The spinner is created once and has no parent until the first Edit places it beside
            // the grid's text box.
            _numericUpDown = new NumericUpDown();
            _numericUpDown.Leave += new EventHandler( numericUpDown_Leave );
            _numericUpDown.ValueChanged += new EventHandler( numericUpDown_ValueChanged );
        }


        /// <summary>
        /// Shows the spinner over an editable, visible cell and loads that cell's value; a
        /// read-only or hidden cell ends the edit instead.
        /// </summary>
        protected override void Edit( CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible )
        {
            if ( readOnly == false && cellIsVisible != false )
            {
                try
                {
                    // Convert.ToDecimal fails on DBNull or non-numeric text, and the spinner
                    // rejects out-of-range values; either way the catch falls back to Minimum,
                    // e.g. with range 0..100 a stored 250 opens as 0.
                    _numericUpDown.Value = System.Convert.ToDecimal( GetColumnValueAtRow( source, rowNum ) );
                }
                catch ( Exception )
                {
                    _numericUpDown.Value = _numericUpDown.Minimum;
                }

                // Sharing the text box's parent puts the spinner in the same coordinate space as
                // the cell bounds.
                _numericUpDown.Parent = TextBox.Parent;
                _numericUpDown.Location = bounds.Location;
                _numericUpDown.Size = bounds.Size;
                _numericUpDown.Show();
                _numericUpDown.BringToFront();
                _numericUpDown.Focus();

                // Recorded so numericUpDown_Leave can write back to this row; each Edit adds one
                // Scroll subscription, which Leave or DataGrid_Scroll removes again.
                _source = source;
                _rowNum = rowNum;

                DataGridTableStyle.DataGrid.Scroll += new EventHandler( DataGrid_Scroll );
            }
            else
            {
                EndEdit();
            }

            // On the read-only or hidden path the spinner is not visible, so the cell area is
            // repainted to show the stored value again.
            if ( _numericUpDown.Visible == false )
            {
                DataGridTableStyle.DataGrid.Invalidate( bounds );
            }
        }

        /// <summary>
        /// Ignores the passed value and stores the spinner's current value, formatted as a string,
        /// then commits; any exception is swallowed and the column is only repainted.
        /// </summary>
        protected override void SetColumnValueAtRow( CurrencyManager source, int rowNum, object value )
        {
            try
            {
                // value is just for interface compatibility here...
                base.SetColumnValueAtRow( source, rowNum, _numericUpDown.Value.ToString() );
                Commit( source, rowNum );
            }
            catch
            {
                Invalidate();
            }
        }


        // Event-Handler -------------------------------------------------------
        private void DataGrid_Scroll( System.Object sender, EventArgs e )
        {
            // Removing a freshly built delegate works because delegates compare by target and
            // method; the spinner is then hidden and the base edit is ended.
            DataGridTableStyle.DataGrid.Scroll -= new EventHandler( DataGrid_Scroll );
            _numericUpDown.Hide();
            EndEdit();
        }

        private void numericUpDown_Leave( System.Object sender, EventArgs e )
        {
            // The string argument is ignored by the override above, which reads the spinner
            // itself.
            SetColumnValueAtRow( _source, _rowNum, _numericUpDown.Value.ToString() );
            DataGridTableStyle.DataGrid.Scroll -= new EventHandler( DataGrid_Scroll );
            _numericUpDown.Hide();
        }

        private void numericUpDown_ValueChanged( System.Object sender, EventArgs e )
        {
            if ( _numericUpDownValueChanged != null )
            {
                _numericUpDownValueChanged( _numericUpDown.Value );
            }
        }
    }
}
