/*
 * Builds and reads the XML message for a door lock error, which carries a prompt text and captions
 * for switch-lock, help and cancel buttons. The four-argument constructor and SetXmlMsgContent
 * take the same parameter order, store the values and call CreateXmlMsg. CreateXmlMsg writes them
 * under a root element named after XmlMsgType.MST_DoorLockError into the inherited XmlContent.
 * Parse runs the base parse and then copies each tag back into the fields behind the read-only
 * properties. Text given to the string constructor or xmlMsgContent is read into those fields only
 * by Parse.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace EVOApiErrorMsg
{
	/// <summary>
	/// Provides methods to create and parse the DoorLockError
	/// </summary>
	[Guid("BA2B20FE-1D6C-49a3-B794-2868AC5D559D")]
    [ClassInterface(ClassInterfaceType.None)]
	[ProgIdAttribute("EVOApiErrorMsg.XmlMsgDoorLockError")]
	public class XmlMsgDoorLockError: XmlMsgBase, IXmlMsgDoorLockError
	{ 
        #region member variables 
        /// <summary>
        /// These fields stay null after the parameterless or string constructor until
        /// SetXmlMsgContent or Parse assigns them.
        /// </summary>
        private string      m_userPrompt;
        private string      m_btnSwitchLock;  
        private string      m_btnHelp; 
        private string      m_btnCancel;
        #endregion

		//-------------------------------------------------------------------------------
        #region constructors
        public XmlMsgDoorLockError() : base("", "")
        { 
        }
        //-------------------------------------------------------------------------------       
        public XmlMsgDoorLockError(string xmlContent) : base("", xmlContent)
        {       
        }
        //-------------------------------------------------------------------------------
        public XmlMsgDoorLockError(string  userPrompt, string btnSwitchLock,
                                   string  btnHelp, string btnCancel) : base("", "")
        {
            // The fields must hold their values before CreateXmlMsg runs, because it writes from
            // them.
            m_userPrompt      = userPrompt;

            m_btnSwitchLock   = btnSwitchLock;
            m_btnHelp         = btnHelp;
            m_btnCancel       = btnCancel;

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
            // XmlDocType is set first because the root element takes its name from it, giving
            // <MST_DoorLockError>.
            XmlDocType =  XmlMsgType.MST_DoorLockError.ToString();
            StringWriter    stringWriter = new StringWriter();
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // The base overload writes its part inside the root before the door-lock elements.
            CreateXmlMsg(ref xmlWriter);

            // m_userPrompt is written under ErrorPrompt, the tag that ParsingXmlContent also reads
            // it from.
            xmlWriter.WriteElementString("ErrorPrompt",    m_userPrompt);
            
            xmlWriter.WriteElementString("btnSwitchLock",  m_btnSwitchLock);
            xmlWriter.WriteElementString("btnHelp",        m_btnHelp);
            xmlWriter.WriteElementString("btnCancel",      m_btnCancel);
            
            xmlWriter.WriteEndElement();
            // Close flushes the writer and closes the root so the StringWriter holds the full
            // text.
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
            // The base parse runs first, then the four door-lock tags are read.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            // Each tag must match one written by CreateXmlMsg for its field to be filled from the
            // XML.
            GetElement("ErrorPrompt",    ref m_userPrompt);
            GetElement("btnSwitchLock",  ref m_btnSwitchLock);
            GetElement("btnHelp",        ref m_btnHelp);
            GetElement("btnCancel",      ref m_btnCancel);
           
        }
		//-------------------------------------------------------------------------------
        #endregion

		//-------------------------------------------------------------------------------
        #region Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string userPrompt, string btnSwitchLock, 
                                     string btnHelp,    string btnCancel)
        {
            // All four fields are replaced and XmlContent is rebuilt, overwriting any text set
            // earlier through xmlMsgContent.
            m_userPrompt      = userPrompt;
            m_btnSwitchLock   = btnSwitchLock;
            m_btnHelp         = btnHelp;
            m_btnCancel       = btnCancel;
             
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        // Accessor methods for member variables
        //-------------------------------------------------------------------------------
        public string btnSwitchLockCaption
        {
            // The getters return whatever the last constructor, SetXmlMsgContent or Parse stored.
            get { return m_btnSwitchLock;    }
        }
        //-------------------------------------------------------------------------------
        public string btnHelpCaption
        {
            get { return m_btnHelp;    }
        }
        //-------------------------------------------------------------------------------
        public string btnCancelCaption
        {
            get { return m_btnCancel;    }
        }
        //-------------------------------------------------------------------------------
        public string userPrompt
        {
            get { return m_userPrompt;    }
        }
		//-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. It changes only XmlContent, so Parse must run before the getters reflect
            // the new message.
            set{XmlContent = value;}
        }
        #endregion
        //*********************************** End of Class ********************************* 
	}
}
