/*
 * Builds and reads the XML message for a DiTi fetch error, which carries a DiTi status text and
 * captions for retry, abort, help and try-next buttons. The five-argument constructor and
 * SetXmlMsgContent store the values and call CreateXmlMsg. CreateXmlMsg writes them under a root
 * element named after XmlMsgType.MST_DiTiFetchError into the inherited XmlContent. Parse runs the
 * base parse and then ParsingXmlContent, which copies each tagged element back into the fields
 * behind the read-only properties. Text set through the string constructor or xmlMsgContent
 * reaches the fields only when Parse is called.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace EVOApiErrorMsg
{
	/// <summary>
	/// Provides methods to create and parse the DiTiFetchError
	/// </summary>
	[Guid("4C6140C0-8C80-45e5-BCF9-91E37F1975CF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgIdAttribute("EVOApiErrorMsg.XmlMsgDiTiFetchError")]
	public class XmlMsgDiTiFetchError: XmlMsgBase, IXmlMsgDiTiFetchError
	{ 
        #region member variables 
        /// <summary>
        /// These fields stay null after the parameterless or string constructor until
        /// SetXmlMsgContent or Parse gives them values.
        /// </summary>
        private string      m_btnRetry;
        private string      m_btnAbort;  
        private string      m_btnHelp;  
        private string      m_btnTryNext;  
        private string      m_ditiStatus;
        #endregion
     
		//-------------------------------------------------------------------------------
        #region constructors
        public XmlMsgDiTiFetchError() : base("", "")
        { 
        }
        //-------------------------------------------------------------------------------        
        public XmlMsgDiTiFetchError(string xmlContent) : base("", xmlContent)
        {       
        }
        //-------------------------------------------------------------------------------
        public XmlMsgDiTiFetchError(string btnRetry,  string btnAbort, 
                                    string  btnHelp,    string btnTryNext, string ditiStatus) : base("", "")
        {
            // The constructor's parameter order is btnRetry, btnAbort, btnHelp, btnTryNext,
            // ditiStatus; the fields are named by role, so the order in which they are assigned
            // does not matter.
            m_btnAbort          = btnAbort;
            m_btnRetry          = btnRetry;
            m_btnHelp           = btnHelp;
            m_btnTryNext        = btnTryNext;
            m_ditiStatus        = ditiStatus;

            // XmlContent is generated straight away, so the new object is ready to be read as XML.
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
            // The root element is named from XmlDocType, which becomes MST_DiTiFetchError through
            // the enum's ToString.
            XmlDocType =  XmlMsgType.MST_DiTiFetchError.ToString();
            StringWriter    stringWriter = new StringWriter();
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // The base content is written first inside the root, ahead of the fetch-error
            // elements.
            CreateXmlMsg(ref xmlWriter);

            // m_btnRetry is written under the tag btnRetrySameSpot and m_ditiStatus under
            // DiTiStatus; ParsingXmlContent reads these same strings.
            xmlWriter.WriteElementString("btnAbort",      m_btnAbort);
            xmlWriter.WriteElementString("btnRetrySameSpot",         m_btnRetry);
            xmlWriter.WriteElementString("btnHelp",       m_btnHelp);
            xmlWriter.WriteElementString("btnTryNext",    m_btnTryNext);
            xmlWriter.WriteElementString("DiTiStatus",    m_ditiStatus);

            xmlWriter.WriteEndElement();
            // Close flushes the XmlTextWriter so the StringWriter has all of the text when
            // ToString is called.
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
            // The base class parses before this class reads its own five tags.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            // Each call pairs one tag written by CreateXmlMsg with the field that receives its
            // value.
            GetElement("btnAbort",          ref m_btnAbort);
            GetElement("btnRetrySameSpot",           ref m_btnRetry);
            GetElement("btnTryNext",        ref m_btnTryNext);
            GetElement("btnHelp",           ref m_btnHelp);
            GetElement("DiTiStatus",        ref m_ditiStatus);
        }
		//-------------------------------------------------------------------------------
        #endregion

		//-------------------------------------------------------------------------------
        #region Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string btnRetry,   string btnTryNext, string btnHelp,
                                     string  btnAbort,  string ditiStatus)
        {
            // The parameter order here is btnRetry, btnTryNext, btnHelp, btnAbort, ditiStatus,
            // which differs from the constructor. Passing constructor-ordered arguments would
            // store the abort caption as try-next and the try-next caption as abort.
            m_btnAbort          = btnAbort;
            m_btnRetry          = btnRetry;
            m_btnHelp           = btnHelp;
            m_btnTryNext        = btnTryNext;
            m_ditiStatus        = ditiStatus;
            
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        // Accessor methods for member variables
        //-------------------------------------------------------------------------------
        public string btnRetry
        {
            get { return m_btnRetry;    }
        }
        //-------------------------------------------------------------------------------
        public string btnAbort
        {
            get { return m_btnAbort;    }
        }
        //-------------------------------------------------------------------------------
        public string btnHelp
        {
            get { return m_btnHelp;    }
        }
        //-------------------------------------------------------------------------------
        public string btnTryNext
        {
            get { return m_btnTryNext;    }
        }
        //-------------------------------------------------------------------------------
        public string DiTiStatus
        {
            // Returns the DiTi status text as last stored by the constructor, SetXmlMsgContent or
            // Parse.
            get { return m_ditiStatus;   }
        }
		//-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. Only XmlContent changes, so Parse has to follow before the getters
            // return values from the new text.
            set{XmlContent = value;}
        }
        #endregion
        //*********************************** End of Class ********************************* 
	}
}
