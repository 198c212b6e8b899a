/*
 * Builds and reads the XML message for a diluter check error, which carries an error prompt and
 * captions for ignore and cancel buttons. The three-argument constructor and SetXmlMsgContent
 * store the values and call CreateXmlMsg, which writes a root element named after
 * XmlMsgType.MST_DiluterCheckError into the inherited XmlContent. Parse runs the base parse and
 * then reads the three tags back into the fields. Text set through the string constructor or
 * xmlMsgContent is read into the fields only when Parse is called.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EVOApiErrorMsg
{
	/// <summary>
	/// COM clients reach this class through IXmlMsgDiluterCheckError, since ClassInterfaceType.None
	/// suppresses a generated class interface.
	/// </summary>
	[Guid("61121154-6576-4472-8ECB-B30E897757B9")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgIdAttribute("EVOApiErrorMsg.XmlMsgDiluterCheckError")]
	public class XmlMsgDiluterCheckError : XmlMsgBase, IXmlMsgDiluterCheckError
	{
         //===============================================================================
        private string	m_errorPrompt;
        /// <summary>
        /// These fields stay null until SetXmlMsgContent or Parse sets them on an object made with
        /// the parameterless or string constructor.
        /// </summary>
        private string  m_btnIgnore;  
        private string  m_btnCancel;  
        
        //===============================================================================
        public XmlMsgDiluterCheckError() : base("", "")
        { 
        }
        //===============================================================================
        public XmlMsgDiluterCheckError(string xmlContent) : base("", xmlContent)
        {       
        }
        //===============================================================================
        public XmlMsgDiluterCheckError(string errorPrompt, string btnIgnore, string btnCancel) : base("", "")
        {
            // The fields are filled before CreateXmlMsg, which reads them to build the XML.
            m_errorPrompt = errorPrompt;
            m_btnIgnore = btnIgnore;
            m_btnCancel = btnCancel;

            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
		private void CreateXmlMsg()
		{
            // The root element is named from XmlDocType, so it becomes MST_DiluterCheckError.
            XmlDocType =  XmlMsgType.MST_DiluterCheckError.ToString();
            StringWriter    stringWriter = new StringWriter();
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // Anything the base overload writes comes first inside the root.
            CreateXmlMsg(ref xmlWriter);

            // The tags are ErrorPrompt, btnIgnore and btnCancel; ParsingXmlContent uses the same
            // strings.
            xmlWriter.WriteElementString("ErrorPrompt", m_errorPrompt);
            xmlWriter.WriteElementString("btnIgnore",     m_btnIgnore);
            xmlWriter.WriteElementString("btnCancel",     m_btnCancel);
            
            xmlWriter.WriteEndElement();
            // Close flushes the writer so that ToString sees the whole document.
            xmlWriter.Close();

            XmlContent =  stringWriter.ToString();
        }
        //-------------------------------------------------------------------------------
        public override void Parse()
        {
            // The base parse comes before the three diluter tags are read.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            GetElement("ErrorPrompt",ref m_errorPrompt);
            GetElement("btnIgnore",   ref m_btnIgnore);
            GetElement("btnCancel", ref m_btnCancel);
        }
        //-------------------------------------------------------------------------------
		//-------------------------------------------------------------------------------
        // Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string errorPrompt, string btnIgnore, string btnCancel)
        {
            // Replaces all three values and rebuilds XmlContent.
            m_errorPrompt    = errorPrompt;
            m_btnIgnore      = btnIgnore;
            m_btnCancel      = btnCancel;

            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        // Accessors for the members
        //-------------------------------------------------------------------------------
		public string errorPrompt
		{
			get { return m_errorPrompt; }
		}
        //-------------------------------------------------------------------------------
        public string btnIgnoreCaption
		{
			get{ return m_btnIgnore;    }
		}
        //-------------------------------------------------------------------------------
        public string btnCancelCaption
		{
			get{ return m_btnCancel;    }
		}
        
		//-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. Call Parse afterwards before the getters return values from the new XML.
            set{XmlContent = value;}
        }
        //*********************************** End of Class *********************************
	}
}
