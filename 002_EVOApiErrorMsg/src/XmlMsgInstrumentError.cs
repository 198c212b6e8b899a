/*
 * Builds and reads the XML message for an instrument error, which holds three button captions, a
 * device command, a device address, an error number and a description. The seven values are stored
 * by the constructor or SetXmlMsgContent and then written by CreateXmlMsg as child elements of a
 * root named after MST_InstrumentError. Raw XML supplied through the string constructor or
 * xmlMsgContent is read back into the same fields by Parse. The public parameter and property
 * names do not always match the element names, and the element order differs from the parameter
 * order.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
	/// <summary>
	///  Summary description for XmlMsgInstrumentError
	/// </summary>
	[System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgInstrumentError"), System.Runtime.InteropServices.GuidAttribute("4028EA1A-8670-42cc-A149-782E466F2F11"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgInstrumentError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgInstrumentError
	{
		/// <summary>
		/// These seven cached strings hold the payload. m_devID holds what callers pass and read as
		/// the device address.
		/// </summary>
		String m_btnAbort;
		String m_btnIgnore;
		String m_btnRetry;
		String m_devCmd;
		String m_devID;
        String m_errorNo;
        String m_errorDesc;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgInstrumentError() : base("", "")
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgInstrumentError(String xmlContent) : base("", xmlContent)
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgInstrumentError(String btnAbort, String btnIgnore, String btnRetry, String deviceCommand, String deviceAddress, 
                                     String errorNo, String errorDescription) : base("", "")
        {   
            // The parameter order is Abort, Ignore, Retry, command, address, number, description.
            // Because every parameter is a string, a misordered call still compiles.
            m_btnAbort = btnAbort;
            m_btnIgnore = btnIgnore;
            m_btnRetry = btnRetry;
            m_devCmd = deviceCommand;
            // The deviceAddress argument is stored in m_devID, and that is why it is written under
            // the element DeviceID.
            m_devID = deviceAddress;
            m_errorNo = errorNo;
            m_errorDesc = errorDescription;
            // XmlContent is regenerated from the seven fields as soon as they are set.
            CreateXmlMsg();
        }

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
	    {
            // This sets the root tag, and it must happen before WriteStartElement uses XmlDocType.
            XmlDocType = XmlMsgType.MST_InstrumentError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            // The base overload writes its content inside the root and before the button elements.
            CreateXmlMsg(ref xtw);

            // A null value is written as an empty element, and text is escaped by the writer.
            xtw.WriteElementString("btnAbort", m_btnAbort);
            xtw.WriteElementString("btnIgnore", m_btnIgnore);
            xtw.WriteElementString("btnRetry", m_btnRetry);
            // DeviceID comes before DeviceCommand here, which is the reverse of the parameter
            // order. ParsingXmlContent finds the elements by name, so either order reads back
            // correctly.
            xtw.WriteElementString("DeviceID", m_devID);
            xtw.WriteElementString("DeviceCommand", m_devCmd);
            xtw.WriteElementString("ErrorNumber", m_errorNo);
            xtw.WriteElementString("ErrorDescription", m_errorDesc);

            xtw.WriteEndElement();
            // Closing the writer flushes everything into the StringWriter before the text is
            // captured.
            xtw.Close();
            XmlContent = sw.ToString();
	    }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base parse is done before the fields are pulled from the XML.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            // Each name must match one written in CreateXmlMsg, and each field is passed by
            // reference so that GetElement can assign it.
            GetElement("btnAbort", ref m_btnAbort);
            GetElement("btnIgnore", ref m_btnIgnore);
            GetElement("btnRetry", ref m_btnRetry);
            GetElement("DeviceID", ref m_devID);
            GetElement("DeviceCommand", ref m_devCmd);
            GetElement("ErrorNumber", ref m_errorNo);
            GetElement("ErrorDescription", ref m_errorDesc);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnAbort, String btnIgnore, String btnRetry, String deviceCommand, 
                                     String deviceAddress, String errorNo, String errorDescription)
        {
            // This replaces all seven fields and rebuilds XmlContent, mirroring the seven-argument
            // constructor.
            m_btnAbort = btnAbort;
            m_btnIgnore = btnIgnore;
            m_btnRetry = btnRetry;
            m_devCmd = deviceCommand;
            m_devID = deviceAddress;
            m_errorNo = errorNo;
            m_errorDesc = errorDescription;
            CreateXmlMsg();
        }


        //
        //Xml Msg Parsing Methods
        //
        public String btnAbortCaption
        {
            get
            {
                return m_btnAbort;
            }
        }

        public String btnIgnoreCaption
        {
            get
            {
                return m_btnIgnore;
            }
        }

        public String btnRetryCaption
        {
            get
            {
                return m_btnRetry;
            }
        }

        public String deviceCommand
        {
            get
            {
                return m_devCmd;
            }
        }


        /// <summary>
        /// This returns the value of the DeviceID element.
        /// </summary>
        public String deviceAddress
        {
            get
            {
                return m_devID;
            }
        }


        /// <summary>
        /// This returns the ErrorNumber element as text; no numeric conversion is done here.
        /// </summary>
        public String errorNumber
        {
            get
            {
                return m_errorNo;
            }
        }


        public String errorDescription
        {
            get
            {
                return m_errorDesc;
            }
        }

        //
        //For Xml Msg Setting Methods
        //
        public String xmlMsgContent
        {
            set
            {
                // The setter does not parse, so the properties keep their previous values until
                // Parse runs.
                XmlContent = value;
            }
        }
    }
}
