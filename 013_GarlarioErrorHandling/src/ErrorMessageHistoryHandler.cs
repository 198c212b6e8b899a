using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Garlario.UserManagement;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// This class represents a the error history handler.
    /// The use of this class is only for internal use.
    /// </summary>
    internal class ErrorMessageHistoryHandler
    {

        #region HistoryItem
        /// <summary>
        /// Class to represent a HistoryItem
        /// </summary>
        internal class HistoryItem
        {
            /// <summary>
            /// Time when this event happend
            /// </summary>
            public DateTime CreateDateTime;
            /// <summary>
            /// Assosiated Xml histroy data
            /// </summary>
            public XmlNode XMLData;

            /// <summary>
            /// Consructor of a HistoryItem
            /// </summary>
            /// <param name="createDateTime">Time when the event occoured</param>
            /// <param name="xmlData">Error data</param>
            /// <see cref="XmlNode"/>
            public HistoryItem(DateTime createDateTime, XmlNode xmlData)
            {
                CreateDateTime = createDateTime;
                XMLData = xmlData;
            }
        }
        #endregion

        #region HistoryItemComparer
        /// <summary>
        /// Class for compare to items. Comparison is done on the stored error event time
        /// </summary>
        private class HistoryItemComparer : IComparer<HistoryItem>
        {
            private bool _ascending;

            /// <summary>
            /// Construstor of a HistoryItemComparer
            /// </summary>
            /// <param name="ascending"></param>
            public HistoryItemComparer(bool ascending)
            {
                this._ascending = ascending;
            }

            /// <summary>
            /// Compare method. Compare on eventtime
            /// </summary>
            /// <param name="a"></param>
            /// <param name="b"></param>
            /// <returns></returns>
            public int Compare(HistoryItem a, HistoryItem b)
            {
                if (this._ascending)
                    return a.CreateDateTime.CompareTo(b.CreateDateTime);
                else
                    return b.CreateDateTime.CompareTo(a.CreateDateTime);
            }
        }
        #endregion

        /// <summary>
        /// Private constructor, since this class isn't to be instantiated
        /// </summary>
        private ErrorMessageHistoryHandler()
        {}

        #region static methods

        /// <summary>
        /// Method to show the error history
        /// </summary>
        /// <see cref="HistorySelection"/>
        public static void ShowHistory()
        {
            XmlDocument doc = OpenHistoryFile();
            if (doc == null) return;
            List<HistoryItem> historyItemList = GetAllHistoryItems(doc);

            // Newest first, so the dialog lists the most recent error at the top.
            historyItemList.Sort(new HistoryItemComparer(false));

            HistorySelection hs = new HistorySelection();
            hs.ShowData(historyItemList);
        }

        /// <summary>
        /// Removes the oldest history entries from the document, keeping at most maxNumberOfMessages
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="maxNumberOfMessages"></param>
        private static void CleanUpHistory(XmlDocument doc, int maxNumberOfMessages)
        {
            XmlElement messageItems = doc.DocumentElement;
            if (messageItems.ChildNodes.Count <= maxNumberOfMessages)
                return;

            // Only reached when the entry count exceeds the cap, so a short history is neither
            // parsed nor saved again.
            List<HistoryItem> historyItemList = GetAllHistoryItems(doc);

            // Ascending order puts the oldest entries at the front, so removing the first Count -
            // max items keeps the newest ones. With 23 entries and a cap of 20, three are removed.
            historyItemList.Sort(new HistoryItemComparer(true));

            for (int i = 0; i < historyItemList.Count - maxNumberOfMessages; i++)
            {
                messageItems.RemoveChild(historyItemList[i].XMLData);
            }
            // Passing 0 as the cap removes every entry, which is how ClearHistoryList empties the
            // file.
            SaveHistoryFile(doc);
        }

        #endregion

        /// <summary>
        /// Opens and reads the history xml file
        /// </summary>
        /// <returns>A XmlDocument</returns>
        private static XmlDocument OpenHistoryFile()
        {
            XmlDocument doc = null;

            try
            {
                if (!Directory.Exists(XMLFilePathHandler.HistoryXMLPath))
                    Directory.CreateDirectory(XMLFilePathHandler.HistoryXMLPath);

                doc = new XmlDocument();

                // A missing file is not an error; the document stays empty and gets a root element
                // below.
                if (File.Exists(Path.Combine(XMLFilePathHandler.HistoryXMLPath, "Garlario.ErrorHandling.History.xml")))
                {
                    doc.Load(Path.Combine(XMLFilePathHandler.HistoryXMLPath, "Garlario.ErrorHandling.History.xml"));
                }

                XmlElement messageItems = doc.DocumentElement;

                // A new or empty document has no root, so MessageItems is created to let callers
                // append children to DocumentElement.
                if (messageItems == null)
                {
                    messageItems = doc.CreateElement("MessageItems");
                    doc.AppendChild(messageItems);
                }
            }
            catch (Exception ex)
            {
                // Any failure returns null, so callers must check for null before they use the
                // document.
                Log.LogMessage(System.String.Format("Unexpected error when trying to open the error history. " +
                    "Detailed error: '{0}'", ex.Message), Log.LogLevel.ERROR);
                doc = null;
            }

            return doc;
        }

        /// <summary>
        /// Saves the content of the xmldoc to the histroyfile
        /// </summary>
        /// <param name="doc"></param>
        private static void SaveHistoryFile(XmlDocument doc)
        {
            // The writer is created outside the try, so a failure to open the file is not caught
            // or logged here and goes to the caller.
            XmlWriter writer = XmlWriter.Create(Path.Combine(XMLFilePathHandler.HistoryXMLPath, "Garlario.ErrorHandling.History.xml"));

            try
            {
                doc.Save(writer);
                writer.Flush();
            }
            catch (Exception ex)
            {
                Log.LogMessage(System.String.Format("Unexpected error when trying to save the error history. " +
                    "Detailed error: '{0}'", ex.Message), Log.LogLevel.ERROR);
            }
            finally
            {
                writer.Close();
                writer = null;
            }
        }
        /// <summary>
        /// Gets all the history items from the specified xmldocument
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static List<HistoryItem> GetAllHistoryItems(XmlDocument doc)
        {
            XmlElement messageItems = doc.DocumentElement;
            List<HistoryItem> historyItemList = new List<HistoryItem>(messageItems.ChildNodes.Count);

            foreach (XmlNode messageItemNode in messageItems.ChildNodes)
            {
                // Every child must have a CreateDateTime child in the default format; if one lacks
                // it, this call throws and the whole history read fails.
                DateTime createDateTime = Convert.ToDateTime(
                    messageItemNode.SelectSingleNode("CreateDateTime").InnerText,
                    Constants.DEFAULT_DATETIME_FORMAT);
                historyItemList.Add(new HistoryItem(createDateTime, messageItemNode));
            }

            return historyItemList;
        }

        /// <summary>
        /// Clears the history
        /// </summary>
        internal static void ClearHistoryList()
        {
            XmlDocument doc = OpenHistoryFile();

            //Remove all items from the list
            if (doc != null) CleanUpHistory(doc, 0);
        }

        /// <summary>
        /// Adds a histroy entry to the errorhistory
        /// </summary>
        /// <param name="errorMessageData">error to add</param>
        internal static void AddHistoryEntry(ErrorMessageData errorMessageData)
        {
            XmlDocument doc = OpenHistoryFile();

            if (doc != null)
            {
                XmlNode messageItemNode = errorMessageData.ToXMLNode(doc, false);
                doc.DocumentElement.AppendChild(messageItemNode);
                // CleanUpHistory saves on its own only when it trims, and the save below always
                // runs, so a trimmed history is written twice.
                CleanUpHistory(doc, 20);
                SaveHistoryFile(doc);
            }
        }     
        
    }
}
