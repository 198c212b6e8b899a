/*
 * Builds and reads the XML message for a DiTi TEMO error, which carries a prompt text and captions
 * for abort, ignore-continue and retry buttons. The four-argument constructor and SetXmlMsgContent
 * take the same parameter order. Each stores the values and then calls CreateXmlMsg, which writes
 * them under a root element named after XmlMsgType.MST_DiTiTEMOError into the inherited
 * XmlContent. Parse runs the base parse and then ParsingXmlContent, which copies the four tagged
 * elements back into the fields behind the read-only properties. Text given to the string
 * constructor or xmlMsgContent reaches those fields only through Parse.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace EVOApiErrorMsg
{
	/// <summary>
	/// With ClassInterfaceType.None, COM clients use IXmlMsgDiTiTEMOError rather than a generated
	/// class interface; the ProgId and Guid set the registration names.
	/// </summary>
	[ProgIdAttribute("EVOApiErrorMsg.XmlMsgDiTiTEMOError")]
	[Guid("BB03E096-29AF-46b3-8861-209DC42E9D10")]
    [ClassInterface(ClassInterfaceType.None)]
	public class XmlMsgDiTiTEMOError: XmlMsgBase, IXmlMsgDiTiTEMOError
	{ 
        #region member variables 
        /// <summary>
        /// These fields stay null after the parameterless or string constructor until
        /// SetXmlMsgContent or Parse assigns them.
        /// </summary>
        private string      m_btnAbort;
        private string      m_btnIgnContinue;  
        private string      m_btnRetry;  
        private string      m_userPrompt;  
 
        #endregion
        //-------------------------------------------------------------------------------
        #region constructors
        public XmlMsgDiTiTEMOError() : base("", "")
        { 
        }
        //-------------------------------------------------------------------------------        
        public XmlMsgDiTiTEMOError(string xmlContent) : base("", xmlContent)
        {       
        }
        //-------------------------------------------------------------------------------
        public XmlMsgDiTiTEMOError(string    btnAbort,           string btnIgnoreContinue,  
                                   string    btnRetry,           string userPrompt) : base("", "")
        {
            // The values are stored before CreateXmlMsg because it builds the XML from the fields.
            m_btnAbort          = btnAbort;
            m_btnIgnContinue    = btnIgnoreContinue;
            m_btnRetry          = btnRetry;
            m_userPrompt        = userPrompt;
            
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
            // The enum member's name becomes the root element, <MST_DiTiTEMOError>.
            XmlDocType =  XmlMsgType.MST_DiTiTEMOError.ToString();
            StringWriter    stringWriter = new StringWriter();
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // Base elements are written inside the root ahead of the four TEMO-specific ones.
            CreateXmlMsg(ref xmlWriter);
            
            xmlWriter.WriteElementString("btnAbort",           m_btnAbort);
            xmlWriter.WriteElementString("btnIgnoreContinue",  m_btnIgnContinue);
            xmlWriter.WriteElementString("btnRetry",           m_btnRetry);
            // m_userPrompt is written under the tag ErrorPrompt, and ParsingXmlContent reads it
            // back from that same tag.
            xmlWriter.WriteElementString("ErrorPrompt",        m_userPrompt);
            
            xmlWriter.WriteEndElement();
            // Close flushes the writer and closes the root before the text is taken from the
            // StringWriter.
            xmlWriter.Close();

            XmlContent =  stringWriter.ToString();
        }
		//-------------------------------------------------------------------------------
        #endregion
		//-------------------------------------------------------------------------------
        #region public methods
        /// <summary>
        /// This method parses the XML messages to retrive the individual 
        /// tags
        /// </summary>
        public override void Parse()
        {
            // The base class parses first, then the TEMO-specific tags are read.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            // Each tag must match the one written in CreateXmlMsg, or that field will not be
            // filled from the XML.
            GetElement("btnAbort",           ref m_btnAbort);
            GetElement("btnIgnoreContinue",  ref m_btnIgnContinue);
            GetElement("btnRetry",           ref m_btnRetry);
            GetElement("ErrorPrompt",        ref m_userPrompt);
           
        }
		//-------------------------------------------------------------------------------
        #endregion

		//-------------------------------------------------------------------------------
        #region Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string btnAbort,    string btnIgnoreContinue,
                                     string btnRetry,    string userPrompt)
        {
            // All four values are replaced and XmlContent is regenerated, overwriting any text set
            // through xmlMsgContent.
            m_btnAbort          = btnAbort;
            m_btnIgnContinue    = btnIgnoreContinue;
            m_btnRetry          = btnRetry;
            m_userPrompt        = userPrompt;
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        // Accessor methods for member variables
        //-------------------------------------------------------------------------------
        public string btnAbortCaption
        {
            // The caption getters return the last values stored by a constructor, SetXmlMsgContent
            // or Parse.
            get { return m_btnAbort;    }
        }
        //-------------------------------------------------------------------------------
        public string btnIgnContinueCaption
        {
            get { return m_btnIgnContinue;    }
        }
        //-------------------------------------------------------------------------------
        public string btnRetryCaption
        {
            get { return m_btnRetry;    }
        }
        //-------------------------------------------------------------------------------
        public string userPrompt
        {
            get { return m_userPrompt;    }
        }
		//-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. Only XmlContent changes, so Parse must follow before the getters reflect
            // the new text.
            set{XmlContent = value;}
        }
        #endregion
        //*********************************** End of Class ********************************* 
	}
}
