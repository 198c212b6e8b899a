/*
 * Builds and reads the XML message for an initialize error, which carries OK and Cancel captions,
 * a DeviceID and an ErrorPrompt. The values are set through the four-argument constructor or
 * SetXmlMsgContent, and CreateXmlMsg then serializes them into XmlContent. Incoming XML is
 * assigned through the string constructor or xmlMsgContent and copied into the fields by Parse.
 * The driverName value travels under the element name DeviceID, so the property and element names
 * do not line up.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
    /// <summary>
    ///  Summary description for XmlMsgInitializeError
    /// </summary>
    [System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgInitializeError"), System.Runtime.InteropServices.GuidAttribute("C97B554F-211C-42cd-B405-F6BCF0F3683A"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgInitializeError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgInitializeError
	{
        /// <summary>
        /// These are the four cached values, each tied to one element of the message.
        /// </summary>
        String m_btnOK;
        String m_btnCancel;
        String m_driverName;
        String m_errorPrompt;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgInitializeError() : base("", "") 
		{
		}

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgInitializeError(String xmlContent) : base("", xmlContent)
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgInitializeError(String btnOK, String btnCancel, String driverName, String errorPrompt) : base("", "")
        {   
            // The arguments are copied into the fields, and the message text is then generated
            // from them.
            m_btnOK = btnOK;
            m_btnCancel = btnCancel;
            m_driverName = driverName;
            m_errorPrompt = errorPrompt;
            // After this call, XmlContent holds the serialized form of the fields just set.
            CreateXmlMsg();
        }

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
	    {
            // Unlike the sibling classes, this one creates the writer before setting XmlDocType.
            // That order is harmless, because XmlDocType is still assigned before
            // WriteStartElement reads it.
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            XmlDocType = XmlMsgType.MST_InitializeError.ToString();
            xtw.WriteStartElement(XmlDocType);
            // The base overload writes inside the root and before btnOK, so its output precedes
            // the field elements.
            CreateXmlMsg(ref xtw);
            
            xtw.WriteElementString("btnOK", m_btnOK);
            xtw.WriteElementString("btnCancel", m_btnCancel);
            // The driver name is written under DeviceID, the same element name that
            // ParsingXmlContent reads back.
            xtw.WriteElementString("DeviceID", m_driverName);
            xtw.WriteElementString("ErrorPrompt", m_errorPrompt);

            xtw.WriteEndElement();
            // Close completes the document and flushes the writer before its text is copied into
            // XmlContent.
            xtw.Close();
            XmlContent = sw.ToString();
	    }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base parse runs first, and then the four fields are refreshed from the XML.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            // Each element name must match the writer side, and GetElement receives each field by
            // reference.
            GetElement("btnOK", ref m_btnOK);
            GetElement("btnCancel", ref m_btnCancel);
            GetElement("DeviceID", ref m_driverName);
            GetElement("ErrorPrompt", ref m_errorPrompt);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnOK, String btnCancel, String driverName, String errorPrompt)
        {
            // This overwrites all four fields and rebuilds the XML, exactly like the four-argument
            // constructor.
            m_btnOK = btnOK;
            m_btnCancel = btnCancel;
            m_driverName = driverName;
            m_errorPrompt = errorPrompt;
            CreateXmlMsg();
        }


        //
        //Xml Msg Parsing Methods
        //
        public String btnOKCaption
        {
            get
            {
                return m_btnOK;
            }
        }

        public String btnCancelCaption
        {
            get
            {
                return m_btnCancel;
            }
        }

        /// <summary>
        /// This returns the value read from or written to the DeviceID element.
        /// </summary>
        public String driverName
        {
            get
            {
                return m_driverName;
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
                // This assigns XmlContent only; the properties change after Parse is called.
                XmlContent = value;
            }
        }
    }
}
