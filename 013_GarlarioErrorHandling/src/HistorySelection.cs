/*
 * Builds the history dialog in code and lists the recorded messages in it. ShowData keeps a
 * reference to the list it is given and adds one row per item: time, error ID and description, all
 * read from the item's stored XML. Row indexes and list indexes must stay in step, because a
 * selection is looked up by index. A selected item is turned back into message data and opened in
 * a history-mode error dialog over this one. Clearing empties the stored history, the rows and the
 * kept list together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Lists the recorded error messages; a selected one is shown again in history mode, and the
    /// list can be cleared.
    /// </summary>
    internal class HistorySelection : Form
    {
        private readonly ListView _listViewHistory = new ListView();
        private readonly Button _buttonShow = new Button();
        private readonly Button _buttonClear = new Button();
        private readonly Button _buttonClose = new Button();
        /// <summary>
        /// Set by ShowData; row i of the list view shows item i of this list.
        /// </summary>
        private List<ErrorMessageHistoryHandler.HistoryItem> _historyItems;

        public HistorySelection()
        {
            string baseName = string.Format("{0}.{1}.{2}", GetType().Namespace, "Resources", "Resources");
            ResourceManager rm = new ResourceManager(baseName, GetType().Assembly);

            Text = rm.GetString("History", Thread.CurrentThread.CurrentUICulture);
            Size = new Size(600, 400);
            StartPosition = FormStartPosition.CenterScreen;

            _listViewHistory.SetBounds(10, 10, 570, 310);
            // Anchored on all four sides, so the list grows with the window while the buttons stay
            // at the bottom.
            _listViewHistory.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _listViewHistory.View = View.Details;
            _listViewHistory.FullRowSelect = true;
            _listViewHistory.MultiSelect = false;
            _listViewHistory.Columns.Add(rm.GetString("Time", Thread.CurrentThread.CurrentUICulture), 140);
            _listViewHistory.Columns.Add(rm.GetString("ErrorID", Thread.CurrentThread.CurrentUICulture), 80);
            _listViewHistory.Columns.Add(rm.GetString("Description", Thread.CurrentThread.CurrentUICulture), 330);
            // A double-click does the same as the Show button.
            _listViewHistory.DoubleClick += delegate { ShowSelected(); };

            _buttonShow.Text = rm.GetString("Show", Thread.CurrentThread.CurrentUICulture);
            _buttonShow.SetBounds(10, 330, 100, 25);
            _buttonShow.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _buttonShow.Click += delegate { ShowSelected(); };

            _buttonClear.Text = rm.GetString("ClearHistory", Thread.CurrentThread.CurrentUICulture);
            _buttonClear.SetBounds(120, 330, 100, 25);
            _buttonClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // All three are cleared together, so rows and list stay aligned by index.
            _buttonClear.Click += delegate
            {
                ErrorMessageHistoryHandler.ClearHistoryList();
                _listViewHistory.Items.Clear();
                // This clears the list object passed to ShowData, which is the same object its
                // caller holds.
                _historyItems.Clear();
            };

            _buttonClose.Text = rm.GetString("Close", Thread.CurrentThread.CurrentUICulture);
            _buttonClose.SetBounds(480, 330, 100, 25);
            _buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _buttonClose.Click += delegate { Close(); };
            // Escape closes the dialog through the Close button.
            CancelButton = _buttonClose;

            Controls.Add(_listViewHistory);
            Controls.Add(_buttonShow);
            Controls.Add(_buttonClear);
            Controls.Add(_buttonClose);
        }

        /// <summary>
        /// Lists the items in the given order and shows the dialog until it is closed.
        /// </summary>
        public void ShowData(List<ErrorMessageHistoryHandler.HistoryItem> historyItems)
        {
            // The list is kept by reference; ShowSelected indexes into it with the selected row's
            // position.
            _historyItems = historyItems;
            _listViewHistory.Items.Clear();
            foreach (ErrorMessageHistoryHandler.HistoryItem item in historyItems)
            {
                // The time column uses a fixed date-time format, not the culture's default.
                ListViewItem row = new ListViewItem(item.CreateDateTime.ToString(Constants.DEFAULT_DATETIME_FORMAT));
                System.Xml.XmlAttribute errorID = item.XMLData.Attributes[Constants.ERROR_ID];
                System.Xml.XmlNode description = item.XMLData.SelectSingleNode(Constants.DESCRIPTION);
                // A missing error ID attribute or description node leaves that cell empty.
                row.SubItems.Add(errorID == null ? string.Empty : errorID.Value);
                row.SubItems.Add(description == null ? string.Empty : description.InnerText);
                _listViewHistory.Items.Add(row);
            }
            // Blocks until the dialog is closed.
            ShowDialog();
        }

        /// <summary>Items in the list view, in the order shown.</summary>
        internal ListView HistoryList
        {
            get { return _listViewHistory; }
        }

        private void ShowSelected()
        {
            // Nothing happens when no row is selected.
            if (_listViewHistory.SelectedIndices.Count == 0)
            {
                return;
            }
            // With MultiSelect off there is at most one selected index; it is the row's position,
            // which matches the item's list position.
            ErrorMessageHistoryHandler.HistoryItem item = _historyItems[_listViewHistory.SelectedIndices[0]];
            // Only the stored XML is passed; the other three arguments are null.
            ErrorMessageData data = ErrorMessageData.GetInstance(item.XMLData, null, null, null);
            ErrorMessageSimple dialog = new ErrorMessageSimple(true);
            // In history mode AssembleMessage shows the dialog modally, on top of this list.
            dialog.AssembleMessage(data);
        }
    }
}
