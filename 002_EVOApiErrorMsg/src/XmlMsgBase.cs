/*
 * Holds the header shared by the XML messages sent through the message server, and reads fields
 * back out of their text. A new instance stamps the local computer name, a fixed device tag, the
 * current time and a fresh GUID, and Parse overwrites these from Content. Subclasses open their
 * root element, call CreateXmlMsg(ref writer) for the header, add their own elements and store the
 * text in XmlContent. On receipt they set Content and call Parse, whose typed GetElement overloads
 * all go through the string overload.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.InteropServices;


namespace EVOApiErrorMsg
{
    /// <summary>
	/// XmlMsgBase Base Class for Xml msg parsing
	/// Project:  EVOApiErrorMsg
    /// </summary>
    [GuidAttribute("C08B8C39-3810-4d5e-BD42-7B57123DB09F")]
    [ClassInterface(ClassInterfaceType.None)]
    public class XmlMsgBase : IXmlMsgBase
    {
        // Deminitive settings for every message
        protected static CultureInfo culture = new CultureInfo("en-US",false) ;

        // Msg properties
        protected string XmlContent      ;
        /// <summary>
        /// Stays null until a subclass assigns it while building its XML; the base class never sets
        /// it.
        /// </summary>
        protected string XmlDocType      ;

        // Members
        protected string  m_Sender       ;
		/// <summary>
		/// A fresh GUID per instance, written into the header as MsgID; replies quote it as
		/// OriginMsgId, and CMcsSvr.OnMsg matches waiting requests on that value.
		/// </summary>
		protected string  m_MsgGUID      ;
		protected string  m_Computername ;
        protected string  m_Device       ;
        protected DateTime  m_TimeStamp  ;
		protected MsgErrorType msgError  = MsgErrorType.None;

		public XmlMsgBase()
        {
            // Create Computer name
            m_Computername = SystemInformation.ComputerName;
            m_Device       = "EVOApiErrorMsg"; 
			m_TimeStamp    = DateTime.Now.ToLocalTime();
			m_MsgGUID      = Guid.NewGuid().ToString();
		}


		/// <summary>
		/// The content is stored as given and not parsed, so the header fields describe the local
		/// machine and a new GUID until Parse is called.
		/// </summary>
		public XmlMsgBase(string pSender, string pContent)
		{
			// Create Computer name
			m_Sender = pSender;
			XmlContent = pContent;
			m_Computername    = SystemInformation.ComputerName;
			m_Device          = "EVOApiErrorMsg"; 
			m_TimeStamp       = DateTime.Now.ToLocalTime();
			m_MsgGUID         = Guid.NewGuid().ToString();
		}

        public string Content
        {
            get { return XmlContent; }
            set { XmlContent = value;  }
        }
        public string DocType
        {
            get { return XmlDocType; }
        }
        public string Sender
        {
            get { return m_Sender; }
        }
		public MsgErrorType MsgError
		{
			get { return msgError; }
			set { msgError = value; }
		}
		public string MsgGUID
		{
			get { return m_MsgGUID; }
		}
		public string Computername
		{
			get { return m_Computername; }
		}
        public string Device
        {
            get { return m_Device; }
            set { m_Device = value; }
        }
        public DateTime TimeStamp
        {
			get { return m_TimeStamp; }
        }
		public string TimeStampAsString
		{
			get { return DateTimeString(m_TimeStamp); }
		}

		/// <summary>
		/// Reads the four header elements in order. GetElement clears its target before searching,
		/// so a missing element leaves that field empty and throws XmlElementNotFound, with the
		/// fields read before it already replaced.
		/// </summary>
		public virtual void Parse()
		{
			GetElement(XmlMsgConst.MSG_Base_System, ref m_Computername);
			GetElement(XmlMsgConst.MSG_Base_Device, ref m_Device);
			GetElement(XmlMsgConst.MSG_Base_GUID, ref m_MsgGUID);
			string timestamp = "";
			GetElement(XmlMsgConst.MSG_Base_Time, ref timestamp);
			m_TimeStamp = ReadDateTime(timestamp);				
		}

        /// <summary>
        /// Scans from the start with a new reader on each call and takes the first element whose
        /// full name equals ElementTag, case-sensitively and at any depth. The value is the first
        /// text node after that start tag. If another element starts first, as after &lt;Header&gt;
        /// or an empty &lt;Tag/&gt;, the value stays empty. A found tag that is last and has no
        /// text also returns empty without error.
        /// </summary>
        protected void GetElement(string ElementTag, ref string Value)
        {
            Value = ""; 	
            try
            {
                bool fElementFound = false;
                XmlTextReader reader = new XmlTextReader(new StringReader(XmlContent));
                reader.XmlResolver = null;

                // Look for text of the specified node
                while (reader.Read()) 
                {
                    // Skips whitespace, comments and processing instructions; a CDATA section is
                    // content but not Text, so it is never taken as a value.
                    reader.MoveToContent();

                    // Read value of that node
                    if (reader.NodeType == XmlNodeType.Text) 
                    {
                        if (fElementFound == true)
                        {
                            if (reader.HasValue)
                                Value = reader.Value;
                            else
                                Value = "";
                            return;
                        }
                    }
                    if (reader.NodeType == XmlNodeType.Element) 
                    { 
                        // New Element found
                        if (reader.Name == ElementTag)
                            fElementFound = true;
                            // there should not be a second "New Element found"
						else if (fElementFound == true)
							return;
                    }
                }
                if (fElementFound == false)
                {
                    throw new XmlElementNotFound("(1) Element " + ElementTag + " is not found");
                }
            }
            catch(XmlElementNotFound nfe)
            { throw new XmlElementNotFound(nfe.Message);
            }
            catch(Exception exp)
            {
                // Malformed XML or null content is wrapped here; the catch above rethrows
                // XmlElementNotFound as its own type, so XmlMsgResponse.ParsingXmlContent can
                // still catch it.
                throw new EvoDriverException("(2) GetElement() failed",exp);
            }
            
        }

        /// <summary>
        /// A missing element throws XmlElementNotFound before the try; an empty one yields "",
        /// which fails to parse and throws XmlMsgParseException, leaving iValue unchanged.
        /// </summary>
        protected void GetElement(string ElementTag, ref long iValue)
        {
			string strValue = "";
            GetElement(ElementTag,ref strValue);
            try
            { iValue = long.Parse(strValue);
            }
            catch(Exception exp)
            {
                throw new XmlMsgParseException("Wrong long format: " + strValue ,exp);
            }
        }

        /// <summary>
        /// The fixed en-US culture makes "2.5" read as 2.5 whatever the machine's decimal
        /// separator; the int and long overloads use the current culture.
        /// </summary>
        protected void GetElement(string ElementTag, ref double iValue)
        {
			string strValue = "";
            GetElement(ElementTag,ref strValue);
            try
            { iValue = double.Parse(strValue, culture);
            }
            catch(Exception exp)
            {
                throw new XmlMsgParseException("Wrong double format: " + strValue ,exp);
            }
        }

		/// <summary>
		/// The integer is cast without a range check, so any number is accepted, whether the enum
		/// names it or not.
		/// </summary>
		protected void GetElement(string ElementTag, ref ErrorResponseOption errValue)
		{
			string strValue = "";
			GetElement(ElementTag, ref strValue);
			try
			{ errValue = (ErrorResponseOption) int.Parse(strValue);
			}
			catch(Exception exp)
			{
				throw new XmlMsgParseException("Wrong ErrorResponseOption format: " + strValue, exp);
			}
		}

		protected void GetElement(string ElementTag, ref ErrorControlModes errMode)
		{
			string strValue = "";
			int mode = -1;
			GetElement(ElementTag, ref strValue);
			try
			{
				mode = int.Parse(strValue);
				errMode = (ErrorControlModes) mode;
			}
			catch(Exception exp)
			{
				throw new XmlMsgParseException("Wrong ErrorControlModes format: " + strValue, exp);
			}
		}

		protected void GetElement(string ElementTag, ref int iValue)
        {
			string strValue = "";
            GetElement(ElementTag,ref strValue);
            try
            { iValue = int.Parse(strValue);
            }
            catch(Exception exp)
            {
                throw new XmlMsgParseException("Wrong int format: " + strValue,exp);
            }
        }

        /// <summary>
        /// Accepts only the texts 0 and 1: "2" throws the bool error here, while "true" already
        /// fails in the int overload with a format error.
        /// </summary>
        protected void GetElement(string ElementTag, ref bool bValue)
        {
            int iValue = -1;
            GetElement(ElementTag,ref iValue);
            if      (iValue == 0) 
            {     bValue = false; return;
            }
            else if (iValue == 1)  
            {     bValue = true;  return;
            }
            throw new XmlMsgParseException("Element " + ElementTag + " has wrong bool value");
        }
        

		/// <summary>
		/// Get time tag from input string(format: "20040526211025852")
		/// </summary>
		/// <param name="DateTimeString"></param>
		/// <returns></returns>
		protected DateTime ReadDateTime(string DateTimeString)
		{
			// Reads fixed positions: "20040526211025852" gives 2004-05-26 21:10:25, and everything
			// from position 14 gives 852 ms. That part is not padded, so "2004052621102585" yields
			// 85 ms; under 15 characters or a field out of range ends in XmlMsgParseException.
			DateTime time;
			try
			{
				int year  = int.Parse(DateTimeString.Substring(0, 4));
				int month = int.Parse(DateTimeString.Substring(4, 2));
				int day   = int.Parse(DateTimeString.Substring(6, 2));
				int hour  = int.Parse(DateTimeString.Substring(8, 2));
				int min   = int.Parse(DateTimeString.Substring(10, 2));
				int sec   = int.Parse(DateTimeString.Substring(12, 2));
				int milliSec = int.Parse(DateTimeString.Substring(14));
				time = new DateTime(year, month, day, hour, min, sec, milliSec);
			}
			catch(Exception exc)
			{
				throw new XmlMsgParseException("Wrong date format: " + DateTimeString ,exc);
			}
			return time;
		}

		protected string DateTimeString(DateTime time)
		{
			// The fff specifier always gives three digits, so ReadDateTime reads the value back to
			// the same millisecond.
			return time.ToString("yyyyMMddHHmmssfff"); 
		}

		/// <summary>
		/// Writes Header inside the element the caller has opened and leaves the writer after its
		/// end tag. It writes the current computer name and time, not m_Computername or
		/// m_TimeStamp, so rebuilding a parsed message does not echo its received header; only
		/// MsgGUID carries over.
		/// </summary>
		protected void CreateXmlMsg(ref XmlTextWriter writer)
		{
			// Miscellaneous Base Broadcast Elements (in header)    
			writer.WriteStartElement(XmlMsgConst.MSG_Base_Header);
			writer.WriteElementString(XmlMsgConst.MSG_Base_System, SystemInformation.ComputerName);
			writer.WriteElementString(XmlMsgConst.MSG_Base_Device, "EVOApiErrorMsg"); 
			writer.WriteElementString(XmlMsgConst.MSG_Base_Time, DateTimeString(DateTime.Now.ToLocalTime()));
			writer.WriteElementString(XmlMsgConst.MSG_Base_GUID, this.MsgGUID);
			writer.WriteEndElement();
		}

		private void CreateXmlMsg()  
		{
			StringWriter    sw = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sw);
			// XmlContent: (Sender) Header, Broadcast + (receiver) well specific element
			writer.Formatting = Formatting.Indented;
			CreateXmlMsg(ref writer);
			writer.Close();
			XmlContent = sw.ToString();
		}

	}
}
