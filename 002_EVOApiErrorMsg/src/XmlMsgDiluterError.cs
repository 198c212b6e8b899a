/*
 * Builds and reads the XML message for a diluter error: three button captions plus a DiluterErrors
 * string. The constructor and SetXmlMsgContent store the values and call CreateXmlMsg, which
 * writes an indented document with one element per value into XmlContent. Raw XML goes in through
 * the string constructor or xmlMsgContent, and Parse reads it back into the fields with
 * GetElement. Two property names differ from their element names, so mapping a property to its
 * element needs care.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// The Guid and ProgId register the class for COM, and ClassInterfaceType.None exposes it only
    /// through IXmlMsgDiluterError. These attributes appear in a different order than in the
    /// sibling classes, which has no effect.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("F2B4AC00-2658-4543-843A-9D722B599647"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None), System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgDiluterError")]
    public class XmlMsgDiluterError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgDiluterError
	{
        /// <summary>
        /// Each field holds the text of one element. The fields remain null until a constructor,
        /// SetXmlMsgContent or ParsingXmlContent sets them.
        /// </summary>
        private String m_btnInitialize;
        private String m_btnHelp;
        private String m_btnDeactivate;
        private String m_diluterErrors;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDiluterError() : base("", "")
        { }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDiluterError(String xmlContent) : base("", xmlContent)
        { }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDiluterError(String btnInitialize, String btnHelp, String btnDeactivate, String diluterErrors) : base("", "")
        {
            // The parameter order is Initialize, Help, Deactivate, errors, and swapping two string
            // arguments compiles without complaint.
            m_btnInitialize = btnInitialize;
            m_btnHelp = btnHelp;
            m_btnDeactivate = btnDeactivate;
            m_diluterErrors = diluterErrors;
            // The XML is rebuilt immediately, so XmlContent reflects these four values as soon as
            // construction returns.
            CreateXmlMsg();
        }

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
	    {
            // The root tag comes from the message type and has to be set before WriteStartElement
            // reads XmlDocType.
            XmlDocType = XmlMsgType.MST_DiluterError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            // The base overload writes after the root is opened and before the four field
            // elements.
            CreateXmlMsg(ref xtw);

            // The elements are written in the same order as the parameters, and null values
            // produce empty elements.
            xtw.WriteElementString("btnInitialize", m_btnInitialize);
            xtw.WriteElementString("btnHelp", m_btnHelp);
            xtw.WriteElementString("btnDeactivate", m_btnDeactivate);
            // The element name is plural, DiluterErrors, while the property exposing it is
            // diluterError.
            xtw.WriteElementString("DiluterErrors", m_diluterErrors);

            xtw.WriteEndElement();
            // Closing the writer flushes it so that sw.ToString returns the complete document.
            xtw.Close();
            XmlContent = sw.ToString();
	    }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base step runs before the fields are read from the XML.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            // These names must match CreateXmlMsg exactly, and each field is passed by reference
            // for GetElement to assign.
            GetElement("btnInitialize", ref m_btnInitialize);
            GetElement("btnHelp", ref m_btnHelp);
            GetElement("btnDeactivate", ref m_btnDeactivate);
            GetElement("DiluterErrors", ref m_diluterErrors);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnInitialize, String btnHelp, String btnDeactivate, String diluterErrors)
        {
            // Calling this replaces all four values and regenerates XmlContent, which discards any
            // XML assigned earlier.
            m_btnInitialize = btnInitialize;
            m_btnHelp = btnHelp;
            m_btnDeactivate = btnDeactivate;
            m_diluterErrors = diluterErrors;
            CreateXmlMsg();
        }


        //
        //Xml Msg Parsing Methods
        //
        public String btnInitializeCaption
        {
            get
            {
                return m_btnInitialize;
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
        /// This reads the btnDeactivate element but, unlike the other buttons, has no Caption
        /// suffix.
        /// </summary>
        public String btnDeactivate
        {
            get
            {
                return m_btnDeactivate;
            }
        }

        /// <summary>
        /// This returns the value of the DiluterErrors element.
        /// </summary>
        public String diluterError
        {
            get
            {
                return m_diluterErrors;
            }
        }


        //
        //For Xml Msg Setting Methods
        //
        public String xmlMsgContent
        {
            set
            {
                // This stores the raw XML without parsing it; call Parse afterwards to update the
                // properties.
                XmlContent = value;
            }
        }
    }
}
