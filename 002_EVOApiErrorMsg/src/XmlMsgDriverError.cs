using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
    /// <summary>
    ///  Summary description for XmlMsgDriverError
    /// </summary>
    [System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgDriverError"), System.Runtime.InteropServices.GuidAttribute("AD70715A-4017-41ba-B888-5728DBC2E53C"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgDriverError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgDriverError
	{
        private String m_btnOK;
        /// <summary>
        /// Stored under the DeviceID element, not under a driver-named element.
        /// </summary>
        private String m_driverName;
        private String m_errorPrompt;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDriverError() : base("", "")
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDriverError(String xmlContent) : base("", xmlContent)
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgDriverError(String btnOK, String driverName, String errorPrompt) : base("", "")
        {   
            m_btnOK = btnOK;
            m_driverName = driverName;
            m_errorPrompt = errorPrompt;
            // Fields are set first because CreateXmlMsg serializes them.
            CreateXmlMsg();
        }

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
	    {
            // The root element name comes from XmlDocType, so it is set first.
            XmlDocType = XmlMsgType.MST_DriverError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            CreateXmlMsg(ref xtw);
            xtw.WriteElementString("btnOK", m_btnOK);
            // The driver name goes into DeviceID, so readers of this XML must look there for it.
            xtw.WriteElementString("DeviceID", m_driverName);
            xtw.WriteElementString("ErrorPrompt", m_errorPrompt);
            xtw.WriteEndElement();
            // Closing flushes the output before ToString is called.
            xtw.Close();
            XmlContent = sw.ToString();
	    }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base loads the document before the fields are read.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            GetElement("btnOK", ref m_btnOK);
            // Reads DeviceID back into the driver name, mirroring CreateXmlMsg.
            GetElement("DeviceID", ref m_driverName);
            GetElement("ErrorPrompt", ref m_errorPrompt);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnOK, String driverName, String errorPrompt)
        {
            m_btnOK = btnOK;
            m_driverName = driverName;
            m_errorPrompt = errorPrompt;
            // Regenerates XmlContent from the new values.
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
            // Only replaces the raw XML; call Parse to update the getters.
            set
            {
                XmlContent = value;
            }
        }
    }
}
