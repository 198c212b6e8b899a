/*
 * Static helpers that let code on any thread change Windows Forms controls. Each public method
 * checks InvokeRequired on its target control. When the caller is not on the thread that created
 * the control's handle, it packs the arguments into an object array and passes a private delegate,
 * bound to the matching InternalSafe method, to Control.Invoke, which blocks until the UI thread
 * has run it. Otherwise it applies the same change directly. Delegate, internal method and public
 * method come in matching sets, so a change to one behaviour must be made in both the internal
 * method and the direct branch; no state is shared between calls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace Garlario.Utilities.Gui
{
	/// <summary>
	/// Sealed, with only a private instance constructor and static members, so it is used through
	/// the type name and never instantiated or subclassed.
	/// </summary>
	public sealed class MultithreadingGUIHelper
	{
		#region Private Delegates
		/// <summary>
		/// Each delegate mirrors the parameter list of one InternalSafe method. Control.Invoke
		/// needs a concrete delegate type, and it binds the object array passed with it to these
		/// parameters by position, so count, order and types must line up.
		/// </summary>
		private delegate void ChangeLabelColorDelegate(Label label, Color color);

		private delegate void ChangeTextBoxColorDelegate(TextBox textBox, Color color);

		private delegate void ImageControlDelegate(PictureBox control, Image value);

		private delegate void EnableControlDelegate(Control control);

		private delegate void VisibleControlDelegate(Control control, bool value);

		private delegate void DisableControlDelegate(Control control);

		private delegate void SetTextInTextBoxDelegate(TextBox textBox, string text);

		private delegate void SetValueInNumericUpDownDelegate(NumericUpDown numericUpDown, decimal value);

		private delegate void SetTextOfLabelDelegate(Label label, string text);

		private delegate void SetTextOfGroupBoxDelegate(GroupBox groupBox, string text);

		private delegate void AddRowToDataGridDelegate(DataGrid dataGrid, DataRow row);

		private delegate void SetDataSourceForDataGridDelegate(DataGrid dataGrid, DataTable dataTable);

		private delegate void SetDataSourceDataViewForDataGridDelegate(DataGrid dataGrid, DataView dataView);

		private delegate void AddItemToListViewDelegate(ListView listView, ListViewItem listViewItem);

		private delegate void ClearListViewDelegate(ListView listView);

		private delegate void BeginUpdateListBoxDelegate(ListBox listBox);

		private delegate void EndUpdateListBoxDelegate(ListBox listBox);

		private delegate void ClearItemsOfListBoxDelegate(ListBox listBox);

		private delegate void AddItemToListBoxDelegate(ListBox listBox, object listBoxItem);

		private delegate void AddItemToComboBoxDelegate(ComboBox comboBox, object comboBoxItem);

		private delegate void SetSelectedIndexOfComboBoxDelegate(ComboBox comboBox, int selectedIndex);

		private delegate void SetSelectedIndexOfListBoxDelegate(ListBox comboBox, int selectedIndex);

		private delegate void SetSelectedItemOfListBoxDelegate(ListBox comboBox, object selectedItem);

		private delegate void ShowFormDelegate(Form form);

		private delegate void CloseFormDelegate(Form form);

		private delegate void SafeAddToPanelDelegate(Panel panel, Control control);

		private delegate void SafeSetBackgroundToLabelDelegate(Label label, Bitmap bitmap);

		private delegate void SafeSetProgressBarDelegate(ProgressBar progressBar, int maxValue, int value);

		private delegate void SafeClearChildrenControlsDelegate(Control control);
		#endregion

		#region Private Constructors
		static MultithreadingGUIHelper()
		{
		}

		/// <summary>
		/// Private so that no instance can be created; every member is static.
		/// </summary>
		private MultithreadingGUIHelper()
		{

		}
		#endregion
		#region Private Intenal Methods 
		/// <summary>
		/// The internal methods run on the UI thread once Invoke has marshalled the call. Each
		/// repeats the direct branch of its public counterpart, so the two paths must be kept
		/// identical.
		/// </summary>
		private static void InternalSafeEnableControl(Control control)
		{
			control.Enabled = true;
		}

		private static void InternalSafeVisibleControl(Control control, bool value)
		{
			control.Visible = value;
		}

		private static void InternalSafeDisableControl(Control control)
		{
			control.Enabled = false;
		}

		private static void InternalSafeChangeLabelColor(Label label, Color color)
		{
			label.ForeColor = color;
		}

		private static void InternalSafeChangeTextBoxColor(TextBox textBox, Color color)
		{
			textBox.ForeColor = color;
		}

		private static void InternalSafeImagePictureBox(PictureBox pictureBox, Image image)
		{
			pictureBox.Image = image;
		}

		private static void InternalSafeSetTextInTextBox(TextBox textBox, string text)
		{
			textBox.Text = text;
		}

		private static void InternalSafeSetValueInNumericUpDown(NumericUpDown numericUpDown, decimal value)
		{
			numericUpDown.Value = value;
		}

		private static void InternalSafeSetTextOfLabel(Label label, string text)
		{
			label.Text = text;
		}

		private static void InternalSafeSetTextOfGroupBox(GroupBox groupBox, string text)
		{
			groupBox.Text = text;
		}

		private static void InternalSafeAddRowToDataGrid(DataGrid dataGrid, DataRow row)
		{
			// Precondition: the grid must be bound to a DataTable, as SafeSetDataSourceForDataGrid
			// does. A DataView source, as set by SafeSetDataSourceDataViewForDataGrid, fails this
			// cast with InvalidCastException.
			DataTable dataTable = (DataTable)dataGrid.DataSource;
			// Rows.Add throws ArgumentException if the row belongs to another table, so the row
			// should come from this table's NewRow.
			dataTable.Rows.Add(row);
		}

		private static void InternalSafeAddItemToListView(ListView listView, ListViewItem listViewItem)
		{
			listView.Items.Add(listViewItem);
			// Scrolls the newly added item into view. After the add, Count - 1 is its index: with
			// four items beforehand, Count becomes 5 and index 4 is shown.
			listView.EnsureVisible(listView.Items.Count - 1);
		}

		private static void InternalSafeClearListView(ListView listView)
		{
			listView.Items.Clear();
		}

		private static void InternalSafeAddItemToListBox(ListBox listBox, object listBoxItem)
		{
			listBox.Items.Add(listBoxItem);
		}

		private static void InternalSafeAddItemToComboBox(ComboBox comboBox, object comboBoxItem)
		{
			comboBox.Items.Add(comboBoxItem);
		}

		private static void InternalSafeSetSelectedIndexOfComboBox(ComboBox comboBox, int selectedIndex)
		{
			comboBox.SelectedIndex = selectedIndex;
		}

		private static void InternalSafeBeginUpdateListBox(ListBox listBox)
		{
			// BeginUpdate suspends redrawing until the matching EndUpdate. This lets a batch of
			// adds or a clear repaint once instead of per item.
			listBox.BeginUpdate();
		}

		private static void InternalSafeClearItemsOfListBox(ListBox listBox)
		{
			listBox.Items.Clear();
		}

		private static void InternalSafeEndUpdateListBox(ListBox listBox)
		{
			listBox.EndUpdate();
		}

		private static void InternalSafeSetSelectedIndexOfListBox(ListBox listBox, int selectedIndex)
		{
			listBox.SelectedIndex = selectedIndex;
		}

		private static void InternalSafeSetSelectedItemOfListBox(ListBox listBox, object selectedItem)
		{
			listBox.SelectedItem = selectedItem;
		}

		private static void InternalSafeSetDataSourceForDataGrid(DataGrid dataGrid, DataTable dataTable)
		{
			dataGrid.DataSource = dataTable;
		}

		private static void InternalSafeSetDataSourceDataViewForDataGrid(DataGrid dataGrid, DataView dataView)
		{
			dataGrid.DataSource = dataView;
		}

		private static void InternalSafeShowForm(Form form)
		{
			form.Show();
		}

		private static void InternalSafeCloseForm(Form form)
		{
			form.Close();
		}

		private static void InternalSafeAddToPanel(Panel panel, Control control)
		{
			panel.Controls.Add(control);
		}

		private static void InternalSafeSetBackgroundToLabel(Label label, Bitmap bitmap)
		{
			label.Image = bitmap;
		}

		/// <summary>
		/// Maximum is set before Value so that the value is checked against the new bound. Only the
		/// upper bound is clamped: maxValue 100 with value 150 stores 100, and value 40 stores 40.
		/// </summary>
		private static void InternalSafeSetProgressBar(ProgressBar progressBar, int maxValue, int value)
		{
			progressBar.Maximum = maxValue;
			if (value > maxValue)
			{
				progressBar.Value = maxValue;
			}
			else
			{
				progressBar.Value = value;
			}
		}

		private static void InternalSafeClearChildrenControls(Control control)
		{
			control.Controls.Clear();
		} 
		#endregion
		#region Public Methods
		/// <summary>
		/// Public methods share one shape. If InvokeRequired, marshal through Invoke and return;
		/// otherwise change the control on the current thread. Exceptions raised inside the
		/// marshalled call come back to the caller out of Invoke.
		/// </summary>
		public static void SafeSetPictureBoxImage(PictureBox control, Image image)
		{
			if (control.InvokeRequired)
			{
				// Array order must match ImageControlDelegate's (PictureBox, Image) parameters,
				// because Invoke binds arguments by position.
				object[] dynamicInvokeArguments = new object[]{control, image};
				control.Invoke(new ImageControlDelegate(InternalSafeImagePictureBox), dynamicInvokeArguments);
				return;
			}
			control.Image = image;
		}

		public static void SafeEnableControl(Control control)
		{
			if (control.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{control};
				control.Invoke(new EnableControlDelegate(InternalSafeEnableControl), dynamicInvokeArguments);
				return;
			}
			control.Enabled = true;
		}

		public static void SafeVisibleControl(Control control, bool value)
		{
			if (control.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{control, value};
				control.Invoke(new VisibleControlDelegate(InternalSafeVisibleControl), dynamicInvokeArguments);
				return;
			}
			control.Visible = value;
		}

		public static void SafeDisableControl(Control control)
		{
			if (control.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{control};
				control.Invoke(new DisableControlDelegate(InternalSafeDisableControl), dynamicInvokeArguments);
				return;
			}
			control.Enabled = false;
		}

		/// <summary>
		/// The only public method that catches exceptions from the marshalled call. It reports them
		/// in a message box on the calling thread instead of letting them propagate. The direct
		/// branch has no such handling.
		/// </summary>
		public static void SafeChangeLabelColor(Label label, Color color)
		{
			if (label.InvokeRequired)
			{
				try 
				{
					object[] dynamicInvokeArguments = new object[]{label, color};
					label.Invoke(new ChangeLabelColorDelegate(InternalSafeChangeLabelColor), dynamicInvokeArguments);
				}
				catch(Exception ex)
				{
					// Shows the exception message followed by its stack trace on a new line, with
					// an OK button and error icon. The calling thread blocks until the box is
					// dismissed.
					MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace.ToString(), "SPS Client Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				label.ForeColor = color;
			}
		}

		public static void SafeChangeTextBoxColor(TextBox textBox, Color color)
		{
			if (textBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{textBox, color};
				textBox.Invoke(new ChangeTextBoxColorDelegate(InternalSafeChangeTextBoxColor), dynamicInvokeArguments);
				return;
			}
			textBox.ForeColor = color;
		}

		public static void SafeSetTextInTextBox(TextBox textBox, string text)
		{
			if (textBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{textBox, text};
				textBox.Invoke(new SetTextInTextBoxDelegate(InternalSafeSetTextInTextBox), dynamicInvokeArguments);
				return;
			}
			textBox.Text = text;
		}

		/// <summary>
		/// Sets the control's Value, not its Text. NumericUpDown throws ArgumentOutOfRangeException
		/// for a value outside Minimum..Maximum.
		/// </summary>
		public static void SafeSetTextOfNumericUpDown(NumericUpDown numericUpDown, decimal value)
		{
			if (numericUpDown.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{numericUpDown, value};
				numericUpDown.Invoke(new SetValueInNumericUpDownDelegate(InternalSafeSetValueInNumericUpDown), dynamicInvokeArguments);
				return;
			}
			numericUpDown.Value = value;
		}

		public static void SafeSetTextOfLabel(Label label, string text)
		{
			if (label.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{label, text};
				label.Invoke(new SetTextOfLabelDelegate(InternalSafeSetTextOfLabel), dynamicInvokeArguments);
				return;
			}
			label.Text = text;
		}

		public static void SafeSetTextOfGroupBox(GroupBox groupBox, string text)
		{
			if (groupBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{groupBox, text};
				groupBox.Invoke(new SetTextOfGroupBoxDelegate(InternalSafeSetTextOfGroupBox), dynamicInvokeArguments);
				return;
			}
			groupBox.Text = text;
		}

		public static void SafeAddRowToDataGrid(DataGrid dataGrid, DataRow row)
		{
			if (dataGrid.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{dataGrid, row};
				dataGrid.Invoke(new AddRowToDataGridDelegate(InternalSafeAddRowToDataGrid), dynamicInvokeArguments);
				return;
			}
			// Same DataTable precondition as InternalSafeAddRowToDataGrid: the current DataSource
			// must be a DataTable.
			DataTable dataTable = (DataTable)dataGrid.DataSource;
			dataTable.Rows.Add(row);
		}

		public static void SafeAddItemToListView(ListView listView, ListViewItem listViewItem)
		{
			if (listView.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listView, listViewItem};
				listView.Invoke(new AddItemToListViewDelegate(InternalSafeAddItemToListView), dynamicInvokeArguments);
				return;
			}
			
			listView.Items.Add(listViewItem);
			// Same scroll as the marshalled path: Count - 1 indexes the item just added.
			listView.EnsureVisible(listView.Items.Count - 1);
		}

		public static void SafeClearListView(ListView listView)
		{
			if (listView.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listView};
				listView.Invoke(new ClearListViewDelegate(InternalSafeClearListView), dynamicInvokeArguments);
				return;
			}
			
			listView.Items.Clear();
		}

		/// <summary>
		/// Meant to be paired with SafeEndUpdateListBox around a batch such as
		/// SafeClearItemsOfListBox followed by several SafeAddItemToListBox calls. Each call
		/// marshals separately, so the UI thread may run other messages between them while redraw
		/// stays suspended.
		/// </summary>
		public static void SafeBeginUpdateListBox(ListBox listBox)
		{
			if (listBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listBox};
				listBox.Invoke(new BeginUpdateListBoxDelegate(InternalSafeBeginUpdateListBox), dynamicInvokeArguments);
				return;
			}

			listBox.BeginUpdate();
		}

		/// <summary>
		/// Ends the suspension started by SafeBeginUpdateListBox; the list repaints with all
		/// changes made since.
		/// </summary>
		public static void SafeEndUpdateListBox(ListBox listBox)
		{
			if (listBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listBox};
				listBox.Invoke(new EndUpdateListBoxDelegate(InternalSafeEndUpdateListBox), dynamicInvokeArguments);
				return;
			}

			listBox.EndUpdate();
		}

		public static void SafeClearItemsOfListBox(ListBox listBox)
		{
			if (listBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listBox};
				listBox.Invoke(new ClearItemsOfListBoxDelegate(InternalSafeClearItemsOfListBox), dynamicInvokeArguments);
				return;
			}

			listBox.Items.Clear();
		}

		public static void SafeAddItemToListBox(ListBox listBox, object listBoxItem)
		{
			if (listBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listBox, listBoxItem};
				listBox.Invoke(new AddItemToListBoxDelegate(InternalSafeAddItemToListBox), dynamicInvokeArguments);
				return;
			}

			listBox.Items.Add(listBoxItem);
		}

		public static void SafeAddItemToComboBox(ComboBox comboBox, object newItem)
		{
			if (comboBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{comboBox, newItem};
				comboBox.Invoke(new AddItemToComboBoxDelegate(InternalSafeAddItemToComboBox), dynamicInvokeArguments);
				return;
			}

			comboBox.Items.Add(newItem);
		}

		/// <summary>
		/// A selectedIndex of -1 clears the selection. Any other value outside 0..Items.Count-1
		/// throws ArgumentOutOfRangeException from ComboBox.
		/// </summary>
		public static void SafeSetSelectedIndexOfComboBox(ComboBox comboBox, int selectedIndex)
		{
			if (comboBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{comboBox, selectedIndex};
				comboBox.Invoke(new SetSelectedIndexOfComboBoxDelegate(InternalSafeSetSelectedIndexOfComboBox), dynamicInvokeArguments);
				return;
			}

			comboBox.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Same index rules as the combo box version: -1 clears the selection, and out-of-range
		/// values throw.
		/// </summary>
		public static void SafeSetSelectedIndexOfListBox(ListBox listBox, int selectedIndex)
		{
			if (listBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listBox, selectedIndex};
				listBox.Invoke(new SetSelectedIndexOfListBoxDelegate(InternalSafeSetSelectedIndexOfListBox), dynamicInvokeArguments);
				return;
			}

			listBox.SelectedIndex = selectedIndex;
		}

		public static void SafeSetSelectedItemOfListBox(ListBox listBox,object selectedItem)
		{
			if (listBox.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{listBox, selectedItem};
				listBox.Invoke(new SetSelectedItemOfListBoxDelegate(InternalSafeSetSelectedItemOfListBox), dynamicInvokeArguments);
				return;
			}

			listBox.SelectedItem = selectedItem;
		}

		/// <summary>
		/// Replaces the grid's binding with the table. SafeAddRowToDataGrid depends on this kind of
		/// source being in place.
		/// </summary>
		public static void SafeSetDataSourceForDataGrid(DataGrid dataGrid, DataTable dataTable)
		{
			if (dataGrid.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{dataGrid, dataTable};
				dataGrid.Invoke(new SetDataSourceForDataGridDelegate(InternalSafeSetDataSourceForDataGrid), dynamicInvokeArguments);
				return;
			}
			dataGrid.DataSource = dataTable;
		}

		/// <summary>
		/// After this call DataSource holds a DataView, so SafeAddRowToDataGrid no longer applies
		/// to this grid until a DataTable is bound again.
		/// </summary>
		public static void SafeSetDataSourceDataViewForDataGrid(DataGrid dataGrid, DataView dataView)
		{
			if (dataGrid.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{dataGrid, dataView};
				dataGrid.Invoke(new SetDataSourceDataViewForDataGridDelegate(InternalSafeSetDataSourceDataViewForDataGrid), dynamicInvokeArguments);
				return;
			}
			dataGrid.DataSource = dataView;
		}

		/// <summary>
		/// Show is marshalled to the thread that owns the form's handle, so the form is shown on
		/// that thread's message loop, not the worker's.
		/// </summary>
		public static void SafeShowForm(Form form)
		{
			if (form.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{form};
				form.Invoke(new ShowFormDelegate(InternalSafeShowForm), dynamicInvokeArguments);
				return;
			}
			form.Show();
		}

		/// <summary>
		/// Close runs on the form's owning thread; FormClosing and FormClosed handlers therefore
		/// also run there.
		/// </summary>
		public static void SafeCloseForm(Form form)
		{
			if (form.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{form};
				form.Invoke(new CloseFormDelegate(InternalSafeCloseForm), dynamicInvokeArguments);
				return;
			}
			form.Close();
		}

		/// <summary>
		/// Controls.Add makes the panel the control's parent; a control already in another
		/// container is moved out of it.
		/// </summary>
		public static void SafeAddControlToPanel(Panel panel, Control control)
		{
			if (panel.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{panel, control};
				panel.Invoke(new SafeAddToPanelDelegate(InternalSafeAddToPanel), dynamicInvokeArguments);
				return;
			}

			panel.Controls.Add(control);
		}

		/// <summary>
		/// Sets the label's Image property, drawn according to the label's ImageAlign. BackColor
		/// and BackgroundImage are not changed.
		/// </summary>
		public static void SafeSetLabelBackground(Label label, Bitmap bitmap)
		{
			if (label.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{label, bitmap};
				label.Invoke(new SafeSetBackgroundToLabelDelegate(InternalSafeSetBackgroundToLabel), dynamicInvokeArguments);
				return;
			}

			label.Image = bitmap;
		}

		public static void SafeSetProgressBar(ProgressBar progressBar, int maxValue, int value)
		{
			if (progressBar.InvokeRequired)
			{
				// Three arguments, in the order of SafeSetProgressBarDelegate: bar, maximum,
				// value.
				object[] dynamicInvokeArguments = new object[]{progressBar, maxValue, value};
				progressBar.Invoke(new SafeSetProgressBarDelegate(InternalSafeSetProgressBar), dynamicInvokeArguments);
				return;
			}

			// Same clamp as InternalSafeSetProgressBar with the test reversed. value equal to
			// maxValue takes the first branch, e.g. 100 of 100 fills the bar.
			progressBar.Maximum = maxValue;
			if (value <= maxValue)
			{
				progressBar.Value = value;
			}
			else
			{
				progressBar.Value = maxValue;
			}
		}

		/// <summary>
		/// Removes every child of the control.
		/// </summary>
		public static void SafeClearChildrenControls(Control control)
		{
			if (control.InvokeRequired)
			{
				object[] dynamicInvokeArguments = new object[]{control};
				control.Invoke(new SafeClearChildrenControlsDelegate(InternalSafeClearChildrenControls), dynamicInvokeArguments);
				return;
			}
			// Controls.Clear detaches the children without disposing them, so the caller stays
			// responsible for disposing any that are no longer needed.
			control.Controls.Clear();
		} 
		#endregion
	}
}
