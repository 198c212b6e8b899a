/*
 * Builds and reads the XML message for a clot error, which carries a tip status text and the
 * captions of five buttons. The six-argument constructor and SetXmlMsgContent store the values in
 * the fields and then call CreateXmlMsg. CreateXmlMsg writes them under a root element named after
 * XmlMsgType.MST_ClotError and stores the text in the inherited XmlContent. In the other
 * direction, text given to the string constructor or the xmlMsgContent setter is not read into the
 * fields until Parse runs. Parse lets the base class parse first and then copies each tagged
 * element into the fields behind the read-only properties.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// ClassInterfaceType.None means COM generates no class interface, so COM clients reach this
    /// object through IXmlMsgClotError; the ProgId and Guid fix the names it is registered under.
    /// </summary>
    [ProgIdAttribute("EVOApiErrorMsg.XmlMsgClotError")]
    [ClassInterface(ClassInterfaceType.None)]
	[Guid("B1B77C00-7DCE-4414-9521-3CED236149B8")]
	public class XmlMsgClotError : XmlMsgBase, IXmlMsgClotError
	{
        /// <summary>
        /// These fields stay null on an object made with the parameterless or string constructor
        /// until SetXmlMsgContent assigns them or Parse passes them by ref to GetElement.
        /// </summary>
        private string      m_tipStatus;
        private string      m_btnDispRetry;  
        private string      m_btnDispPipetNone;  
        private string      m_btnGoWithClot;  
        private string      m_btnContIgnore;
        private string      m_btnHelp;   
        
        //===============================================================================
        public XmlMsgClotError() : base("", "")
        { 
        }
        //===============================================================================        
        public XmlMsgClotError(string xmlContent) : base("", xmlContent)
        {       
        }
        //===============================================================================
        public XmlMsgClotError(string tipStatus,   string btnDispenseRetry,  string btnDispensePipetNone,   
                               string btnGoWithClot,   string btnContinueIgnore,   string btnHelp) : base("", "")
        {
            // The values must be stored before CreateXmlMsg runs, because it reads the fields and
            // not the parameters.
            m_tipStatus               = tipStatus;
            
            m_btnContIgnore           = btnContinueIgnore;
            m_btnDispPipetNone        = btnDispensePipetNone;
            m_btnDispRetry            = btnDispenseRetry;
            m_btnGoWithClot           = btnGoWithClot;
            m_btnHelp                 = btnHelp;

            // XmlContent is built here, so an object made this way already holds its finished
            // message text.
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
		private void CreateXmlMsg()
		{
            // XmlDocType must be set before the writer starts, because the root element takes its
            // name from it. An enum member's ToString gives its name, so the root is written as
            // <MST_ClotError>.
            XmlDocType =  XmlMsgType.MST_ClotError.ToString();
            StringWriter    stringWriter = new StringWriter();
            // The writer works on an in-memory StringWriter, so nothing goes to disk. Indented
            // formatting puts each child element on its own indented line.
            XmlTextWriter   xmlWriter    = new XmlTextWriter(stringWriter);

            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement(XmlDocType);
            // The base overload runs after the root is opened and before this class's elements, so
            // anything it writes becomes the first children of the root.
            CreateXmlMsg(ref xmlWriter);

            // Several tags differ from the field names: m_btnDispRetry is written as
            // btnDispBackRetry, m_btnGoWithClot as btnContWithClot and m_btnContIgnore as
            // btnContIgnClot. ParsingXmlContent reads the same tags, so a rename has to be made in
            // both methods.
            xmlWriter.WriteElementString("TipStatus",             m_tipStatus);
                                                                         
            xmlWriter.WriteElementString("btnDispBackRetry",      m_btnDispRetry);
            xmlWriter.WriteElementString("btnDispBackPipetNone",  m_btnDispPipetNone); 
            xmlWriter.WriteElementString("btnContWithClot",       m_btnGoWithClot);
            xmlWriter.WriteElementString("btnContIgnClot",        m_btnContIgnore);
            xmlWriter.WriteElementString("btnHelp",               m_btnHelp);
            
            xmlWriter.WriteEndElement();
            // Close ends any open elements and flushes the writer, so the StringWriter holds the
            // whole document before ToString reads it.
            xmlWriter.Close();

            XmlContent =  stringWriter.ToString();
        }
		//-------------------------------------------------------------------------------
        /// <summary>
        /// This method parses the XML messages to retrive the individual 
        /// tags
        /// </summary>
        public override void Parse()
        {
            // The base class parses XmlContent first, and only then are this class's own elements
            // read.
            base.Parse();
            ParsingXmlContent();
        }
        //-------------------------------------------------------------------------------
        public void ParsingXmlContent()
        {
            // Each call passes a field by ref together with one of the tags that CreateXmlMsg
            // writes, so the tag strings must match the writer's exactly.
            GetElement("TipStatus",  ref m_tipStatus);
 
            GetElement("btnDispBackRetry",       ref m_btnDispRetry);
            GetElement("btnDispBackPipetNone",   ref m_btnDispPipetNone);   
            GetElement("btnContWithClot",        ref m_btnGoWithClot);
            GetElement("btnContIgnClot",         ref m_btnContIgnore);
            GetElement("btnHelp",                ref m_btnHelp);

        }
        //-------------------------------------------------------------------------------

		//-------------------------------------------------------------------------------
        // Accessors
        //-------------------------------------------------------------------------------
        public void SetXmlMsgContent(string tipStatus,
                                     string btnDispenseRetry,     string btnDispensePipetNone,   
                                     string btnGoWithClot,        string btnContinueIgnore,   string btnHelp)
        {
            // Replaces all six values and rebuilds XmlContent, which overwrites any text set
            // earlier through xmlMsgContent or the string constructor.
            m_tipStatus               = tipStatus;
            
            m_btnContIgnore           = btnContinueIgnore;
            m_btnDispPipetNone        = btnDispensePipetNone;
            m_btnDispRetry            = btnDispenseRetry;
            m_btnGoWithClot           = btnGoWithClot;
            m_btnHelp                 = btnHelp;
            
            CreateXmlMsg();
        }
        //-------------------------------------------------------------------------------
        // Accessors for the members
        //-------------------------------------------------------------------------------        
        public string tipStatus
        {
            // The getters return the values from the last constructor, SetXmlMsgContent or Parse
            // call. Setting xmlMsgContent alone does not change them.
            get{ return m_tipStatus;   }
        }
        //-------------------------------------------------------------------------------
        public string btnDispRetryCaption
		{
			get{ return m_btnDispRetry;   }
        }
		//-------------------------------------------------------------------------------
        public string btnDispPipetNoneCaption
		{
			get{ return m_btnDispPipetNone;    }
		}
        //-------------------------------------------------------------------------------
        public string btnGoWithClotCaption
		{
			get{ return m_btnGoWithClot;    }
		}
		//-------------------------------------------------------------------------------
        public string btnContIgnore
		{
			get{ return m_btnContIgnore;    }
		}
        //-------------------------------------------------------------------------------
        public string btnHelp
		{
			get{ return m_btnHelp;    }
		}
        //-------------------------------------------------------------------------------
        public string xmlMsgContent
        {
            // Write-only. It replaces XmlContent but leaves the fields alone, so Parse must be
            // called afterwards before the getters show the new message.
            set{XmlContent = value;}
        }
  
  
        //*********************************** End of Class *********************************
	}
}
