using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

using System.Globalization;
using System.Reflection;
using Garlario.LoggerWrapper;
using System.Xml.XPath;



namespace Garlario.Utilities.Misc
{
    /// <summary>
    /// Static helpers for Windows Forms, validation, well-code conversion and file archiving; the
    /// private constructor blocks instances.
    /// </summary>
    public sealed class Tools
    {
        private Tools()
        {
        }
        #region public members
        /// <summary>
        /// Formats only the Hours, Minutes and Seconds parts as HH:MM:SS. Days are dropped, so 1
        /// day 2 h 3 min 4 s gives "02:03:04", and fractions of a second are dropped.
        /// </summary>
        public static String TimeSpanToStringNonFractional(System.TimeSpan timeSpan)
        {
            String retVal = String.Empty;

            String hours, minutes, seconds;
            hours = timeSpan.Hours.ToString();
            if (hours.Length == 1)
                hours = "0" + hours;

            minutes = timeSpan.Minutes.ToString();
            if (minutes.Length == 1)
                minutes = "0" + minutes;

			// "0" gives an integer string with no fraction, so padding to two digits works the
			// same as for hours and minutes.
			seconds = timeSpan.Seconds.ToString("0");
            if (seconds.Length == 1)
                seconds = "0" + seconds;

            retVal = hours + ":" + minutes + ":" + seconds;

            return retVal;
        }

        /// <summary>
        /// Win32 GetFocus returns the handle of the focused window in the calling thread's message
        /// queue, or zero if there is none.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetFocus", CharSet = CharSet.Auto)]
        private static extern IntPtr GetFocus();

