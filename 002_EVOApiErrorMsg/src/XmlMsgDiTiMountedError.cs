/*
 * Builds and reads the XML message for a DiTi-mounted error, which holds five button captions and
 * a DiTiStatus string. Sending works by assigning the six fields through the constructor or
 * SetXmlMsgContent; CreateXmlMsg then serializes them into XmlContent under a root element named
 * after MST_DiTiMountedError. Receiving works by handing raw XML to the string constructor or
 * xmlMsgContent and then calling Parse, which pulls each element back into its field through
 * GetElement. The read-only properties return the cached fields only and never consult the XML, so
 * they reflect whichever of those two paths ran last.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// The ProgId and Guid are what COM clients use to find and create this class. With
    /// ClassInterfaceType.None, COM sees only the members of IXmlMsgDiTiMountedError.
    /// </summary>
    [System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgDiTiMountedError"), System.Runtime.InteropServices.GuidAttribute("FDC9B396-8838-44ae-A6D3-16DE0AF322E9"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgDiTiMountedError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgDiTiMountedError
	{
        /// <summary>
        /// These six values are the whole payload. Each one maps to exactly one element written in
        /// CreateXmlMsg and read back in ParsingXmlContent.
        /// </summary>
        private string m_btnDiTiContPipetNone;
        private string m_btnRetrySameSpot;
        private string m_btnAbort;
        private string m_btnEjectThenMountNewDiTi;
        private string m_btnHelp;
        private string m_ditiStatus;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDiTiMountedError() : base("", "")
        { }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDiTiMountedError(String xmlContent) : base("", xmlContent)
        { }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDiTiMountedError(string btnDiTiContPipetNone, string btnRetrySameSpot, string btnAbort, 
                                      string btnEjectThenMountNewDiTi, string btnHelp, string ditiStatus) : base("", "")
        {
            // The arguments are stored in their declared order, and only the last one, ditiStatus,
            // ends up in an element that has no btn prefix.
            m_btnDiTiContPipetNone = btnDiTiContPipetNone;
            m_btnRetrySameSpot = btnRetrySameSpot;
            m_btnAbort = btnAbort;
            m_btnEjectThenMountNewDiTi = btnEjectThenMountNewDiTi;
            m_btnHelp = btnHelp;
            m_ditiStatus = ditiStatus;
            // The XML is generated at construction, so a fully built instance already carries its
            // XmlContent.
            CreateXmlMsg();
        }

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
        {
            // The type name must be assigned before WriteStartElement, because that call uses it
            // as the root tag.
            XmlDocType = XmlMsgType.MST_DiTiMountedError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            // The base overload writes into the same writer after the root is opened, so its
            // output comes before btnDiTiContPipetNone.
            CreateXmlMsg(ref xtw);
            // Each field becomes a child element, for example <btnAbort>Abort</btnAbort>, and a
            // null field becomes an empty element.
            xtw.WriteElementString("btnDiTiContPipetNone", m_btnDiTiContPipetNone);
            xtw.WriteElementString("btnRetrySameSpot", m_btnRetrySameSpot);
            xtw.WriteElementString("btnAbort", m_btnAbort);
            xtw.WriteElementString("btnEjectThenMountNewDiTi", m_btnEjectThenMountNewDiTi);
            xtw.WriteElementString("btnHelp", m_btnHelp);
            // The status is written under the capitalized name DiTiStatus, unlike the btn-prefixed
            // button elements, and ParsingXmlContent must use the same spelling.
            xtw.WriteElementString("DiTiStatus", m_ditiStatus);
            xtw.WriteEndElement();
            // Closing the writer flushes the finished document into the StringWriter before its
            // text is stored.
            xtw.Close();
            XmlContent = sw.ToString();
        }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base parse runs first and the field read second; ParsingXmlContent is public and
            // can also be called alone, which skips the base step.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            // Each GetElement call receives the field by reference so that it can overwrite it. An
            // element renamed here but not in CreateXmlMsg would break the round trip.
            GetElement("btnDiTiContPipetNone", ref m_btnDiTiContPipetNone);
            GetElement("btnRetrySameSpot", ref m_btnRetrySameSpot);
            GetElement("btnAbort", ref m_btnAbort);
            GetElement("btnEjectThenMountNewDiTi", ref m_btnEjectThenMountNewDiTi);
            GetElement("btnHelp", ref m_btnHelp);
            GetElement("DiTiStatus", ref m_ditiStatus);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnDiTiContPipetNone, String btnRetrySameSpot, String btnAbort, 
                                     String btnEjectThenMountNewDiTi, String btnHelp, String ditiStatus)
        {
            // This overwrites every field, including ones a caller might want to keep, and then
            // rebuilds XmlContent from scratch.
            m_btnDiTiContPipetNone = btnDiTiContPipetNone;
            m_btnRetrySameSpot = btnRetrySameSpot;
            m_btnAbort = btnAbort;
            m_btnEjectThenMountNewDiTi = btnEjectThenMountNewDiTi;
            m_btnHelp = btnHelp;
            m_ditiStatus = ditiStatus;
            CreateXmlMsg();
        }


        //
        //Xml Msg Parsing Methods
        //
        public String btnDiTiContPipetNoneCaption
        {
            get
            {
                return m_btnDiTiContPipetNone;
            }
        }

        public String btnRetrySameSpotCaption
        {
            get
            {
                return m_btnRetrySameSpot;
            }
        }

        public String btnAbortCaption
        {
            get
            {
                return m_btnAbort;
            }
        }

        /// <summary>
        /// The property name adds Caption to the element name btnEjectThenMountNewDiTi.
        /// </summary>
        public String btnEjectThenMountNewDiTiCaption
        {
            get
            {
                return m_btnEjectThenMountNewDiTi;
            }
        }

        public String btnHelpCaption
        {
            get
            {
                return m_btnHelp;
            }
        }

        /// <summary>
        /// Unlike the button properties, this one carries no Caption suffix.
        /// </summary>
        public String DiTiStatus
        {
            get
            {
                return m_ditiStatus;
            }
        }


        //
        //For Xml Msg Setting Methods
        //
        public String xmlMsgContent
        {
            set
            {
                // The setter only stores the raw XML; Parse must be called afterwards to refresh
                // the fields behind the properties.
                XmlContent = value;
            }
        }
    }
}
