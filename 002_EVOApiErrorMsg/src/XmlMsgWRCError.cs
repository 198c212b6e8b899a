/*
 * Builds and reads the XML message for a WRC error, holding Abort, Ignore and Retry captions plus
 * an error number and a description. The constructor and SetXmlMsgContent store the five values
 * and call CreateXmlMsg, which serializes them into XmlContent under a root named after
 * MST_WRCError. Incoming XML goes through the string constructor or xmlMsgContent and is copied
 * back into the fields by Parse. The elements have the same names as those in the stacker message,
 * but the button arguments come in a different order.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// These attributes register the class for COM under this ProgId and Guid. Because no class
    /// interface is generated, callers use IXmlMsgWRCError.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None), System.Runtime.InteropServices.GuidAttribute("B03613ED-42E4-40dd-A501-F1F897DC44B0"), System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgWRCError")]
    public class XmlMsgWRCError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgWRCError
	{
        /// <summary>
        /// Each of these five strings maps to one element and remains null until it is set.
        /// </summary>
        private string m_btnAbort;
        private string m_btnIgnore;
        private string m_btnRetry;
        private string m_errorNo;
        private string m_errorDesc;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgWRCError() : base("", "")
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgWRCError(String xmlContent) : base("", xmlContent)
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgWRCError(string btnAbort, string btnIgnore, string btnRetry, String errorNo, String errorDescription) : base("", "")
        {   
            // The arguments are expected in the order Abort, Ignore, Retry, number, description;
            // the stacker message instead begins with Retry.
            m_btnAbort = btnAbort;
            m_btnIgnore = btnIgnore;
            m_btnRetry = btnRetry;
            m_errorNo = errorNo;
            m_errorDesc = errorDescription;
            // XmlContent is rebuilt as soon as the fields are stored.
            CreateXmlMsg();
        }

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
	    {
            // The root tag must be set before WriteStartElement uses XmlDocType.
            XmlDocType = XmlMsgType.MST_WRCError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            // The base overload writes its part inside the root, ahead of btnAbort.
            CreateXmlMsg(ref xtw);
            // The elements follow parameter order, and a null value is written as an empty
            // element.
            xtw.WriteElementString("btnAbort", m_btnAbort);
            xtw.WriteElementString("btnIgnore", m_btnIgnore);
            xtw.WriteElementString("btnRetry", m_btnRetry);
            // The error number is written as plain text, with no numeric formatting applied.
            xtw.WriteElementString("ErrorNumber", m_errorNo);
            xtw.WriteElementString("ErrorDescription", m_errorDesc);
            xtw.WriteEndElement();
            // Closing the writer flushes the complete document into the StringWriter.
            xtw.Close();
            XmlContent = sw.ToString();
	    }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base step comes first, then the five fields are read.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            // These names must match the writer side exactly, with each field passed by reference.
            GetElement("btnAbort", ref m_btnAbort);
            GetElement("btnIgnore", ref m_btnIgnore);
            GetElement("btnRetry", ref m_btnRetry);
            GetElement("ErrorNumber", ref m_errorNo);
            GetElement("ErrorDescription", ref m_errorDesc);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnAbort, String btnIgnore, String btnRetry, String errorNo, String errorDescription)
        {
            // This replaces all five fields and regenerates the XML, so any previously assigned
            // XmlContent is lost.
            m_btnAbort = btnAbort;
            m_btnIgnore = btnIgnore;
            m_btnRetry = btnRetry;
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

        /// <summary>
        /// This returns the ErrorNumber element as a string.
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
                // This stores the raw XML without parsing it, so Parse must be called before the
                // properties reflect it.
                XmlContent = value;
            }
        }
    }
}
