/*
 * Builds and reads the XML message for a detect error, which carries a liquid status text and
 * captions for seven buttons. The constructors and SetXmlMsgContent come in pairs, with and
 * without the Z-travel caption. Each stores its values and calls CreateXmlMsg, which writes a root
 * element named after XmlMsgType.MST_DetectError into the inherited XmlContent. Parse works the
 * other way: the base class parses first, and then ParsingXmlContent copies the eight tagged
 * elements back into the fields behind the read-only properties. Text passed to the string
 * constructor or to xmlMsgContent is read only when Parse is called.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace EVOApiErrorMsg
{
	/// <summary>
	/// Provides methods to create and parse the DetectError
	/// </summary>
    [ProgIdAttribute("EVOApiErrorMsg.XmlMsgDetectError")]
    [ClassInterface(ClassInterfaceType.None)]
	[Guid("1326B04C-F7B3-415a-9C00-AA08B25751D9")]
	public class XmlMsgDetectError: XmlMsgBase, IXmlMsgDetectError
	{
        #region member variables 
        
		//===============================================================================
        private string      m_btnRetry;
        /// <summary>
        /// The Z-max, pipet-nothing, air and abort captions sit alongside m_btnRetry. m_btnZTravel
        /// is the one value that the seven-argument overloads do not take.
        /// </summary>
        private string      m_btnZMax;  
        private string      m_btnPipetNothing;  
        private string      m_btnAspAir;  
        private string      m_btnAbort;
        private string      m_btnZTravel;  
        private string      m_btnHelp;  
        private string      m_liquidStatus;
        #endregion
        
		//-------------------------------------------------------------------------------
        #region constructors
        public XmlMsgDetectError() : base("", "")
        { 
        }
        //-------------------------------------------------------------------------------        
        public XmlMsgDetectError(string xmlContent) : base("", xmlContent)
        {       
        }
        //-------------------------------------------------------------------------------
        public XmlMsgDetectError(string liquidStatus, string btnRetry, string btnZMax, 
                                 string  btnPipetNothing, string btnAspAir,
                                 string  btnAbort, string btnHelp) : base("", "")
        {
            // The fields are filled before CreateXmlMsg because the XML is built from the fields,
            // not from the parameters.
            m_liquidStatus        = liquidStatus;
            m_btnRetry         = btnRetry;
            m_btnZMax     = btnZMax;
            m_btnPipetNothing  = btnPipetNothing;
            m_btnAspAir        = btnAspAir;
            m_btnAbort        = btnAbort;
            m_btnHelp          = btnHelp;
            // Without a Z-travel caption the field is set to string.Empty rather than left null,
            // so the btnMoveZTravel element is still written, but with no text.
            m_btnZTravel       = string.Empty;
            
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        public XmlMsgDetectError(string liquidStatus, string btnRetry, string btnZMax, 
                                 string  btnPipetNothing, string btnAspAir,
                                 string  btnAbort, string btnZTravel, string btnHelp) : base("", "")
        {
            // This overload takes btnZTravel before btnHelp, while the XML writes btnMoveZTravel
            // after btnHelp. The parameter order and the element order are independent of each
            // other.
            m_liquidStatus        = liquidStatus;
            m_btnRetry         = btnRetry;
            m_btnZMax     = btnZMax;
            m_btnPipetNothing  = btnPipetNothing;
            m_btnAspAir        = btnAspAir;
            m_btnAbort         = btnAbort;
            m_btnZTravel       = btnZTravel;
            m_btnHelp          = btnHelp;
                        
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
            // The root element name comes from XmlDocType, and an enum member's ToString is its
            // name, so the root is <MST_DetectError>.
            XmlDocType =  XmlMsgType.MST_DetectError.ToString();
            StringWriter    stringWriter = new StringWriter();
            // XmlTextWriter writes into the in-memory StringWriter, and Indented formatting places
            // each child on its own line.
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // The base overload writes inside the root before any detect-specific element, so its
            // output comes first.
            CreateXmlMsg(ref xmlWriter);

            // Some tags differ from the field names: m_liquidStatus is written as LiqStatus,
            // m_btnRetry as btnRetryDetect and m_btnZMax as btnMoveZMax. ParsingXmlContent must
            // use the same strings.
            xmlWriter.WriteElementString("LiqStatus",     m_liquidStatus);
            xmlWriter.WriteElementString("btnRetryDetect",        m_btnRetry);
            xmlWriter.WriteElementString("btnMoveZMax",      m_btnZMax);
            xmlWriter.WriteElementString("btnPipetNothing",    m_btnPipetNothing);
            xmlWriter.WriteElementString("btnAspAir",          m_btnAspAir);
            xmlWriter.WriteElementString("btnAbort",          m_btnAbort);
            xmlWriter.WriteElementString("btnHelp",            m_btnHelp);
            // This element is written unconditionally and last, even when the field holds
            // string.Empty.
            xmlWriter.WriteElementString("btnMoveZTravel",      m_btnZTravel);
            
            xmlWriter.WriteEndElement();
            // Close flushes the writer and ends any open elements, so the StringWriter holds the
            // complete text before ToString is read.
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
        public override void  Parse()
        {
            // The base parse comes first; only after it are the eight detect-specific tags copied
            // into fields.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            // Each tag string matches one that CreateXmlMsg writes, and the field passed by ref is
            // the one that receives the value.
            GetElement("LiqStatus",     ref m_liquidStatus);
            GetElement("btnRetryDetect",        ref m_btnRetry);
            GetElement("btnMoveZMax",      ref m_btnZMax);
            GetElement("btnPipetNothing",    ref m_btnPipetNothing);
            GetElement("btnAspAir",          ref m_btnAspAir);
            GetElement("btnAbort",          ref m_btnAbort);
            GetElement("btnHelp",            ref m_btnHelp);
            GetElement("btnMoveZTravel",      ref m_btnZTravel);
        }
        
		#endregion

		//-------------------------------------------------------------------------------
        #region Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string liquidStatus, string btnRetry,   string btnMoveZMax,
                                     string btnPipetNothing,            string btnAspAir,
                                     string  btnAbort,                    string btnHelp)
        {
            // This overload does not assign m_btnZTravel, so CreateXmlMsg writes whatever that
            // field already held. That may be a caption from an earlier call, string.Empty from
            // the seven-argument constructor, or null on an object that was never given one.
            m_liquidStatus        = liquidStatus;
            m_btnRetry         = btnRetry;
            m_btnZMax     = btnMoveZMax;
            m_btnPipetNothing  = btnPipetNothing;
            m_btnAspAir        = btnAspAir;
            m_btnAbort        = btnAbort;
            m_btnHelp          = btnHelp;
        
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string liquidStatus, string btnRetry,   string btnMoveZMax,
                                     string btnPipetNothing, string btnAspAir,
                                     string  btnAbort,       string btnZTravel, string btnHelp)
        {
            // All eight fields are replaced here, so the Z-travel caption from any earlier call is
            // overwritten.
            m_liquidStatus        = liquidStatus;
            m_btnRetry         = btnRetry;
            m_btnZMax     = btnMoveZMax;
            m_btnPipetNothing  = btnPipetNothing;
            m_btnAspAir        = btnAspAir;
            m_btnAbort        = btnAbort;
            m_btnZTravel       = btnZTravel; 
            m_btnHelp          = btnHelp;
            
            CreateXmlMsg();
        }
		//-------------------------------------------------------------------------------
        // Accessors for the members
        //-------------------------------------------------------------------------------
        public string btnRetry
		{
			// The getters return the field values from the last constructor, SetXmlMsgContent or
			// Parse call; setting xmlMsgContent alone does not update them.
			get{ return m_btnRetry;    }
		}
		//-------------------------------------------------------------------------------
        public string btnMoveZMax
		{
			get{ return m_btnZMax;    }
		}
		//-------------------------------------------------------------------------------
        public string btnPipetNothing
		{
			get{ return m_btnPipetNothing;    }
		}
        //-------------------------------------------------------------------------------
        public string btnAspAir
		{
			get{ return m_btnAspAir;    }
		}
        //-------------------------------------------------------------------------------
        public string btnAbort
		{
			get{ return m_btnAbort;    }
		}
        //-------------------------------------------------------------------------------
        public string btnMoveZTravel
		{
			// After the seven-argument constructor this returns string.Empty, not null.
			get{ return m_btnZTravel;    }
		}
        //-------------------------------------------------------------------------------
        public string btnHelp
		{
			get{ return m_btnHelp;    }
		}
        //-------------------------------------------------------------------------------
        public string liquidStatus
		{
			get{ return m_liquidStatus;   }
        }
        
		//-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. It swaps the XML text without reading it, so call Parse next if the
            // getters are to reflect it.
            set{XmlContent = value;}
        }
        #endregion
        //*********************************** End of Class ********************************* 
	}
}
