/*
 * Builds a modal parameter form at run time from a list of OneField descriptors, then turns the
 * user's input back into one comma-separated parameter string. The constructor stores the field
 * list and the incoming string. InitializeControls then lays out one row per field and records
 * that row's input control in controlsMetaList, at the same index as the field in metaList. On OK,
 * btnOK_Click walks both lists in step, validates each value and joins the values with commas; the
 * caller reads the result through GetParameter. Browse buttons fill their row's text box from a
 * file or folder dialog.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
namespace EvoInstrument
{
	public class MacroParameterDialog : Form
	{
		#region private members	
		private String macroName;
		/// <summary>
		/// Starts as the caller's string and is replaced by the joined input only after every field
		/// passes validation, so a dialog closed any other way hands back the original value.
		/// </summary>
		private String parameter;
		/// <summary>
		/// OneField entries, one per row; an entry's index is the key it shares with
		/// controlsMetaList in every handler.
		/// </summary>
		private ArrayList metaList;
		/// <summary>
		/// Gets exactly one entry per metaList entry, null for field types without an input
		/// control, so index i always names the control for field i.
		/// </summary>
		private ArrayList controlsMetaList;

		private Button btnOK;
		private Button btnCancel;
		private Button btnHelp;
		private Panel panel1;
		#endregion private members	
		/// <summary>
		/// strParameter is only read here; the edited value comes back through GetParameter, not
		/// through the ref argument.
		/// </summary>
		public MacroParameterDialog(String macroname, System.Collections.ArrayList metalist, ref String strParameter)
		{

			macroName = macroname;
			metaList = metalist;
			parameter = strParameter;
			controlsMetaList = new ArrayList();

			InitializeControls();
		}
		/// <summary>
		/// Returns the joined field values after a successful OK, otherwise the string passed to
		/// the constructor.
		/// </summary>
		public String GetParameter()
		{
			return parameter;
		}
		/// <summary>
		/// Lays out rows top to bottom: a title label, then for each field a 120-pixel name label,
		/// its input control and a unit label, each row 25 pixels below the last; the form width
		/// and the button row follow from the widest row.
		/// </summary>
		private void InitializeControls()
		{
			// With no incoming parameter every control shows its descriptor default; otherwise
			// field i takes the (i+1)-th comma-separated value, the same order btnOK_Click writes
			// them in.
			Boolean isEmpty = false;
			if (parameter == null || parameter.Length == 0)
			{
				isEmpty = true;
			}

			// first line
			Label lblStep = new Label();
			lblStep.Location = new Point(10, 10);
			lblStep.Size = new Size(200, 25);
			lblStep.Text = macroName;
			this.Controls.Add(lblStep);

			int maxWidth = 0;	//Max Width of all controls
			int left = lblStep.Left;
			int labelRight, controlRight;
			int bottom = lblStep.Bottom;

			for (int i = 0; i < metaList.Count; i++)
			{
				OneField meta = (OneField)metaList[i];
				Label label = new Label();
				label.Location = new Point(left, bottom);
				label.Size = new Size(120, 25);
				label.FlatStyle = FlatStyle.System;
				label.Text = meta.FieldName;
				this.Controls.Add(label);
				labelRight = label.Right + 10;

				// Width follows FieldLength: up to 7 gives 70 pixels, 8 to 16 gives 140, above 16
				// gives 190; for example FieldLength 10 gives 140.
				int controlWidth = 70;
				if (meta.FieldLength > 7)
				{
					controlWidth = 140;
				}
				if (meta.FieldLength > 16)
				{
					controlWidth = 190;
				}

				switch (meta.FieldDesc.CurrentField)
				{
					case FieldType.FT_ALPHA:
						// Only an exact BrowseDesc type gets a Browse button; the text box and the
						// button carry the same FieldName after a three-letter prefix, which
						// browseButton_Click strips to pair them.
						if (meta.FieldDesc.GetType() == typeof(BrowseDesc))
						{
							BrowseDesc browseDesc = (BrowseDesc)meta.FieldDesc;

							TextBox textBrowseEdit = new TextBox();
							textBrowseEdit.Location = new Point(labelRight, bottom);
							textBrowseEdit.Size = new Size(controlWidth, 25);
							textBrowseEdit.Name = "txt" + meta.FieldName;
							if (isEmpty)
							{
								textBrowseEdit.Text = browseDesc.FieldValue;
							}
							else
							{
								textBrowseEdit.Text = Utility.GetStringParameter(parameter, i + 1);
							}
							this.Controls.Add(textBrowseEdit);
							controlsMetaList.Add(textBrowseEdit);
							
							Button buttonBrowse = new Button();
							buttonBrowse.Text = "Browse...";
							buttonBrowse.Location = new Point(labelRight + controlWidth + 5, bottom - 1);
							buttonBrowse.Size = new Size(50, 21);
							buttonBrowse.UseVisualStyleBackColor = true;
							buttonBrowse.Click += new EventHandler(this.browseButton_Click);

							// The prefix chosen here decides which dialog browseButton_Click
							// opens.
							switch (browseDesc.BrowseType)
							{
								case BrowseType.OpenFile:
									buttonBrowse.Name = "opn" + meta.FieldName;
									break;
								case BrowseType.SaveFile:
									buttonBrowse.Name = "sav" + meta.FieldName;
									break;
								case BrowseType.BrowseFolder:
									buttonBrowse.Name = "fld" + meta.FieldName;
									break;
								default:
									break;
							}
							this.Controls.Add(buttonBrowse);
						}
						else
						{
							AlphaDesc alphaDesc = (AlphaDesc)meta.FieldDesc;

							TextBox textEdit = new TextBox();
							textEdit.Location = new Point(labelRight, bottom);
							textEdit.Size = new Size(controlWidth, 25);
							if (isEmpty)
							{
								textEdit.Text = alphaDesc.FieldValue;
							}
							else
							{
								textEdit.Text = Utility.GetStringParameter(parameter, i + 1);
							}
							this.Controls.Add(textEdit);
							controlsMetaList.Add(textEdit);
						}

						break;	//case FieldType.FT_ALPHA:
					case FieldType.FT_NUMERIC:
						NumericDesc numericDesc = (NumericDesc)meta.FieldDesc;

						TextBox textNumeric = new TextBox();
						textNumeric.Location = new Point(labelRight, bottom);
						textNumeric.Size = new Size(controlWidth, 25);
						if (isEmpty)
						{
							textNumeric.Text = numericDesc.Number.ToString();
						}
						else
						{
							textNumeric.Text = Utility.GetStringParameter(parameter, i + 1);
						}
						this.Controls.Add(textNumeric);
						controlsMetaList.Add(textNumeric);

						break; //case FieldType.FT_NUMERIC:
					case FieldType.FT_LIST:
						ListDesc listDesc = (ListDesc)meta.FieldDesc;

						ComboBox comboList = new ComboBox();
						comboList.Location = new Point(labelRight, bottom);
						comboList.Size = new Size(controlWidth, 25);
						comboList.DropDownStyle = ComboBoxStyle.DropDownList;
						comboList.Items.AddRange(listDesc.List.ToArray());
						int selectedIndex = 0;
						if (isEmpty)
						{
							// FindString picks the first item that starts with the text, ignoring
							// case, and gives -1 if none does; SelectedIndex -1 leaves the box
							// empty, which btnOK_Click then reports as missing input.
							selectedIndex = comboList.FindString(listDesc.Default);
						}
						else
						{
							String strDefault = Utility.GetStringParameter(parameter, i + 1);
							selectedIndex = comboList.FindString(strDefault);
						}
						comboList.SelectedIndex = selectedIndex;
						this.Controls.Add(comboList);
						controlsMetaList.Add(comboList);

						break; //case FieldType.FT_LIST:
					case FieldType.FT_CHECK:
						CheckDesc checkDesc = (CheckDesc)meta.FieldDesc;

						CheckBox checkBox = new CheckBox();
						checkBox.Location = new Point(labelRight, bottom);
						checkBox.Size = new Size(controlWidth, 25);
						checkBox.FlatStyle = FlatStyle.System;
						if (isEmpty)
						{
						    checkBox.Checked = checkDesc.Checked;
						}
						else
						{
						    // Only the exact text "1" checks the box, matching the '1' or '0' that
						    // btnOK_Click writes back.
						    checkBox.Checked = (Utility.GetStringParameter(parameter, i + 1) == "1") ? true : false;
						}
						this.Controls.Add(checkBox);
						controlsMetaList.Add(checkBox);
						break; //case FieldType.FT_CHECK:
					default:
						// A null placeholder keeps controlsMetaList aligned with metaList for
						// types without a control, such as FT_BLANK.
						controlsMetaList.Add(null);
						break;
				}

				// Worked example: left 10 gives labelRight 140; with controlWidth 140,
				// controlRight is 290 and this row needs maxWidth 360.
				controlRight = labelRight + controlWidth + 10;
				Label unitLabel = new Label();
				unitLabel.Location = new Point(controlRight, bottom);
				unitLabel.Size = new Size(100, 25);
				unitLabel.FlatStyle = FlatStyle.System;
				unitLabel.Text = meta.FieldUnit;
				this.Controls.Add(unitLabel);

				// Each row is 25 pixels tall, so after the title (bottom 35) three fields end at
				// bottom 110.
				bottom = unitLabel.Bottom;
				maxWidth = Math.Max(maxWidth, controlRight + 70);
			}

			// Create the seperator panel
			panel1 = new System.Windows.Forms.Panel();
			panel1.BackColor = SystemColors.ControlDarkDark;
			panel1.Location = new System.Drawing.Point(12, bottom + 5);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(maxWidth - 24, 1);
			panel1.TabIndex = 0;
			this.Controls.Add(panel1);

			// last line
			int x = 10;
			int y = bottom + 12;

			btnOK = new Button();
			btnCancel = new Button();
			btnHelp = new Button();

			btnOK.Text = "OK";
			btnOK.Location = new Point(x, y);
			btnOK.FlatStyle = FlatStyle.System;
			btnOK.Click += new EventHandler(this.btnOK_Click);
			// Buttons sit left to right with 15 pixels between them, each placed after the
			// previous button's width.
			x = x + btnOK.Size.Width + 15;

			btnCancel.Text = "Cancel";
			btnCancel.Location = new Point(x, y);
			btnCancel.FlatStyle = FlatStyle.System;
			x = x + btnCancel.Size.Width + 15;

			btnHelp.Text = "Help";
			btnHelp.Location = new Point(x, y);
			btnHelp.FlatStyle = FlatStyle.System;

			this.Text = "Parameter";
			// Height is the button row's top plus the button height plus 33 pixels.
			this.Size = new Size(maxWidth, y + btnHelp.Size.Height + 3 + 30);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;

			// Enter triggers btnOK_Click and Esc clicks the Cancel button.
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;

			this.Controls.Add(btnOK);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnHelp);

			this.HelpButton = true;
			this.TopMost = true;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (MacroParameterDialog));
			// 
			// $this
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = (System.Drawing.Size) (resources.GetObject("$this.AutoScaleBaseSize"));
			this.AutoScroll = ((Boolean) (resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = (System.Drawing.Size) (resources.GetObject("$this.AutoScrollMargin"));
			this.AutoScrollMinSize = (System.Drawing.Size) (resources.GetObject("$this.AutoScrollMinSize"));
			this.BackgroundImage = (System.Drawing.Image) (resources.GetObject("$this.BackgroundImage"));
			this.ClientSize = (System.Drawing.Size) (resources.GetObject("$this.ClientSize"));
			this.Enabled = ((Boolean) (resources.GetObject("$this.Enabled")));
			this.Font = (System.Drawing.Font) (resources.GetObject("$this.Font"));
			this.Icon = (System.Drawing.Icon) (resources.GetObject("$this.Icon"));
			this.ImeMode = (System.Windows.Forms.ImeMode) (resources.GetObject("$this.ImeMode"));
			this.Location = (System.Drawing.Point) (resources.GetObject("$this.Location"));
			this.MaximumSize = (System.Drawing.Size) (resources.GetObject("$this.MaximumSize"));
			this.MinimumSize = (System.Drawing.Size) (resources.GetObject("$this.MinimumSize"));
			this.Name = "MacroParameterDialog";
			this.RightToLeft = (System.Windows.Forms.RightToLeft) (resources.GetObject("$this.RightToLeft"));
			this.StartPosition = (System.Windows.Forms.FormStartPosition) (resources.GetObject("$this.StartPosition"));
			this.Text = resources.GetString("$this.Text");
		}
		#endregion

		/// <summary>
		/// Builds the string field by field; the first invalid field shows a message and returns at
		/// once, which leaves parameter unchanged and the dialog open.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			for (int i = 0; i < metaList.Count; i++)
			{
				// Commas go between values, the separator GetStringParameter splits on, so a
				// result like "abc,12,1" reloads into the same rows next time.
				if (i > 0)
				{
					sb.Append(',');
				}

				OneField meta = (OneField)metaList[i];
				switch (meta.FieldDesc.CurrentField)
				{
					case FieldType.FT_ALPHA:
						TextBox textEdit = (TextBox)controlsMetaList[i];
						if (textEdit.Text.Trim().Length == 0)
						{
							String strInfo = String.Format("No input in field: {0}", meta.FieldName);
							MessageBox.Show(strInfo);
							return;
						}
						
						// Parentheses, commas and semicolons are the delimiters Utility's
						// macro-string parsers look for, so they cannot appear inside a value; '='
						// and '#' are refused as well.
						Char[] alphaFieldChar = textEdit.Text.Trim().ToCharArray();
						foreach (Char ch in alphaFieldChar)
						{
							if (ch == '(' || ch == ')' || ch == ',' || ch == ';' ||ch == '=' || ch == '#')
							{
								String strInfo = String.Format("Invalid character {0} in field {1}", ch, meta.FieldName);
								MessageBox.Show(strInfo);
								return;
							}
						}

						sb.Append(textEdit.Text.Trim());
						break;

					case FieldType.FT_NUMERIC:
						NumericDesc numericDesc = (NumericDesc)meta.FieldDesc;
						textEdit = (TextBox)controlsMetaList[i];

						if (numericDesc.IsFloat)
						{
							try
							{
								if (textEdit.Text.Trim().IndexOf(',') >= 0)
								{
									throw new FormatException();
								}
								Double d = Convert.ToDouble(textEdit.Text.Trim());
								// Bounds are inclusive: with Low 0 and High 100, 100 passes and
								// 100.5 is rejected.
								if (d < numericDesc.Low || d > numericDesc.High)
								{
									String strInfo = String.Format("Float input in field {0} within {1} and {2}", meta.FieldName, numericDesc.Low, numericDesc.High);
									MessageBox.Show(strInfo);
									return;
								}
							}
							catch (FormatException) 
							{
								String strInfo = String.Format("Invalid float input in field : {0}\n", meta.FieldName);
								MessageBox.Show(strInfo);
								return;
							}
							catch (OverflowException) 
							{
								String strInfo = String.Format("Invalid float input in field : {0}\n", meta.FieldName);
								MessageBox.Show(strInfo);
								return;
							}
							catch (ArgumentException)
							{
								String strInfo = String.Format("Invalid float input in field : {0}\n", meta.FieldName);
								MessageBox.Show(strInfo);
								return;
							}
						}
						else
						{
							try
							{
								// Convert.ToInt32 rejects a decimal point and text outside the
								// Int32 range; values equal to Low or High pass.
								int d = Convert.ToInt32(textEdit.Text.Trim());
								if (d < numericDesc.Low || d > numericDesc.High)
								{
									String strInfo = String.Format("Integer input in field {0} within {1} and {2}", meta.FieldName, numericDesc.Low, numericDesc.High);
									MessageBox.Show(strInfo);
									return;
								}
							}
							catch (FormatException) 
							{
								String strInfo = String.Format("Invalid integer in field : {0}\n", meta.FieldName);
								MessageBox.Show(strInfo);
								return;
							}
							catch (OverflowException) 
							{
								String strInfo = String.Format("Invalid integer input in field : {0}\n", meta.FieldName);
								MessageBox.Show(strInfo);
								return;
							}
							catch (ArgumentException)
							{
								String strInfo = String.Format("Invalid integer input in field : {0}\n", meta.FieldName);
								MessageBox.Show(strInfo);
								return;
							}
						}

						// The trimmed text is written, not the parsed number, so "007" stays
						// "007".
						sb.Append(textEdit.Text.Trim());
						break;

					case FieldType.FT_LIST:
						ComboBox comboList = (ComboBox)controlsMetaList[i];
						if (comboList.Text.Trim().Length == 0)
						{
							String strInfo = String.Format("No input in field {0}", meta.FieldName);
							MessageBox.Show(strInfo);
							return;
						}
						sb.Append(comboList.Text.Trim());
						break;

					case FieldType.FT_CHECK:
						CheckBox checkBox = (CheckBox)controlsMetaList[i];
						if (checkBox.Checked)
						{
						    sb.Append('1');
						}
						else
						{
						    sb.Append('0');
						}
						break;
					// FT_BLANK has a null control; a single space keeps its slot so the later
					// values stay at their positions.
					case FieldType.FT_BLANK:
						sb.Append(' ');
						break;
					// Other types add nothing, which leaves an empty slot between commas.
					default:
						break;
				}//end of switch
			}//;end of for

			// Reached only after every field passed validation.
			parameter = sb.ToString();

			// Setting DialogResult before Close lets ShowDialog return OK to the caller.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Looks for the browse field whose text box name matches the clicked button's name after
		/// the three-letter prefix. It then opens the dialog chosen by that prefix and writes the
		/// chosen path into the text box; a cancelled dialog leaves the text unchanged.
		/// </summary>
		private void browseButton_Click(object sender, EventArgs e)
		{
			//Open file, save file and folder browse dialog.
			OpenFileDialog openFileDialog;
			SaveFileDialog saveFileDialog;
			FolderBrowserDialog folderBrowserDialog;
			DialogResult result;
			TextBox textEdit;

			Button btn = (Button)sender;
			for (int i = 0; i < metaList.Count; i++)
			{
				OneField meta = (OneField)metaList[i];

				if (meta.FieldDesc.GetType() == typeof(BrowseDesc))
				{
					// Only browse fields are cast here, because their entries are always
					// TextBoxes.
					textEdit = (TextBox)controlsMetaList[i];   //Get the corresponding text edit
					if (textEdit.Name.Substring(3) == btn.Name.Substring(3))    //Get text edit name
					{
						String inputType = btn.Name.Substring(0, 3);
						switch(inputType)
						{
							case "opn":		//Open
								openFileDialog = new OpenFileDialog();
								openFileDialog.Filter = ((BrowseDesc)meta.FieldDesc).Filter;
								result = openFileDialog.ShowDialog();
								if (result != DialogResult.OK)
								{
									break;
								}
								textEdit.Text = openFileDialog.FileName;
								break;
							case "sav":		//Save
								saveFileDialog = new SaveFileDialog();
								saveFileDialog.Filter = ((BrowseDesc)meta.FieldDesc).Filter;
								result = saveFileDialog.ShowDialog();
								if (result != DialogResult.OK)
								{
									break;
								}
								textEdit.Text = saveFileDialog.FileName;
								break;
							case "fld":		//Folder
								folderBrowserDialog = new FolderBrowserDialog();
								// Browsing starts from the desktop root.
								folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
								result = folderBrowserDialog.ShowDialog();
								if (result == DialogResult.OK)
								{
									textEdit.Text = folderBrowserDialog.SelectedPath;
								}
								break;
							default:
								break;

						}
					}
				}
			}
		}
	}
}
