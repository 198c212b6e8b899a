/*
 * Builds and reads the XML message for a DiTi-lost error, carried as three button captions and a
 * DiTiStatus string. Values come in through the four-argument constructor or SetXmlMsgContent, and
 * CreateXmlMsg then writes them at once into XmlContent. Going the other way, raw XML is assigned
 * through the string constructor or xmlMsgContent, and Parse copies its elements back into the
 * same fields. The element names written in CreateXmlMsg and read in ParsingXmlContent must stay
 * identical for a round trip to work.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// The ProgId and Guid identify this class to COM clients, so changing either breaks clients
    /// bound to the old values. ClassInterfaceType.None generates no class interface, so COM
    /// callers reach the class only through IXmlMsgDiTiLostError.
    /// </summary>
    [System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgDiTiLostError"), System.Runtime.InteropServices.GuidAttribute("9AF791DC-88D5-4da0-8D17-A0D67D795001"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgDiTiLostError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgDiTiLostError
	{
        /// <summary>
        /// Each field mirrors one child element of the message root. It stays null until a
        /// constructor, SetXmlMsgContent or ParsingXmlContent assigns it.
        /// </summary>
        string m_btnContLostDiTiPipetNone;
        string m_btnAbort;
        string m_btnHelp;
        string m_ditiStatus;

        public XmlMsgDiTiLostError() : base("", "")
        {
        }

        public XmlMsgDiTiLostError(String xmlContent) : base("", xmlContent)
        { }

        public XmlMsgDiTiLostError(string btnContLostDiTiPipetNone, string btnAbort, string btnHelp, string ditiStatus) : base("", "")
        {
            m_btnContLostDiTiPipetNone = btnContLostDiTiPipetNone;
            m_btnAbort = btnAbort;
            m_btnHelp = btnHelp;
            m_ditiStatus = ditiStatus;
            // The XML is rebuilt right away so that XmlContent matches the fields just assigned.
            CreateXmlMsg();
        }

        private void CreateXmlMsg()
        {
            // The root element is named after the message type, and this name is set before
            // WriteStartElement uses it.
            XmlDocType = XmlMsgType.MST_DiTiLostError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            // This runs after the root is opened and before the field elements, so whatever the
            // overload writes sits first inside the root.
            CreateXmlMsg(ref xtw);
            // A null field is written as an empty element, and the writer escapes characters such
            // as & and < in the text.
            xtw.WriteElementString("btnContLostDiTiPipetNone", m_btnContLostDiTiPipetNone);
            xtw.WriteElementString("btnAbort", m_btnAbort);
            xtw.WriteElementString("btnHelp", m_btnHelp);
            xtw.WriteElementString("DiTiStatus", m_ditiStatus);
            xtw.WriteEndElement();
            // Close finishes and flushes the document before the StringWriter text is read into
            // XmlContent.
            xtw.Close();
            XmlContent = sw.ToString();
        }

        public override void Parse()
        {
            base.Parse();
            // ParsingXmlContent runs after the base step; calling it on its own skips base.Parse.
            ParsingXmlContent();
        }

        public void ParsingXmlContent()
        {
            // Each field is passed by reference so GetElement can assign it, and the names must
            // match those in CreateXmlMsg.
            GetElement("btnContLostDiTiPipetNone", ref m_btnContLostDiTiPipetNone);
            GetElement("btnAbort", ref m_btnAbort);
            GetElement("btnHelp", ref m_btnHelp);
            GetElement("DiTiStatus", ref m_ditiStatus);
        }

        public void SetXmlMsgContent(string btnContLostDiTiPipetNone, string btnAbort, string btnHelp, string ditiStatus)
        {
            // This does the same as the four-argument constructor on an existing instance: all
            // four fields are overwritten, then XmlContent is regenerated.
            m_btnContLostDiTiPipetNone = btnContLostDiTiPipetNone;
            m_btnAbort = btnAbort;
            m_btnHelp = btnHelp;
            m_ditiStatus = ditiStatus;
            CreateXmlMsg();
        }
        public String btnContLostDiTiPipetNoneCaption
        {
            get
            {
                return m_btnContLostDiTiPipetNone;
            }
        }

        public String btnAbortCaption
        {
            get
            {
                return m_btnAbort;
            }
        }

        public String btnHelpCaption
        {
            get
            {
                return m_btnHelp;
            }
        }

        public String DiTiStatus
        {
            get
            {
                return m_ditiStatus;
            }
        }

        public string xmlMsgContent
        {
            set
            {
                // This only assigns XmlContent and never calls ParsingXmlContent, so the caption
                // properties keep their old values until Parse runs.
                XmlContent = value;
            }
        }
    }
}
