/*
 * Extends ListView with a built-in context menu holding Copy and Select All, the same two actions
 * on Ctrl+C and Ctrl+A, and full-row selection. The constructor builds the menu items once; the
 * ContextMenu setter, AddDefaultMenuItems and AddContextMenuItem all append to the one shared
 * _contextMenu, and the separator flag decides whether a custom item is preceded by a divider.
 * Copy writes the selected rows to the clipboard as tab-separated text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace Garlario.Utilities.Gui.Controls
{
    /// <summary>
    /// A specialized ListView with additional Context menu functionality.
    /// Enables CTRL+A for "Select All" and CTRL-C to "Copy to clipboard".
    /// </summary>
    public class UserControlListView : System.Windows.Forms.ListView
    {	
        #region Attribute

        /// <summary>
        /// Needed to enable the resizability of the controls
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Backing menu for the ContextMenu override; the Copy and Select All items below are
        /// created once and appended to whichever menu is current.
        /// </summary>
        private ContextMenu _contextMenu;
        MenuItem menuItemCopy;
        MenuItem menuItemSelectAll;
        
        /// <summary>
        /// Set once the default items are in the menu, so the first item from AddContextMenuItem
        /// gets a separator; cleared after that so later items follow without one.
        /// </summary>
        private bool needDefaultMenuSeparator;

        #endregion
        
        

        #region CTOR

        public UserControlListView()
        {
            InitializeComponent();

            // Runs while MultiSelect still has the ListView default of true, so Select All is
            // included; changing MultiSelect later does not rebuild the menu.
            CreateContextMenu();

            FullRowSelect = true;
        }
        

        #endregion



        #region Properties

        public override ContextMenu ContextMenu
        {
            get
            {
                return _contextMenu;
            }
            set
            {
                // A menu that already has items gets a separator, then Copy and Select All are
                // appended regardless of MultiSelect, and the result is handed to the base
                // control.
                _contextMenu = value;
                
                if (_contextMenu.MenuItems.Count > 0)
                {
                    _contextMenu.MenuItems.Add(new MenuItem("-"));
                }

                _contextMenu.MenuItems.Add(menuItemCopy);
                _contextMenu.MenuItems.Add(menuItemSelectAll);

                base.ContextMenu = _contextMenu;
            }
        }

        #endregion


	
        #region Methods

        /// <summary>
        /// Disposes the base control and all contained resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Process the keys pressed. In this class CTRL-A and CTRL-C get examined
        /// to do the correct task. 
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            Keys key = (keyData & Keys.KeyCode);
            // Masking with Keys.Control keeps only the Ctrl bit, so Ctrl+Shift+A also counts as
            // Ctrl+A.
            Keys modifier = (keyData & Keys.Control);

            int rows = SelectedItems.Count;

            if ((modifier == Keys.Control || modifier == Keys.ControlKey)) {
                if (key == Keys.A) {
                    SelectAll();
                    return true; // Consume this special key
                }
                else if (key == Keys.C && rows > 0) {
                    CopySelectedTextToClipBoard();
                    return true; // Consume this special key
                }
                else {
                    return base.ProcessDialogKey(keyData);
                }
            }
            else {
                return base.ProcessDialogKey(keyData);
            }            
        }


        /// <summary>
        /// Handle the menu item clicted
        /// </summary>
        protected virtual void menuItemCopy_Click(object sender, EventArgs e)
        {
            CopySelectedTextToClipBoard();
        }


        protected virtual void menuItemSelectAll_Click(object sender, EventArgs e)
        {
            SelectAll();
        }


        /// <summary>
        /// Create the context menu
        /// </summary>
        private void CreateContextMenu()
        {
            //Setting up the Menu
            this.menuItemCopy = new MenuItem();
            menuItemCopy.Text = "&Copy";
            menuItemCopy.Click += new EventHandler(menuItemCopy_Click);

            this.menuItemSelectAll = new MenuItem();
            menuItemSelectAll.Text = "Select &All";
            menuItemSelectAll.Click += new EventHandler(menuItemSelectAll_Click);

            this._contextMenu = new ContextMenu();
            AddDefaultMenuItems();


            base.ContextMenu = _contextMenu;
        }

        public void AddDefaultMenuItems()
        {
            if (_contextMenu.MenuItems.Count > 0)
            {
                _contextMenu.MenuItems.Add("-");
            }

            _contextMenu.MenuItems.Add(menuItemCopy);

            // Select All is only offered when several rows can be selected.
            if (this.MultiSelect)
            {
                _contextMenu.MenuItems.Add(menuItemSelectAll);
            }

            needDefaultMenuSeparator = true;
        }


        public void AddContextMenuItem(MenuItem item)
        {
            if (needDefaultMenuSeparator == true)
            {
                if (_contextMenu.MenuItems.Count > 0)
                {
                    _contextMenu.MenuItems.Add("-");
                }

                needDefaultMenuSeparator = false;
            }

            _contextMenu.MenuItems.Add(item);

        }


        /// <summary>
        /// Selects all text in every row
        /// </summary>/
        private void SelectAll()
        {
            foreach (ListViewItem item in Items)
            {
                item.Selected = true;
            }
        }
        /// <summary>
        /// Copies all selected text to clipboard with preceeding column name
        /// </summary>
        private void CopySelectedTextToClipBoard()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ListViewItem item in SelectedItems)
            {
                foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                {
                    // SubItems starts with the item's own text, so each cell, first column
                    // included, is written followed by a space and a tab; a row with cells "a" and
                    // "b" becomes "a \tb \t\r\n".
                    sb.AppendFormat("{0} \t", subItem.Text);
                }

                sb.Append("\r\n");
            }
            Clipboard.SetDataObject(sb.ToString());


        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

        }

        #endregion
    }
}
