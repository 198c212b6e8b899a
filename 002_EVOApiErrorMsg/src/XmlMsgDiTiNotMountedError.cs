/*
 * Builds and reads the XML message for a DiTi-not-mounted error, which carries a DiTi status text
 * and captions for retry, continue-pipette, continue-nothing, abort and help buttons. The
 * six-argument constructor and SetXmlMsgContent take their arguments in the same order. Each
 * stores the values and calls CreateXmlMsg, which writes them under a root element named after
 * XmlMsgType.MST_DiTiNotMountedError into the inherited XmlContent. Parse lets the base class
 * parse and then copies each tagged element back into the fields. Text set through the string
 * constructor or xmlMsgContent is read into the fields only by Parse.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace EVOApiErrorMsg
{
	/// <summary>
	/// Provides methods to create and parse the DiTiNotMountedError
	/// </summary>
	[Guid("91F3CB3C-12D2-4f24-AFD3-A3A44E1F84DF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgIdAttribute("EVOApiErrorMsg.XmlMsgDiTiNotMountedError")]
	public class XmlMsgDiTiNotMountedError: XmlMsgBase, IXmlMsgDiTiNotMountedError
	{ 
        #region member variables 
        /// <summary>
        /// These fields stay null after the parameterless or string constructor until
        /// SetXmlMsgContent or Parse assigns them.
        /// </summary>
        private string      m_btnRetry;
        private string      m_btnContinuePipette;  
        private string      m_btnContinueNothing;  
        private string      m_btnAbort;  
        private string      m_btnHelp;  
        private string      m_ditiStatus;
        #endregion
     
		//-------------------------------------------------------------------------------
        #region constructors
        public XmlMsgDiTiNotMountedError() : base("", "")
        { 
        }
        //-------------------------------------------------------------------------------        
        public XmlMsgDiTiNotMountedError(string xmlContent) : base("", xmlContent)
        {       
        }
        //-------------------------------------------------------------------------------
        public XmlMsgDiTiNotMountedError(string    btnRetry,           string btnContinuePipette,  
                                         string    btnContinueNothing, string  btnAbort, 
                                         string    btnHelp,            string ditiStatus) : base("", "")
        {
            // The fields must be set before CreateXmlMsg, because the XML is written from them.
            m_btnAbort            = btnAbort;
            m_btnRetry            = btnRetry;
            m_btnHelp             = btnHelp;
            m_btnContinuePipette  = btnContinuePipette;
            m_btnContinueNothing  = btnContinueNothing;
            m_ditiStatus          = ditiStatus;
           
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
            // The root element name is taken from XmlDocType, so it reads MST_DiTiNotMountedError.
            XmlDocType =  XmlMsgType.MST_DiTiNotMountedError.ToString();
            StringWriter    stringWriter = new StringWriter();
            // The writer targets an in-memory StringWriter with indented output.
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // The base overload adds its elements right after the root opens, before DiTiStatus.
            CreateXmlMsg(ref xmlWriter);

            // The status is written first here, ahead of the button captions.
            xmlWriter.WriteElementString("DiTiStatus",         m_ditiStatus);
            xmlWriter.WriteElementString("btnRetrySameSpot",            m_btnRetry);
            // The tags do not follow the field names. m_btnContinueNothing goes under
            // btnDiTiContPipetNone, and m_btnContinuePipette goes under btnIgnoreContinue. A value
            // passed as btnContinuePipette therefore appears in the XML as btnIgnoreContinue.
            xmlWriter.WriteElementString("btnDiTiContPipetNone",     m_btnContinueNothing);
            xmlWriter.WriteElementString("btnIgnoreContinue",    m_btnContinuePipette);
            
            xmlWriter.WriteElementString("btnAbort",             m_btnAbort);
            xmlWriter.WriteElementString("btnHelp",              m_btnHelp);
            
            xmlWriter.WriteEndElement();
            // Close flushes the writer and closes the root, so ToString returns the complete
            // message.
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
            // The base parse runs before the six DiTi-specific tags are read.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            // The tag strings here must stay identical to those in CreateXmlMsg, including the
            // crosswise pair for the two continue captions.
            GetElement("DiTiStatus",          ref m_ditiStatus);
            GetElement("btnRetrySameSpot",             ref m_btnRetry);
            GetElement("btnDiTiContPipetNone",       ref m_btnContinueNothing);
            GetElement("btnIgnoreContinue",      ref m_btnContinuePipette);
            GetElement("btnAbort",               ref m_btnAbort);
            GetElement("btnHelp",                ref m_btnHelp);
           
        }
		//-------------------------------------------------------------------------------
        #endregion

		//-------------------------------------------------------------------------------
        #region Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string btnRetry,           string btnContinuePipette,
                                     string btnContinueNothing, string btnAbort, 
                                     string btnHelp,            string ditiStatus)
        {
            // Takes the same parameter order as the six-argument constructor and rebuilds
            // XmlContent, which discards any text set earlier through xmlMsgContent.
            m_btnAbort            = btnAbort;
            m_btnRetry            = btnRetry;
            m_btnHelp             = btnHelp;
            m_btnContinuePipette  = btnContinuePipette;
            m_btnContinueNothing  = btnContinueNothing;
            m_ditiStatus          = ditiStatus;
             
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
        public string btnContinuePipette
        {
            // Returns the value stored under the btnIgnoreContinue tag, not one named after this
            // property.
            get { return m_btnContinuePipette;    }
        }
        //-------------------------------------------------------------------------------
        public string btnContinueNothing
        {
            // Returns the value carried by the btnDiTiContPipetNone tag.
            get { return m_btnContinueNothing;    }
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
        public string DiTiStatus
        {
            get { return m_ditiStatus;   }
        }
        //-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. Only the XML text is replaced, so call Parse before reading the getters.
            set{XmlContent = value;}
        }
        #endregion
        //*********************************** End of Class ********************************* 
	}
}
