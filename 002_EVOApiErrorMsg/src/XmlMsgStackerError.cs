/*
 * Builds and reads the XML message for a stacker error, made of Retry, Abort and Ignore captions
 * plus an error number and an error description. Values given to the constructor or
 * SetXmlMsgContent are written by CreateXmlMsg into XmlContent as one element each under a root
 * named after the message type. Raw XML assigned through the string constructor or xmlMsgContent
 * is read back into the fields by Parse. The button order here starts with Retry, while the WRC
 * and instrument messages start with Abort, so argument order must be checked per class.
 */
using System;
using System.Xml;
using System.IO;

namespace EVOApiErrorMsg
{
	/// <summary>
	///  Summary description for XmlMsgStackerError
	/// </summary>
	[System.Runtime.InteropServices.ProgIdAttribute("EVOApiErrorMsg.XmlMsgStackerError"), System.Runtime.InteropServices.GuidAttribute("98AAAB35-1C3E-4450-A39E-15D895E6A2F9"), System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgStackerError : XmlMsgBase, EVOApiErrorMsg.IXmlMsgStackerError
	{
        /// <summary>
        /// These five strings each mirror one element of the message, and they stay null until
        /// assigned.
        /// </summary>
        private string m_btnRetry;
        private string m_btnAbort;
        private string m_btnIgnore;
        private string m_errorNo;
        private string m_errorDesc;

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgStackerError() : base("", "")
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgStackerError(String xmlContent) : base("", xmlContent)
        {
        }

        /// <summary>
        ///  Summary description for construction
        /// </summary>
        public XmlMsgStackerError(String btnRetry, String btnAbort, String btnIgnore, String errorNo, String errorDescription) : base("", "")
        {
            // The arguments are expected in the order Retry, Abort, Ignore, number, description.
            m_btnRetry = btnRetry;
            m_btnAbort = btnAbort;
            m_btnIgnore = btnIgnore;
            m_errorNo = errorNo;
            m_errorDesc = errorDescription;
            // The XML is built right away, so a constructed instance already holds its message
            // text.
            CreateXmlMsg();
        }

        /// <summary>
        ///  Summary description for creating Xml Document
        /// </summary>
        private void CreateXmlMsg()
        {
            // This must be set before WriteStartElement, which uses it as the root tag.
            XmlDocType = XmlMsgType.MST_StackerError.ToString();
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            xtw.WriteStartElement(XmlDocType);
            // The base overload writes into the open root before the field elements are added.
            CreateXmlMsg(ref xtw);

            // The elements are written in parameter order, and a null value gives an empty
            // element.
            xtw.WriteElementString("btnRetry", m_btnRetry);
            xtw.WriteElementString("btnAbort", m_btnAbort);
            xtw.WriteElementString("btnIgnore", m_btnIgnore);
            xtw.WriteElementString("ErrorNumber", m_errorNo);
            // The description text is escaped by the writer, so characters such as < or & survive
            // the round trip.
            xtw.WriteElementString("ErrorDescription", m_errorDesc);

            xtw.WriteEndElement();
            // Close flushes the writer so that the StringWriter holds the whole document.
            xtw.Close();
            XmlContent = sw.ToString();
        }

        /// <summary>
        ///  Summary description for parsing received Xml Document object
        /// </summary>
        public override void Parse()
        {
            // The base step runs first, then ParsingXmlContent fills the five fields.
            base.Parse();
            ParsingXmlContent();
        }

        /// <summary>
        ///  Summary description for parsing received Xml document
        /// </summary>
        public void ParsingXmlContent()
        {
            // These element names must match CreateXmlMsg, and each field is handed to GetElement
            // by reference.
            GetElement("btnRetry", ref m_btnRetry);
            GetElement("btnAbort", ref m_btnAbort);
            GetElement("btnIgnore", ref m_btnIgnore);
            GetElement("ErrorNumber", ref m_errorNo);
            GetElement("ErrorDescription", ref m_errorDesc);
        }

        /// <summary>
        ///  Summary description for setting XmlContent
        /// </summary>
        public void SetXmlMsgContent(String btnRetry, String btnAbort, String btnIgnore, String errorNo, String errorDescription)
        {
            // This overwrites every field and regenerates XmlContent from the new values.
            m_btnRetry = btnRetry;
            m_btnAbort = btnAbort;
            m_btnIgnore = btnIgnore;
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

        /// <summary>
        /// This property is named errorNo, whereas the matching property in the WRC and instrument
        /// messages is errorNumber; both read the ErrorNumber element.
        /// </summary>
        public String errorNo
        {
            get
            {
                return m_errorNo;
            }
        }

        public String btnRetryCaption
        {
            get
            {
                return m_btnRetry;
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
                // This only stores the XML, and Parse must follow to update the properties.
                XmlContent = value;
            }
        }
    }
}
