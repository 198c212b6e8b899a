/*
 * Builds and reads the XML message for a grip error, which carries an error prompt and captions
 * for abort, help, ignore and retry buttons. The five-argument constructor and SetXmlMsgContent
 * share one parameter order. Each stores the values and calls CreateXmlMsg, which writes them
 * under a root element named after XmlMsgType.MST_GripError into the inherited XmlContent. Parse
 * runs the base parse and then ParsingXmlContent, which reads the five tags back into the fields.
 * Text passed to the string constructor or xmlMsgContent is not read into the fields until Parse
 * is called.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EVOApiErrorMsg
{
	/// <summary>
	/// ClassInterfaceType.None leaves COM clients to use IXmlMsgGripError; the Guid and ProgId fix
	/// the registration names.
	/// </summary>
	[Guid("FE560EA9-BFB0-4c53-B779-DB5BC3B9C0C7")]
    [ClassInterface(ClassInterfaceType.None)]
	[ProgIdAttribute("EVOApiErrorMsg.XmlMsgGripError")]
	public class XmlMsgGripError: XmlMsgBase, IXmlMsgGripError
	{ 
        #region member variables 
        /// <summary>
        /// These fields stay null after the parameterless or string constructor until
        /// SetXmlMsgContent or Parse sets them.
        /// </summary>
        private string      m_btnAbort;
        private string      m_btnHelp;  
        private string      m_btnIgnore;  
        private string      m_btnRetry;  
        private string      m_errorPrompt;
        #endregion
		//===============================================================================
        #region constructors
        public XmlMsgGripError() : base("", "")
        { 
        }
        //-------------------------------------------------------------------------------        
        public XmlMsgGripError(string xmlContent) : base("", xmlContent)
        {       
        }
        //-------------------------------------------------------------------------------
        public XmlMsgGripError(string btnAbort,    string btnHelp,
                               string btnIgnore,   string btnRetry,  string errorPrompt) : base("", "")
        {
            // The values are stored before CreateXmlMsg because the XML is built from the fields.
            m_btnAbort       = btnAbort;
            m_btnHelp        = btnHelp;
            m_btnIgnore      = btnIgnore;
            m_btnRetry       = btnRetry;
            m_errorPrompt    = errorPrompt;

            CreateXmlMsg();
        }
        
		#endregion
		//-------------------------------------------------------------------------------
		#region private methods

		/// <summary>
		/// This method creates the complete XML message of
        /// this class and assigns it to XmlContent
		/// </summary>
		private void CreateXmlMsg()
		{
            // The root is named after the enum member, <MST_GripError>.
            XmlDocType =  XmlMsgType.MST_GripError.ToString();
            StringWriter    stringWriter = new StringWriter();
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // The base overload writes inside the root before the grip-specific elements.
            CreateXmlMsg(ref xmlWriter);

            // The tags are btnAbort, btnHelp, btnIgnore, btnRetry and ErrorPrompt, in that order;
            // ParsingXmlContent reads the same five strings.
            xmlWriter.WriteElementString("btnAbort",    m_btnAbort);
            xmlWriter.WriteElementString("btnHelp",     m_btnHelp);
            xmlWriter.WriteElementString("btnIgnore",   m_btnIgnore);
            xmlWriter.WriteElementString("btnRetry",    m_btnRetry);
            xmlWriter.WriteElementString("ErrorPrompt", m_errorPrompt);
            
            xmlWriter.WriteEndElement();
            // Close flushes the writer and closes the root, so ToString returns the complete
            // message.
            xmlWriter.Close();

            XmlContent =  stringWriter.ToString();
        }
		//===============================================================================

        #endregion
		//===============================================================================
        #region public methods
        /// <summary>
        /// This method parses the XML messages to retrive the individual 
        /// tags
        /// </summary>
        public override void Parse()
        {
            // The base class parses XmlContent before the grip tags are read.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            // Each tag string must stay identical to the one CreateXmlMsg writes for the same
            // field.
            GetElement("btnAbort",      ref m_btnAbort);
            GetElement("btnHelp",       ref m_btnHelp);
            GetElement("btnIgnore",     ref m_btnIgnore);
            GetElement("btnRetry",      ref m_btnRetry);
            GetElement("ErrorPrompt",   ref m_errorPrompt);
        }
		//-------------------------------------------------------------------------------
        #endregion

		//===============================================================================
        #region Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string btnAbort,    string btnHelp,
                                     string btnIgnore,   string btnRetry,  string errorPrompt)
        {
            // Replaces all five values and regenerates XmlContent, which discards any text set
            // through xmlMsgContent.
            m_btnAbort       = btnAbort;
            m_btnHelp        = btnHelp;
            m_btnIgnore      = btnIgnore;
            m_btnRetry       = btnRetry;
            m_errorPrompt    = errorPrompt;
            
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        // Accessor methods for members
        //-------------------------------------------------------------------------------
        public string btnAbortCaption
		{
			// The getters return the values from the last constructor, SetXmlMsgContent or Parse
			// call; setting xmlMsgContent alone leaves them unchanged.
			get{ return m_btnAbort;   }
		}
        //-------------------------------------------------------------------------------
        public string btnHelpCaption
		{
			get{ return m_btnHelp;   }
		}
        //-------------------------------------------------------------------------------
        public string btnIgnoreCaption
		{
			get{ return m_btnIgnore;   }
		}
        //-------------------------------------------------------------------------------
        public string btnRetryCaption
		{
			get{ return m_btnRetry;   }
		}
        //-------------------------------------------------------------------------------
        public string errorPrompt
		{
			get{ return m_errorPrompt;   }
		}
        //-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. Parse must follow before the getters reflect the new XML.
            set{XmlContent = value;}
        }
        #endregion
        //*********************************** End of Class ********************************* 
	}
}