        /// <summary>
        /// Returns null when no window has focus or when the handle does not belong to a Windows
        /// Forms control.
        /// </summary>
        public static Control GetFocusedControl()
        {
            Control control = null;
            // Get Handle for Windows Form
            IntPtr focusedHandle = GetFocus();
            if (focusedHandle != IntPtr.Zero)
                // Get the control for the handle
                control = Control.FromHandle(focusedHandle);
            return control;
        }
        /// <summary>
        /// Stretches the last column to fill the remaining width. Nothing changes when there are no
        /// columns or when the other columns already fill the space.
        /// </summary>
        public static void ResizeLastListViewColumn(ListView listView)
        {
            // Get number of columns
            int colCount = listView.Columns.Count;

            // Get dimension available for columns:
            // Effective width of ListView minus width of vertical scroll bar if visible
            int dim = listView.Width - 4;
            // The vertical scroll bar is detected as a child VScrollBar control, so list views
            // whose scroll bar is not exposed that way count as having none.
            if (IsVerticalScrollBarVisible(listView))
                dim = dim - SystemInformation.VerticalScrollBarWidth;

            // Resize last column if there is at least 1 column:
            // Width equals to dimension minus sum over all widths of all remaining columns
            int widthOfRemainingColumns = 0;
            if (colCount >= 1)
            {
                for (int i = 0; i < colCount - 1; i++)
                    widthOfRemainingColumns += listView.Columns[i].Width;

                // The last column is only ever widened to the gap, never shrunk or set to zero; if
                // the others are too wide, its width stays as it was.
                if (widthOfRemainingColumns < dim)
                    listView.Columns[colCount - 1].Width = dim - widthOfRemainingColumns;
            }
        }
        /// <summary>
        /// Same as the ListView version, but the row header width counts as used space when row
        /// headers are shown.
        /// </summary>
        public static void ResizeLastDataGridColumn(DataGrid dataGrid, DataGridTableStyle dataGridTableStyle)
        {
            // Get number of columns
            int colCount = dataGridTableStyle.GridColumnStyles.Count;

            // Get dimension available for columns:
            // Client size of DataGrid minus padding minus width of vertical scroll bar if visible
            int dim = dataGrid.ClientSize.Width - 4;
            // Found the same way, as a visible VScrollBar among the DataGrid's child controls.
            if (IsVerticalScrollBarVisible(dataGrid))
                dim = dim - SystemInformation.VerticalScrollBarWidth;

            // Subtract width of row header if this column style is visible
            int widthOfRemainingColumns = 0;
            // Row headers take up width to the left of the first column, so they are counted
            // before the column widths.
            if (dataGridTableStyle.RowHeadersVisible)
                widthOfRemainingColumns += dataGridTableStyle.RowHeaderWidth;

            // Resize last column if there is at least 1 column:
            // Width equals to dimension minus sum over all widths of all remaining columns
            int i;
            if (colCount >= 1)
            {
                for (i = 0; i < colCount - 1; i++)
                    widthOfRemainingColumns += dataGridTableStyle.GridColumnStyles[i].Width;

                if (widthOfRemainingColumns < dim)
                    dataGridTableStyle.GridColumnStyles[colCount - 1].Width = dim - widthOfRemainingColumns;
            }
        }
        /// <summary>
        /// Looks only at direct children and only for the exact type VScrollBar; subclasses are not
        /// matched.
        /// </summary>
        public static bool IsVerticalScrollBarVisible(Control control)
        {
            // Loop over each control contained in the control
            foreach (Control childControl in control.Controls)
                // Return the visible property of the vertical scroll bar in case the control is found
                if (childControl.GetType().Equals(typeof(VScrollBar)))
                    return childControl.Visible;

            return false;
        }
        /// <summary>
        /// Returns the index of a given column name.
        /// </summary>
        /// <param name="dataGridTableStyle">The table that contains columns - width column index is to be determined.</param>
        /// <param name="columnName">Name of the column to determine column index for.</param>
        /// <returns>Column index in case of column with column name found.</returns>
        public static int GetDataGridColumnIndex(DataGridTableStyle dataGridTableStyle, string columnName)
        {
            // Stays -1 when no column maps to the name. The comparison is ordinal and
            // case-sensitive.
            int retVal = -1;

            int columnIndex = -1;
            foreach (DataGridColumnStyle dataGridColumnStyle in dataGridTableStyle.GridColumnStyles)
            {
                columnIndex++;
                if (dataGridColumnStyle.MappingName.Equals(columnName))
                {
                    retVal = columnIndex;
                    break;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Moves a column within a data grid from its current position to a given position.
        /// </summary>
        /// <param name="dataGrid">The DataGrid containing the column to move.</param>
        /// <param name="dataGridTableStyle">The DataGridTableStyle object to perform the operation on.</param>
        /// <param name="fromCol">Current index of column to move.</param>
        /// <param name="toCol">New index of the column.</param>
        public static void MoveDataGridColumn(DataGrid dataGrid, ref DataGridTableStyle dataGridTableStyle, int fromCol, int toCol)
        {
            // Moving a column onto itself changes nothing, and returning early avoids swapping in
            // a new table style.
            if (fromCol == toCol)
                return;

            // The grid's column-style collection is not reordered in place. Instead a new table
            // style is built with the columns in the new order and replaces the old one, so every
            // look setting below is copied over first.
            DataGridTableStyle newTableStyle = new DataGridTableStyle();

            newTableStyle.MappingName = dataGridTableStyle.MappingName;
            newTableStyle.AllowSorting = dataGridTableStyle.AllowSorting;
            newTableStyle.AlternatingBackColor = dataGridTableStyle.AlternatingBackColor;
            newTableStyle.BackColor = dataGridTableStyle.BackColor;
            newTableStyle.ColumnHeadersVisible = dataGridTableStyle.ColumnHeadersVisible;
            newTableStyle.DataGrid = dataGridTableStyle.DataGrid;
            newTableStyle.ForeColor = dataGridTableStyle.ForeColor;
            newTableStyle.GridLineColor = dataGridTableStyle.GridLineColor;
            newTableStyle.GridLineStyle = dataGridTableStyle.GridLineStyle;
            newTableStyle.HeaderBackColor = dataGridTableStyle.HeaderBackColor;
            newTableStyle.HeaderFont = dataGridTableStyle.HeaderFont;
            newTableStyle.HeaderForeColor = dataGridTableStyle.HeaderForeColor;
            newTableStyle.LinkColor = dataGridTableStyle.LinkColor;
            newTableStyle.PreferredColumnWidth = dataGridTableStyle.PreferredColumnWidth;
            newTableStyle.PreferredRowHeight = dataGridTableStyle.PreferredRowHeight;
            newTableStyle.ReadOnly = dataGridTableStyle.ReadOnly;
            newTableStyle.RowHeadersVisible = dataGridTableStyle.RowHeadersVisible;
            newTableStyle.RowHeaderWidth = dataGridTableStyle.RowHeaderWidth;
            newTableStyle.SelectionBackColor = dataGridTableStyle.SelectionBackColor;
            newTableStyle.SelectionForeColor = dataGridTableStyle.SelectionForeColor;
            newTableStyle.Site = dataGridTableStyle.Site;

            // Adds go in this order. Moving right, the moved column is placed after the one at
            // toCol: from 0 to 2, [a,b,c,d] becomes [b,c,a,d]. Moving left, it is placed before
            // that one: from 2 to 0, [a,b,c,d] becomes [c,a,b,d].
            for (int i = 0; i < dataGridTableStyle.GridColumnStyles.Count; i++)
            {
                if (i != fromCol && fromCol < toCol)
                    newTableStyle.GridColumnStyles.Add(dataGridTableStyle.GridColumnStyles[i]);

                if (i == toCol)
                    newTableStyle.GridColumnStyles.Add(dataGridTableStyle.GridColumnStyles[fromCol]);

                if (i != fromCol && fromCol > toCol)
                    newTableStyle.GridColumnStyles.Add(dataGridTableStyle.GridColumnStyles[i]);
            }

            // The old style is removed before the new one is added because both map the same
            // MappingName.
            dataGrid.TableStyles.Remove(dataGridTableStyle);
            dataGrid.TableStyles.Add(newTableStyle);
            // The ref parameter is updated so the caller's reference now points to the style the
            // grid actually uses.
            dataGridTableStyle = newTableStyle;
        }
        /// <summary>
        /// Meant for a mouse handler. Clicks on a cell select the whole row, while clicks on
        /// headers or empty space are ignored.
        /// </summary>
        public static void SelectFullDataGridRow(DataGrid dataGrid, System.Windows.Forms.MouseEventArgs e)
        {
            Point myPoint = new Point(e.X, e.Y);
            DataGrid.HitTestInfo hTI = dataGrid.HitTest(myPoint);

            //Ignore column and parent row headers.
            if (hTI.Type == DataGrid.HitTestType.Cell)
            {
                dataGrid.CurrentCell = new DataGridCell(hTI.Row, hTI.Column);
                dataGrid.Select(hTI.Row);
            }
        }
        /// <summary>
        /// Toggles the boolean cell under the mouse at once, so a check-box column flips on the
        /// first click instead of only being focused by it.
        /// </summary>
        public static void LetDataGridCheckBoxColumnReactOnFirstClick(DataGrid dataGrid, DataGridTableStyle dataGridTableStyle, string columnName, MouseEventArgs e)
        {
            DataGrid.HitTestInfo hTI = dataGrid.HitTest(e.X, e.Y);
            // The index is looked up by mapping name. If the name is not found it is -1, which no
            // hit-test column matches, so nothing is toggled.
            if (hTI.Type == DataGrid.HitTestType.Cell && hTI.Column == GetDataGridColumnIndex(dataGridTableStyle, columnName))
                dataGrid[hTI.Row, hTI.Column] = !Convert.ToBoolean(dataGrid[hTI.Row, hTI.Column]);
        }

        /// <summary>
        /// Checks the given controls if they are in an empty state - if this is the case for a control then this
        /// control also shows an error using the error provider.
        /// </summary>
        /// <param name="controlsToTest">The list of controls to check for empty input fields.</param>
        /// <param name="errorProvider"> The error provider to show an error on a control if this control is empty.</param>
        /// <param name="i18nInputRequiredText">The error text to show if a input field is empty.</param>
        /// <returns>
        ///     true - if all given controls are not empty
        /// false - if any given control is empty
        /// </returns>
        public static bool ValidateGivenControlsForEmptyFields(List<Control> controlsToTest, ErrorProvider errorProvider, String i18nInputRequiredText)
        {
            // Disabled controls are skipped, and read-only text boxes are checked too.
            return ValidateGivenControlsForEmptyFields(controlsToTest, errorProvider, true, true, i18nInputRequiredText);
        }

        /// <summary>
        /// Checks the given controls if they are in an empty state - if this is the case for a control then this
        /// control also shows an error using the error provider.
        /// </summary>
        /// <param name="controlsToTest">The list of controls to check for empty input fields.</param>
        /// <param name="errorProvider"> The error provider to show an error on a control if this control is empty.</param>
        /// <param name="ignoreDisabledControls"> Indicator whether disabled controls should be ignored during the check.</param>
        /// <param name="ignoreReadOnlyOfControl"> Indicator whether read only controls should be ignored during the check.</param>
        /// <param name="i18nInputRequiredText">The error text to show if a input field is empty.</param>
        /// <returns>
        ///     true - if all given controls are not empty
        /// false - if any given control is empty
        /// </returns>
        public static bool ValidateGivenControlsForEmptyFields(List<Control> controlsToTest, ErrorProvider errorProvider, bool ignoreDisabledControls, bool ignoreReadOnlyOfControl, String i18nInputRequiredText)
        {
            // Combined with &= instead of stopping early, so every control is visited and every
            // empty one gets its error icon.
            bool isValidationSucceeded = true;
            foreach (Control control in controlsToTest)
            {
                // With ignoreDisabledControls false, disabled controls are validated as well.
                if ( ! ignoreDisabledControls || control.Enabled)
                    isValidationSucceeded &= ValidateGivenControlForEmptyFields(control, errorProvider, ignoreReadOnlyOfControl, i18nInputRequiredText);
            }
            return isValidationSucceeded;
        }

        /// <summary>
        /// Checks the given control if this control is in an empty state - if this is the case 
        /// the control also shows an error using the error provider.
        /// </summary>
        /// <param name="control">The control to test for an empty state.</param>
        /// <param name="errorProvider">The error provider to show an error on a control if this control is empty.</param>
        /// <param name="ignoreReadOnlyOfControl">Indicator if read only controls should be ignored during the check.</param>
        /// <param name="i18nInputRequiredText">The error text to show if a input field is empty.</param>
        /// <returns>
        /// true - if the given control is not empty
        /// false - if the given control is empty
        /// </returns>
        public static bool ValidateGivenControlForEmptyFields(Control control, ErrorProvider errorProvider, bool ignoreReadOnlyOfControl, String i18nInputRequiredText)
        {
            // Only the control itself is checked, not its children. Types other than exact
            // TextBox, ComboBox or ListBox always pass, and subclasses of these types are not
            // matched.
            bool isValidationSucceeded = true;

            // Any previous error is cleared first, so a control that is now filled loses its icon.
            if (errorProvider != null)
                errorProvider.SetError(control, String.Empty);

            if (control.GetType() == typeof(TextBox))
            {
                // A true ignoreReadOnlyOfControl means the read-only flag is ignored, so read-only
                // boxes are checked too. A box holding only spaces counts as filled.
                if ((ignoreReadOnlyOfControl || !((TextBox)control).ReadOnly) && ((TextBox)control).Text.Equals(String.Empty))
                {
                    if (errorProvider != null)
                        errorProvider.SetError(control, i18nInputRequiredText);
                    isValidationSucceeded = false;
                }
            }

            else if (control.GetType() == typeof(ComboBox))
            {
                // A combo box with no items fails even when text has been typed in.
                if (((ComboBox)control).Text == null || ((ComboBox)control).Text == String.Empty || ((ComboBox)control).Items.Count == 0)
                {
                    if (errorProvider != null)
                        errorProvider.SetError(control, i18nInputRequiredText);
                    isValidationSucceeded = false;
                }
            }

            else if (control.GetType() == typeof(ListBox))
            {
                if (((ListBox)control).Items.Count == 0)
                {
                    if (errorProvider != null)
                        errorProvider.SetError(control, i18nInputRequiredText);
                    isValidationSucceeded = false;
                }
            }

            return isValidationSucceeded;
        }


        /// <summary>
        /// Checks recursively the given parent control and child controls if they are in an empty state - if this is 
        /// the case for a control then this control also shows an error using the error provider.
        /// </summary>
        /// <param name="parentControl">The control to test for empty fields.</param>
        /// <param name="errorProvider">The error provider to show an error on a control if this control is empty.</param>
        /// <returns>
        /// true - if the given control and all child controls are not empty
        /// false - if the given control or a child control is empty
        /// </returns>
        public static bool ValidateControlsForEmptyFields(Control parentControl, ErrorProvider errorProvider)
        {
            // With an empty exclusion list, every enabled and visible child is validated.
            return ValidateControlsForEmptyFields(parentControl, errorProvider, new ArrayList());
        }

        /// <summary>
        /// Checks recursively the given parent control and child controls if they are in an empty state - if this is 
        /// the case for a control then this control also shows an error using the error provider.
        /// </summary>
        /// <param name="parentControl">The control to test for empty fields.</param>
        /// <param name="errorProvider">The error provider to show an error on a control if this control is empty.</param>
        /// <param name="controlsToLeaveOut">Controls that should be left out in the empty validation.</param>
        /// <returns>
        /// true - if the given control and all child controls are not empty
        /// false - if the given control or a child control is empty
        /// </returns>
        public static bool ValidateControlsForEmptyFields(Control parentControl, ErrorProvider errorProvider, ArrayList controlsToLeaveOut)
        {
            // Only the children are validated, not parentControl itself. Each child is validated
            // recursively together with its own children.
            bool isValidationSucceeded = true;

            // Validate all child controls
            foreach (Control control in parentControl.Controls)
                if (control.Enabled && control.Visible && !Contains(controlsToLeaveOut, control))
                    isValidationSucceeded &= ValidateControlForEmptyFields(control, errorProvider);

            return isValidationSucceeded;
        }

        /// <summary>
        /// Checks the given control if this control is in an empty state - if this is the case 
        /// the control also shows an error using the error provider.
        /// </summary>
        /// <param name="control">The control to test for an empty state.</param>
        /// <param name="errorProvider">The error provider to show an error on a control if this control is empty.</param>
        /// <returns>
        /// true - if the given control is not empty
        /// false - if the given control is empty
        /// </returns>
        public static bool ValidateControlForEmptyFields(Control control, ErrorProvider errorProvider)
        {
            // Checks the control, then all of its descendants. Hidden or disabled controls and
            // their subtrees always pass.
            bool isValidationSucceeded = true;
            // A hidden or disabled control is treated as valid and its error icon is not cleared.
            if (control.Enabled == false || control.Visible == false)
                return isValidationSucceeded;

            if (errorProvider != null)
                errorProvider.SetError(control, String.Empty);
            if (control.GetType() == typeof(TextBox))
            {
                // Read-only text boxes always pass in this variant.
                if (!((TextBox)control).ReadOnly && ((TextBox)control).Text == String.Empty)
                {
                    if (errorProvider != null)
                        errorProvider.SetError(control, "Input is required!");
                    isValidationSucceeded = false;
                }
            }

            else if (control.GetType() == typeof(ComboBox))
            {
                // Unlike the list-based variant, a combo box with no items passes as long as it
                // shows some text.
                if (((ComboBox)control).Text == null || ((ComboBox)control).Text == String.Empty)
                {
                    if (errorProvider != null)
                        errorProvider.SetError(control, "Input is required!");
                    isValidationSucceeded = false;
                }
            }

            else if (control.GetType() == typeof(TabControl))
            {
                TabControl tabControl = (TabControl)control;

                // Find the selected tab page first
                if (tabControl.TabCount > 0)
                {
                    // The page shown before validation is kept so the user's view can be put back
                    // afterwards.
                    TabPage selectedTabPage = tabControl.SelectedTab;

                    // For each child tab to check for text fields to be empty - switch tabs visibility
                    // for the condition check to run.
                    foreach (TabPage tagPage in tabControl.TabPages)
                    {
                        // Each page is selected before it is checked because controls on pages
                        // that are not shown report Visible as false and would be skipped.
                        tabControl.SelectedTab = tagPage;
                        // Tab pages are reached here and again by the general child walk below, so
                        // controls on the selected page can be checked twice; the result is the
                        // same because the checks only read values.
                        isValidationSucceeded &= ValidateControlsForEmptyFields(tagPage, errorProvider);
                    }

                    // After the empty check for all tab pages - resstore the old tab selection
                    tabControl.SelectedTab = selectedTabPage;
                }
            }

            // Validate child controls - if any child control has been found
            isValidationSucceeded &= ValidateControlsForEmptyFields(control, errorProvider);

            return isValidationSucceeded;
        }

        /// <summary>
        /// Checks recursively the given parent control and child controls if they are in an empty state - if this is 
        /// the case for a control then this control also shows an error using the error provider.
        /// </summary>
        /// <param name="parentControl">The control to test for empty fields.</param>
        /// <param name="errorProvider">The error provider to show an error on a control if this control is empty.</param>
        /// <param name="invalidCharacters">The list of characters, that the control field input values are checked against.</param>
        /// <returns>
        /// true - if the given control and all child controls are not empty
        /// false - if the given control or a child control is empty
        /// </returns>
        public static bool ValidateControlsForInvalidCharacters(Control parentControl, ErrorProvider errorProvider, List<String> invalidCharacters)
        {
            // Same walk as the empty-field check, but without an exclusion list.
            bool isValidationSucceeded = true;

            // Validate all child controls
            foreach (Control control in parentControl.Controls)
                if (control.Enabled && control.Visible)
                    isValidationSucceeded &= ValidateControlForInvalidCharacters(control, errorProvider, invalidCharacters);

            return isValidationSucceeded;
        }

        /// <summary>
        /// Checks the given parent control for invalid characters in the given text input field. The check is done against a list of 
        /// characters that are considered invalid. If an invalid character occurs, the given control field will be treated as erroneous.
        /// In that case an error icon will occur at the text control field with respect to the given error provider.
        /// </summary>
        /// <param name="control">The control to test for invalid character within the text input field.</param>
        /// <param name="errorProvider">The error provider, that is used to show the error icon at the control if an error occurs.</param>
        /// <param name="invalidCharacters"> The list of characters, that the control field input values are checked against.</param>
        /// <returns>
        /// true - if the given control field value has no invalid characters
        /// false - if the given control field value contains an invalid character
        /// </returns>
        public static bool ValidateControlForInvalidCharacters(Control control, ErrorProvider errorProvider, List<String> invalidCharacters)
        {
            // The text-checking rules of the empty-field check apply, but a control fails here on
            // containing any listed token. An empty text always passes.
            bool isValidationSucceeded = true;
            if (control.Enabled == false || control.Visible == false)
                return isValidationSucceeded;

            if (errorProvider != null)
                errorProvider.SetError(control, String.Empty);

            if (control.GetType().Equals(typeof(TextBox)))
            {
                // Read-only text boxes are not checked.
                if ( ! ((TextBox)control).ReadOnly && ContainsAnyOf(((TextBox)control).Text, invalidCharacters))
                {
                    if (errorProvider != null)
                        errorProvider.SetError(control, "Invalid character!");
                    isValidationSucceeded = false;
                }
            }

            else if (control.GetType().Equals(typeof(ComboBox)))
            {
                // The combo box text is checked whether or not the box is read-only or holds
                // items.
                if (ContainsAnyOf(((ComboBox)control).Text, invalidCharacters))
                {
                    if (errorProvider != null)
                        errorProvider.SetError(control, "Invalid character!");
                    isValidationSucceeded = false;
                }
            }

            else if (control.GetType().Equals(typeof(TabControl)))
            {
                TabControl tabControl = (TabControl)control;

                // Find the selected tab page first
                if (tabControl.TabCount > 0)
                {
                    TabPage selectedTabPage = tabControl.SelectedTab;

                    // For each child tab to check for text fields to be empty - switch tabs visibility
                    // for the condition check to run.
                    foreach (TabPage tagPage in tabControl.TabPages)
                    {
                        // Each page is selected first so its controls are visible and not skipped.
                        tabControl.SelectedTab = tagPage;
                        isValidationSucceeded &= ValidateControlsForInvalidCharacters(tagPage, errorProvider, invalidCharacters);
                    }

                    // After the empty check for all tab pages - resstore the old tab selection
                    tabControl.SelectedTab = selectedTabPage;
                }
            }

            // Validate child controls - if any child control has been found
            isValidationSucceeded &= ValidateControlsForInvalidCharacters(control, errorProvider, invalidCharacters);

            return isValidationSucceeded;
        }

        /// <summary>
        /// Determins the list of controls that are validated during a validity check (i.e. these controls output any 
        /// focus related events).
        /// </summary>
        /// <param name="parentControl">The control to the test for containing child controls.</param>
        public static void SwitchFocus(Control parentControl)
        {
            // Set focus on each
            foreach (Control control in parentControl.Controls)
            {
                if (control.Enabled)
                {
                    control.Focus();
                    SwitchFocus(control);
                }
            }
        }

        /// <summary>
        /// Checks if any control within the given parent control has an error associated with
        /// the given error provider.
        /// </summary>
        /// <param name="parentControl">Parent control to check for child controls with errors.</param>
        /// <param name="errorProvider">The error provider to retrieve the error text from.</param>
        /// <returns>
        /// true - if no error associated with the control has been found
        /// false - if an error associated with the control has been found</returns>
        public static bool CheckForErrors(Control parentControl, ErrorProvider errorProvider)
        {
            // Children are checked, parentControl itself is not. Disabled controls and their
            // subtrees are skipped.
            bool isValidationSucceeded = true;
            foreach (Control control in parentControl.Controls)
            {
                if (control.Enabled)
                {
                    // Check if there has been set an error on the control
                    if (errorProvider.GetError(control) != null && errorProvider.GetError(control) != String.Empty)
                    {
                        isValidationSucceeded = false;
                        // Stops checking the remaining siblings at the first error found. Errors
                        // deeper down still come back through the recursive call.
                        break;
                    }
                    else
                        // Recursively check the child controls for errors
                        isValidationSucceeded &= CheckForErrors(control, errorProvider);
                }
            }
            return isValidationSucceeded;
        }

        /// <summary>
        /// Resets the databinding of all child controls of the given control recursively.
        /// </summary>
        /// <param name="parentControl"></param>
        public static void ResetDataBinding(Control parentControl)
        {
            Binding[] currentBinding;

            // Each control's bindings are removed and added back in the same order, which makes
            // them read and format the data again.
            foreach (Control control in parentControl.Controls)
            {
                // Children are visited whether or not the control itself has bindings.
                if (control.DataBindings != null && control.DataBindings.Count != 0)
                {
                    // Create a Temporary Collection of the Controls individual formatted 
                    // bindings.
                    currentBinding = new Binding[control.DataBindings.Count];

                    // Copy the current bindings into the temporary container: Binding[]
                    control.DataBindings.CopyTo(currentBinding, 0);

                    // Remove the current bindings
                    control.DataBindings.Clear();

                    // Add the temporary bindings back on to the control.
                    foreach (Binding change in currentBinding)
                        control.DataBindings.Add(change);
                }

                // Support for formatted data bindings - recursively reset each control data binding
                ResetDataBinding(control);
            }
        }

        /// <summary>
        /// Set the format string used in the given parent control to display dates and times with each
        /// date time picker within this parent control.
        /// </summary>
        /// <param name="parentControl">The control to set the DateTimePickers format string of.</param>
        /// <param name="format">The format definition string used to format the DateTimePickers within the given parent control.</param>
        public static void SetFormatOfDateTimePickers(Control parentControl, string format)
        {
            // Walks the whole control tree. Only controls of the exact type DateTimePicker are
            // switched to the custom format.
            foreach (Control control in parentControl.Controls)
            {
                if (control.GetType().Equals(typeof(DateTimePicker)))
                {
                    ((DateTimePicker)control).Format = DateTimePickerFormat.Custom;
                    ((DateTimePicker)control).CustomFormat = format;
                }
                // Recursively set the format of the date time pickers within each child control
                SetFormatOfDateTimePickers(control, format);
            }
        }

        /// <summary>
        /// Returns the Title of the assembly this application domain was loaded from.
        /// </summary>
        /// <returns>The title of the assembly the application domain was loaded from.</returns>
        public static string GetAssemblyTitle()
        {
            string title = String.Empty;

            // Retrieve the title of this assembly
            Assembly thisExecutable = Assembly.GetCallingAssembly();
            // Retrieve the array of assembly attributes
            object[] asmAttributes = thisExecutable.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
            // Write the title attribute over the assembly - retrieve only the first title occurance within the attribute
            // array
            title = ((AssemblyTitleAttribute)asmAttributes[0]).Title;

            // Return the title retrieved
            return title;
        }

        /// <summary>
        ///This function returns TRUE if another instance of the same process is already running, FALSE otherwise.
        /// Based on the title of the assembly this application domain was loaded from and the title on the main form
        /// of the application this state of the application domain is determined.
        /// </summary>
        /// <returns> Return true if another instance of the same application is already running
        ///                 otherwise false </returns>
        public static bool CheckIfInstanceOfApplicationIsAlreadyRunning()
        {
            // Retrieve the title of this assembly
            System.Reflection.Assembly thisExecutable = System.Reflection.Assembly.GetCallingAssembly();

            // Retrieve our process name
            Process[] myProcess = Process.GetProcessesByName(thisExecutable.GetName().Name);

            // Check if more than one instance of this process is running
            if (myProcess.GetLength(0) > 1)
            {
                // Retrieve the array of assembly attributes
                object[] thisExecAttributes = thisExecutable.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);

                // Write the title attribute over the assembly - retrieve only the first title occurance within the attribute
                // array
                string sTitle = ((AssemblyTitleAttribute)thisExecAttributes[0]).Title;
                // Show a message box containing the title of the assembly
                Log.LogError(">>>>> Another instance of " + sTitle + " is already running! Terminating myself at startup! <<<<<");

                // Shows a modal box and returns true. Ending the process is left to the caller.
                MessageBox.Show("Only one instance of " + sTitle + " allowed!", sTitle + " already started",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return true;
            }

            // If only one instance is running of this exe - return false meaning no other instance is running
            return false;
        }
        /// <summary>
        /// Returns fully qualified path of an assembly which is currently executed.
        /// </summary>
        /// <param name="type">Define the type from which you would to know the assembly path.</param>
        /// <returns>Fully qualified path of an assembly which is currently executed.</returns>
        public static string GetAssemblyPath(Type type)
        {
            // Define the path string.
            string path = "";
            // On any failure the warning is logged and an empty string is returned.
            try
            {
                // Get the path of an assebmly which is currently executed.
                path = System.Reflection.Assembly.GetAssembly(type).Location;
                // Remove the assembly name, to get the fully qualified path.
                path = Path.GetDirectoryName(path);
            }
            catch (Exception exception)
            {
                Log.LogWarn("Exception caught", exception);
            }
            finally
            {
                // If the path string is not empty, add the path seperate at the end.
                if (path != string.Empty)
                    path += Path.DirectorySeparatorChar;
            }
            // Return the calculated path string.
            return path;
        }

        /// <summary>
        /// Counts the occurence of the given sub string within the given string using the given
        /// start and end index of the original string. 
        /// </summary>
        /// <param name="str"> The string to count sub strings within.</param>
        /// <param name="subString"> The sub string to count within the base string.</param>
        /// <param name="startIndex"> The start index to start searching for the sub string (first character starts zero).</param>
        /// <param name="endIndex"> The end index to end searching for the sub string.</param>
        /// <returns> Count of occurence of the sub string search term within the base string within the given switches of start and end index.</returns>
        public static int Count(string str, string subString, int startIndex, int endIndex)
        {
            // Initialize counting to zero
            int numberOfOccurences = 0;
            // Searches the closed range [startIndex, endIndex]. Matches do not overlap: each new
            // search starts just after the previous match ends.
            int characterCount = 0;
            // The startIndex <= endIndex test ends the loop once the next start lies past the
            // range. An empty subString advances by one character, so its loop ends when
            // startIndex moves past endIndex.
            for (int index = 0; index > -1 && startIndex <= endIndex; startIndex = index + Math.Max(subString.Length, 1))
            {
                // Inclusive length: startIndex 2 and endIndex 5 give 4 characters.
                characterCount = endIndex - startIndex + 1;

                // Find next occurence index of sub string
                index = str.IndexOf(subString, startIndex, characterCount);

                // If this function anwered with -1 - break out of the search loop - no more instances of the 
                // sbustring were found
                if (index == -1)
                    break;

                // If the underlying search has delivered a valid next occurence index of the sub string within the
                // bounds given count it as a valid occurence
                numberOfOccurences++;
            }
            return numberOfOccurences;
        }

        /// <summary>
        /// Counts the occurence of the given character within the given string.
        /// </summary>
        /// <param name="ch"> The charcter to count occurences of within the given string.</param>
        /// <param name="value"> The string to count occurences of the given characters within.</param>
        /// <returns>Number of occurence instances of the character search term within the string.</returns>
        public static int Count(char ch, string value)
        {
            // A null value is rejected up front, while the last-character case ends naturally
            // because IndexOf returns -1 there.
            AssertNotNull("Value", value);
            int count = 0;
            for (int characterIndex = value.IndexOf(ch); characterIndex >= 0; characterIndex = value.IndexOf(ch, characterIndex + 1))
                count++;
            return count;
        }

        /// <summary>
        /// This function checks whether a given collection contains the given object. The comparison is done using the
        /// Object.equals() method of the checked collection element.
        /// </summary>
        /// <param name="collection"> The Collection object to check in.</param>
        /// <param name="objectToFind"> The object to check for presence with the collection object.</param>
        /// <returns> true - if the given object to find is present in the given collection
        ///                 false - otherwise</returns>
        public static bool Contains(ArrayList collection, object objectToFind)
        {
            // Calls Equals on each element, so a null element in the list throws.
            foreach (object o in collection)
                if (o.Equals(objectToFind))
                    return true;

            return false;
        }

        /// <summary>
        /// Checks if the given test input string does contain any of the given values in a list containing
        /// character strings.
        /// </summary>
        /// <param name="input">The input string to test for containing any of the character string given in the list.</param>
        /// <param name="charactersToCheckFor">The list containing character string tokens to test against.</param>
        /// <returns>
        /// true - if any of the list tokens is contained in the given test input string
        /// false - otherwise
        /// </returns>
        public static bool ContainsAnyOf(string input, List<String> charactersToCheckFor)
        {
            // Each entry is a substring test, not a single-character test, so multi-character
            // tokens work too. A null input throws.
            foreach (string invalidCharacter in charactersToCheckFor)
                if (input.IndexOf(invalidCharacter) != -1)
                    return true;
            return false;
        }

        /// <summary>
        /// Throws an ArgumentNullException when the specified value is a null reference.
        /// </summary>
        /// <param name="property"> The name of the checked property. </param>
        /// <param name="value"> The object to verify for being a null reference.</param>
        public static void AssertNotNull(string property, object value)
        {
            // ReferenceEquals is used so that an overloaded == on the argument type cannot hide a
            // null.
            if (object.ReferenceEquals(value, null))
                throw new ArgumentNullException(String.Format("{0} is null", property));
        }

        /// <summary>
        /// Throws an exception when the specified string value is a null reference or the empty string.
        /// </summary>
        /// <param name="property"> The name of the checked property. </param>
        /// <param name="value"> The string to verify for being a null reference or being emtpy.</param>
        public static void AssertNotNullOrEmpty(string property, string value)
        {
            AssertNotNull(property, value);
            if (value == "")
                throw new ArgumentException(String.Format("{0} must not be the empty string.", property));
        }

        /// <summary>
        /// Throws an exception when the specified array is a null reference or empty.
        /// </summary>
        /// <param name="property"> The name of the checked property. </param>
        /// <param name="value"> The object to verify for being a null reference or being an empty list.</param>
        public static void AssertNotNullOrEmpty(string property, Array value)
        {
            AssertNotNull(property, value);
            if (value.Length == 0)
                throw new ArgumentException(String.Format("{0} must not be empty.", property));
        }

        /// <summary>
        /// Throws an exception if the specified value is a string containing line feeds.
        /// </summary>
        /// <param name="property"> The name of the checked property. </param>
        /// <param name="value"> The string to verify for not containing line feeds.</param>
        public static void AssertNoLineFeed(string property, string value)
        {
            // Only '\n' is looked for, so a lone '\r' passes. A null value throws.
            if (value.IndexOf('\n') >= 0)
                throw new ArgumentException(String.Format("{0} must not contain line feeds.", property));
        }


        /// <summary>
        /// Throws an exception if an integer value is lower than zero.
        /// </summary>
        /// <param name="property"> The name of the checked property. </param>
        /// <param name="value"> The integer value to verify for being not lower than zero.</param>
        public static void AssertPositive(string property, int value)
        {
            // Zero is allowed, so the check is really for non-negative values.
            if (value < 0)
                throw new ArgumentOutOfRangeException(property, String.Format("{0} must not be lower than 0.", property));
        }

        /// <summary>
        /// Throws an exception if a double value is lower than zero.
        /// </summary>
        /// <param name="property"> The name of the checked property. </param>
        /// <param name="value"> The double value to verify for being not lower than zero.</param>
        public static void AssertPositive(string property, double value)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(property, String.Format("{0} must not be lower than 0.", property));
        }

        /// <summary>
        /// Translates a one-based well index into a well address that consists of a character and a number.
        /// </summary>
        /// <param name="well"> The integer index to translates. Has to be greater than zero.</param>
        /// <param name="xDimension"> The plate's x dimension.</param>
        /// <param name="yDimension"> The plate's y dimension.</param>
        /// <returns> A string in landscape format.</returns>
        public static string ToWellCodeLandscape(int well, int xDimension, int yDimension)
        {
            // The range check on the well comes before the dimension checks, so a bad well is
            // reported first.
            AssertValidWell(well, xDimension * yDimension);

            // Row letters run from 'A' to 'Z', so only 26 are possible.
            if (xDimension > 26)
            {
                throw new ArgumentOutOfRangeException("xDimension", xDimension, String.Format("This application does not support plates with x-dimension > 26"));
            }
            if (yDimension > 26)
            {
                throw new ArgumentOutOfRangeException("yDimension", yDimension, String.Format("This application does not support plates with y-dimension > 26"));
            }

            // Wells are numbered down the columns. The row letter is (well-1) mod yDimension and
            // the number is (well-1) div yDimension + 1. With yDimension 8: well 1 gives "A1" and
            // well 10 gives "B2".
            string wellCode = ((char)(((int)'A') + (well - 1) % yDimension)).ToString() + Convert.ToString(((well - 1) / yDimension) + 1);

            return wellCode;
        }

        /// <summary>
        /// Translates a one-based well index into a well address that consists of a number and a character.
        /// </summary>
        /// <param name="well"> The integer index to translates. Has to be greater than zero.</param>
        /// <param name="xDimension"> The plate's x dimension.</param>
        /// <param name="yDimension"> The plate's y dimension.</param>
        /// <returns> A string in portrait format.</returns>
        public static string ToWellCodePortrait(int well, int xDimension, int yDimension)
        {
            AssertValidWell(well, xDimension * yDimension);

            if (xDimension > 26)
            {
                throw new ArgumentOutOfRangeException("xDimension", xDimension, String.Format("This application does not support plates with x-dimension > 26"));
            }
            if (yDimension > 26)
            {
                throw new ArgumentOutOfRangeException("yDimension", yDimension, String.Format("This application does not support plates with y-dimension > 26"));
            }

            // Uses the same split as landscape, with the row letters counted from the far end of
            // xDimension. With xDimension 12 and yDimension 8: well 10 gives column 2 and rowIndex
            // 2, so numericRow is 11 and the code is "K2".
            int columnIndex = ((well - 1) % yDimension) + 1;
            int rowIndex = ((well - 1) / yDimension) + 1;
            int numericRow = xDimension - (rowIndex - 1);

            string rowIndexToUse = ((char)(((int)'A') + (numericRow - 1))).ToString();

            return rowIndexToUse + columnIndex.ToString();
        }

        /// <summary>
        /// Inverse of ToWellCodeLandscape. Throws ArgumentException for malformed codes and
        /// ArgumentOutOfRangeException when the well falls outside the plate.
        /// </summary>
        public static int FromWellCodeLandscape(string code, int xDimension, int yDimension)
        {
            AssertNotNullOrEmpty("code", code);

            // Codes must be at least two characters: a letter followed by a number, which may have
            // several digits.
            if (code.Length < 2)
                throw new ArgumentException(String.Format("{0} must be two characters long.", code), "code");

            // Any Unicode letter passes here. Letters outside 'A' to 'Z', lower case included,
            // turn into well numbers that the final range check usually rejects.
            if (!char.IsLetter(code[0]))
                throw new ArgumentException(String.Format("The first part of the code ({0}) must be a character.", code), "code");

            string rightPart = code.Substring(1);
            if (!DataTypeChecker.IsInt32GreaterZero(rightPart, NumberFormatInfo.InvariantInfo))
                throw new ArgumentException(String.Format("The second part of the code ({0}) must be an positive integer greater zero.", code), "code");

            if (xDimension > 26)
            {
                throw new ArgumentOutOfRangeException("xDimension", xDimension, String.Format("This application does not support plates with x-dimension > 26"));
            }
            if (yDimension > 26)
            {
                throw new ArgumentOutOfRangeException("yDimension", yDimension, String.Format("This application does not support plates with y-dimension > 26"));
            }

            int columnIndex = Convert.ToInt32(rightPart);
            char rowIndex = code[0];

            // Gives yDimension*(column-1) + (letter-'A') + 1. With yDimension 8, "B2" gives
            // 8*2-8+1+1 = 10.
            int numericRow = yDimension * columnIndex - yDimension + ((Int32)rowIndex) - (Int32)'A' + 1;

            int well = numericRow;

            // A letter at or past the yDimension-th one rolls into the next column, so only the
            // overall well range is enforced, not the letter range.
            AssertValidWell(well, xDimension * yDimension);

            return well;
        }

        /// <summary>
        /// Valid wells lie in [1, maxWells]. With maxWells 0 or less, no well is valid.
        /// </summary>
        public static bool IsValidWell(int well, int maxWells)
        {
            return well >= 1 && !(well > maxWells);
        }

        /// <summary>
        /// The format checks are repeated up front so the common bad input returns false without
        /// throwing. Exceptions from the conversion are then turned into false.
        /// </summary>
        public static bool IsValidWell(string wellCode, int xDimension, int yDimension)
        {
            if (string.IsNullOrEmpty(wellCode))
                return false;

            if (wellCode.Length < 2)
                return false;

            if (!char.IsLetter(wellCode[0]))
                return false;

            string rightPart = wellCode.Substring(1);
            if (!DataTypeChecker.IsInt32GreaterZero(rightPart, NumberFormatInfo.InvariantInfo))
                return false;

            int well;
            try
            {
                well = FromWellCodeLandscape(wellCode, xDimension, yDimension);
            }
            catch (ArgumentException)
            {
                return false;
            }
            return IsValidWell(well, xDimension * yDimension);
        }

        /// <summary>
        /// Throws an exception if specified value is not a valid well index for a given plate, that region.xDimension * region.yDimension
        /// indicates how many wells are contained in the plate.
        /// </summary>
        /// <param name="well"> The one-based well index value to check. </param>
        /// <param name="maxWells"> The plate's number of wells. Computed internally using region.xDimension * region.yDimension.</param>
        public static void AssertValidWell(int well, int maxWells)
        {
            // The exception carries the well number as its ActualValue.
            if (!IsValidWell(well, maxWells))
                throw new ArgumentOutOfRangeException("Well", well, String.Format("Well index has to be inside [1, {0}].", maxWells));
        }

        /// <summary>
        /// Throws an exception if the specified string is not a valid wellCode.
        /// </summary>
        /// <param name="code"> The wellCode to check. </param>
        /// <param name="xDimension"> The plate's x dimension.</param>
        /// <param name="yDimension"> The plate's y dimension.</param>
        public static void AssertValidWell(string code, int xDimension, int yDimension)
        {
            // The message states an index range, but the checked value is a code string.
            if (!IsValidWell(code, xDimension, yDimension))
                throw new ArgumentOutOfRangeException("Well", code, String.Format("Well index has to be inside [1, {0}].", xDimension * yDimension));
        }

        /// <summary>
        /// Returns a version of the specified string without invalid file name characters.
        /// </summary>
        /// <param name="value"> The original string.</param>
        /// <param name="checkForEmpty"> Specifies whether to check that the original string is neither null nor the empty string.</param>
        /// <returns> The specified string without invalid file name characters.</returns>
        public static string ToFilename(string value, bool checkForEmpty)
        {
            // Every invalid file name character, '/', '\\' and ':' among them, becomes '_'. The length is
            // kept, e.g. "a/b:c" gives "a_b_c".
            string result;
            // With checkForEmpty false, a null value throws a NullReferenceException at the first
            // Replace.
            if(checkForEmpty)
                AssertNotNullOrEmpty("value", value);
            result = value;
            foreach (char ch in System.IO.Path.GetInvalidFileNameChars())
                result = result.Replace(ch, '_');
            result = result.Replace('/', '_');
            result = result.Replace('\\', '_');
            result = result.Replace(':', '_');
            return result;
        }
        /// <summary>
        /// Archives the given file names within the given directory according to the given search pattern into
        /// the archive root directory with the given current date time prepending the given archive root directory.
        /// </summary>
        /// <param name="directory"> The name of the origin directory to move the files from.</param>
        /// <param name="searchPattern"> The search pattern on how to recognize the given file to archive.</param>
        /// <param name="archiveRoot"> The name of the root archive directory to move the files to.</param>
        /// <param name="archiveDirectory"> The path to the archive directory.</param>
        /// <returns>
        /// The path to the archive directory used for archiving.
        /// </returns>
        public static string Archive(string directory, string searchPattern, string archiveRoot, string archiveDirectory)
        {
            AssertNotNullOrEmpty("directory", directory);
            AssertNotNullOrEmpty("searchPattern", searchPattern);
            // Either an existing archiveDirectory or an archiveRoot is needed. If archiveDirectory
            // is given but does not exist, archiveRoot is used instead.
            if (String.IsNullOrEmpty(archiveRoot) && String.IsNullOrEmpty(archiveDirectory))
                throw new System.ArgumentException("Parameters archiveRoot and archiveDirectory must not both be empty.");

            // A missing source directory is not an error, and the empty return tells the caller
            // that nothing was archived.
            if (!Directory.Exists(directory))
                return string.Empty;

            // A new folder under archiveRoot gets a second-resolution timestamp name such as
            // "20240131 142500". Two runs within the same second share that folder.
            if (string.IsNullOrEmpty(archiveDirectory) || !Directory.Exists(archiveDirectory))
                archiveDirectory = String.Format("{0}\\{1}", archiveRoot, DateTime.Now.ToString("yyyyMMdd HHmmss"));

            // The folder is created only when there are files to move, so no empty archive folders
            // are left behind.
            if (Directory.GetFiles(directory, searchPattern).Length > 0)
            {
                try
                {
                    // create the archive directory if needed
                    if (!Directory.Exists(archiveDirectory))
                        Directory.CreateDirectory(archiveDirectory);
                }
                catch (Exception ex)
                {
                    // The original error is kept as the inner exception, and the message names the
                    // folder.
                    throw new System.IO.IOException(String.Format("Could not create archive directory\r\n\r\n   {0}", archiveDirectory), ex);
                }
            }

            // archive each matching file
            foreach (string fileName in Directory.GetFiles(directory, searchPattern))
            {
                // The first failed move throws, and files already moved stay in the archive.
                try
                {
                    // move the file to the archive
                    File.Move(fileName, archiveDirectory + "\\" + Path.GetFileName(fileName));
                }
                catch (Exception ex)
                {
                    throw new System.IO.IOException(String.Format("Could not move {0} to {1}", fileName, archiveDirectory + "\\" + Path.GetFileName(fileName)), ex);
                }
            }

            // The folder path is returned even when no files matched and the folder was never
            // created.
            return archiveDirectory;
        }

        /// <summary>
        /// Returns a time stamp from the date time string of now.
        /// </summary>
        /// <returns>Timestamp String of the actual date.</returns>
        public static string GetTimeStamp()
        {
            // Four fraction digits are used; the fixed layout makes string order match time order.
            return DateTime.Now.ToString("yyyyMMddHHmmssffff");
        }

        /// <summary>
        /// Calculates the difference of the given float value to round it into the next 10th place value.
        /// </summary>
        /// <param name="val">The double value to calculate the difference of to round it into the next high 10th place.</param>
        /// <returns>The difference of the given double value to round it into the next higher 10th place.</returns>
        public static int InitialCeilingDiff(double val)
        {
            // Distance from floor(val) up to the next multiple of 10, with a result below 5 pushed
            // one step of 10 further. 23.4 gives 30-23 = 7; 27 gives 3 and then 13; 20 gives 0 and
            // then 10.
            double upper = Math.Ceiling(val / 10) * 10;
            double diff = upper - Math.Floor(val);
            if (diff < 5)
                diff += 10; // raise to upper 10th
            return (int)diff;
        }

        /// <summary>
        /// Calculates the difference of the given float value to round it into the next 10th place value.
        /// </summary>
        /// <param name="val">The double value to calculate the difference of to round it into the next low 10th place.</param>
        /// <returns>The difference of the given double value to round it into the next lower 10th place.</returns>
        public static int InitialFloorDiff(double val)
        {
            // The complement of the distance to the next multiple of 10, again raised by 10 when
            // below 5. 23.4 gives 10-7 = 3 and then 13; 27 gives 10-3 = 7; 20 gives 10.
            double upper = Math.Ceiling(val / 10) * 10;
            double diff = upper - Math.Floor(val);
            diff = 10 - diff; // lowering down to the next 10th
            if (diff < 5)
                diff += 10; // if value is not significantly lowered - raise it to next upper 10th
            return (int)diff;
        }

        #endregion
    }
}
