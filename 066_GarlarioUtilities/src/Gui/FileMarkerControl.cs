/*
 * Shows a list of text lines, each numbered from 1, and paints the lines that have error text in
 * red. SetupComponent fills the list from the strings and from a hash of error texts keyed by line
 * number. It also remembers which items carry error text and writes an error summary to the top
 * label. Selecting a row shows that row's error text in the bottom label and in the tooltip. On
 * Load the list scrolls to the first error row that SetupComponent recorded, so SetupComponent has
 * to run before Load.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Garlario.Utilities.Gui
{
    public class FileMarkerControl : UserControl
    {
        public ListView ListView;
        public Label LabelBottom;
        public Label LabelTop;
        private ColumnHeader LineNumber;
        /// <summary>
        /// Maps each error row's ListViewItem to its error string; the selection handler looks the
        /// selected item up here.
        /// </summary>
        private Hashtable _listViewItemToErrortext = new Hashtable();
        private ToolTip toolTip1;
        private IContainer components;
        private ColumnHeader LineText;
        /// <summary>
        /// Zero-based index of the first error row; it stays 0 when there are no errors.
        /// </summary>
        private int _first;

        public FileMarkerControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ListView = new ListView();
            LineNumber = new ColumnHeader();
            LineText = new ColumnHeader();
            LabelBottom = new Label();
            LabelTop = new Label();
            toolTip1 = new ToolTip(components);
            SuspendLayout();



            ListView.Columns.AddRange(new ColumnHeader[] { LineNumber, LineText });
            ListView.Dock = DockStyle.Fill;
            ListView.FullRowSelect = true;
            ListView.GridLines = true;
            ListView.HeaderStyle = ColumnHeaderStyle.None;
            ListView.Location = new Point(0, 20);
            ListView.MultiSelect = false;
            ListView.Name = "ListView";
            ListView.Size = new Size(656, 252);
            ListView.TabIndex = 9;
            ListView.View = View.Details;
            ListView.Resize += ListView_Resize;
            ListView.SelectedIndexChanged += ListView_SelectedIndexChanged;
            
            LineNumber.Text = "Line";
            LineNumber.Width = 50;
            LineText.Text = "";
            LineText.Width = 600;

            LabelBottom.Dock = DockStyle.Bottom;
            LabelBottom.Location = new Point(0, 272);
            LabelBottom.Name = "LabelBottom";
            LabelBottom.Size = new Size(656, 40);
            LabelBottom.TabIndex = 10;

            

            LabelTop.Dock = DockStyle.Top;
            LabelTop.Location = new Point(0, 0);
            LabelTop.Name = "LabelTop";
            LabelTop.Size = new Size(656, 20);
            LabelTop.TabIndex = 11;

            Controls.Add(ListView);
            Controls.Add(LabelTop);
            Controls.Add(LabelBottom);

            Name = "FileMarkerControl";
            Size = new Size(656, 312);

            Load += FileMarkerControl_Load;
            ResumeLayout(false);
        }

        private void FileMarkerControl_Load(object sender, EventArgs e)
        {
            if (ListView.Items.Count > 0)
            {
                ListView.EnsureVisible(_first);
            }
        }

        private void ListView_Resize(object sender, EventArgs e)
        {
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ArrayList indices = new ArrayList(ListView.SelectedItems);
            // MultiSelect is off, so at most one item is selected; when the selection is cleared,
            // both labels keep their last text.
            if (indices.Count > 0)
            {
                var lvi = ((ListViewItem)indices[0]);
                if (_listViewItemToErrortext.ContainsKey(lvi))
                {
                    toolTip1.SetToolTip(ListView, (string)_listViewItemToErrortext[lvi]);
                    LabelBottom.Text = (string)_listViewItemToErrortext[lvi];
                }
                else
                {
                    toolTip1.SetToolTip(ListView, "");
                    LabelBottom.Text = "";
                }
            }
        }

        /// <summary>
        /// Stretches the last column over the width left after the scrollbar, 4 pixels and the
        /// other columns, e.g. 656-17-4-50 = 585; it never shrinks the column.
        /// </summary>
        private void ResizeLastListViewColumnn(ListView listView)
        {
            var count = listView.Columns.Count;
            var viewWidth = listView.Width - SystemInformation.VerticalScrollBarWidth - 4;
            var width = 0;
            if (count >= 1)
            {
                for (var i = 0; i < count - 1; i++)
                {
                    width += listView.Columns[i].Width;
                }
                if (width < viewWidth)
                {
                    listView.Columns[count - 1].Width = viewWidth - width;
                }
            }
        }

        public void SetupComponent(ArrayList textStrings, Hashtable lineToErrortextHash)
        {
            var font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            uint i = 0;
            uint first = uint.MaxValue;
            uint last = 0;
            bool lineHasError;
            foreach (string text in textStrings)
            {
                i += 1;
                var listViewItem = new ListViewItem();
                listViewItem.Font = font;
                var lvsi = new ListViewItem.ListViewSubItem();
                // i is a uint, so the hash keys must be boxed uint values; a boxed int 5 does not
                // equal a boxed uint 5.
                lineHasError = lineToErrortextHash.ContainsKey(i);
                lvsi.Text = text;
                lvsi.Font = font;
                // Right-aligns the number in 5 characters, e.g. 7 becomes "    7".
                listViewItem.Text = String.Format("{0,5}",i);
                listViewItem.SubItems.Add(lvsi);
                if (lineHasError)
                {
                    first = i < first ? i : first;
                    last = i > last ? i : last;
                    lvsi.BackColor = Color.Red;
                    _listViewItemToErrortext.Add(listViewItem, (string) lineToErrortextHash[i]);
                }
                // Without this, the item's style overrides the sub-item's red background and font.
                listViewItem.UseItemStyleForSubItems = false;
                ListView.Items.Add(listViewItem);
            }
            toolTip1.SetToolTip(ListView, "");
            if (lineToErrortextHash.Count > 0)
            {
                // The plural wording is used only when first and last differ.
                if (last > first)
                {
                    LabelTop.Text = lineToErrortextHash.Count + " errors, first in line " + first + ", last in line " + last + ".";
                }
                else
                {
                    LabelTop.Text = lineToErrortextHash.Count + " error, first in line " + first + ".";
                }
                _first = (int)first - 1;
            }
        }
    }
}
