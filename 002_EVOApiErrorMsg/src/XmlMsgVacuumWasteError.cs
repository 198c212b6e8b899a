/*
 * Builds and reads the XML message for a vacuum waste error, which carries Ignore and Abort
 * captions and an ErrorPrompt text. The constructor and SetXmlMsgContent store the three values
 * and call CreateXmlMsg, which writes them as child elements of a root named after the message
 * type into XmlContent. Raw XML enters through the string constructor or xmlMsgContent, and Parse
 * copies it back into the fields.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// The ProgId and Guid register this class for COM, and ClassInterfaceType.None limits COM
    /// access to the members of IXmlMsgVacuumWasteError.
    /// </summary>
    [System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgVacuumWasteError"), System.Runtime.InteropServices.GuidAttribute("5293597D-B21C-453a-B5B2-D8AECDE469FF"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgVacuumWasteError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgVacuumWasteError
	{
        /// <summary>
        /// These three cached strings each mirror one element and stay null until assigned.
        /// </summary>
        private string m_btnIgnore;
        private string m_btnAbort;
        private string m_errorPrompt;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgVacuumWasteError() : base("", "")
        { }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgVacuumWasteError(String xmlContent) : base("", xmlContent)
        { }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgVacuumWasteError(string btnIgnore, string btnAbort, string errorPrompt) : base("", "")
		{
			// The arguments arrive in the order Ignore, Abort, prompt.
			m_btnIgnore = btnIgnore;
			m_btnAbort = btnAbort;
			m_errorPrompt = errorPrompt;
			// The message text is generated as soon as the fields are set.
			CreateXmlMsg();
		}

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
        {
            // The root tag must be assigned before WriteStartElement reads XmlDocType.
            XmlDocType = XmlMsgType.MST_VacuumWasteError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            // The base overload's output lands inside the root and ahead of the three field
            // elements.
            CreateXmlMsg(ref xtw);
            // A null field becomes an empty element, and the writer escapes special characters in
            // the text.
            xtw.WriteElementString("btnIgnore", m_btnIgnore);
            xtw.WriteElementString("btnAbort", m_btnAbort);
            xtw.WriteElementString("ErrorPrompt", m_errorPrompt);
            xtw.WriteEndElement();
            // Close flushes the writer before its text is stored in XmlContent.
            xtw.Close();
            XmlContent = sw.ToString();
        }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base parse is done first, then the three fields are read.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            // The element names match those written in CreateXmlMsg, and the fields are passed by
            // reference for GetElement to fill.
            GetElement("btnIgnore", ref m_btnIgnore);
            GetElement("btnAbort", ref m_btnAbort);
            GetElement("ErrorPrompt", ref m_errorPrompt);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnIgnore, String btnAbort, String errorPrompt)
        {
            // This overwrites all three fields and rebuilds XmlContent.
            m_btnIgnore = btnIgnore;
            m_btnAbort = btnAbort;
            m_errorPrompt = errorPrompt;
            CreateXmlMsg();
        }


        //
        //Xml Msg Parsing Methods
        //
        public String btnIgnoreCaption
        {
            get
            {
                return m_btnIgnore;
            }
        }

        public String btnAbortCaption
        {
            get
            {
                return m_btnAbort;
            }
        }

        public String errorPrompt
        {
            get
            {
                return m_errorPrompt;
            }
        }


        //
        //For Xml Msg Setting Methods
        //
        public String xmlMsgContent
        {
            set
            {
                // This only assigns XmlContent, so Parse is needed to bring the properties up to
                // date.
                XmlContent = value;
            }
        }

    }
}
