using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
	/// <summary>
	/// XmlMsgResponse Class 
	/// Project:  EVOApiErrorMsg
	/// </summary>
	[GuidAttribute("94BBFE6F-200F-48c3-A1EF-E02EE126ED43")]
	[ClassInterface(ClassInterfaceType.None)]
	public class XmlMsgResponse : XmlMsgBase, IXmlMsgResponse
	{
		private ErrorControlModes m_ErrorMode;
		private ErrorResponseOption   m_ErrorOption;
		private string m_OriginMsgGUID;
		private string m_ResponseInformation;

		/// <summary>
		/// XmlMsgResponse Constructor - blank
		/// </summary>
		public XmlMsgResponse() : base("", "")
		{
			// Placeholder GUID; it matches waiters that have the same placeholder.
			m_OriginMsgGUID = "<Undefined>";
        }

        /// <summary>
		/// Constructor - with given Origin Message GUID
		/// </summary>
		/// <param name="OriginMsgGUID"></param>
		public XmlMsgResponse(string OriginMsgGUID) : base("", "")
		{
			m_OriginMsgGUID = OriginMsgGUID;
		}

        /// <summary>
        /// Constructor - coming from received message XmlMsgBase
        /// </summary>
        /// <param name="MsgWeAnswerTo"></param>
        public XmlMsgResponse(XmlMsgBase MsgWeAnswerTo) : base("", "")
        {
            // Copies the request's GUID so WaitForResult can return this as the reply when none
            // arrives.
            m_OriginMsgGUID = MsgWeAnswerTo.MsgGUID;
        }

        /// <summary>
        /// Constructor - constructing from response xml message
        /// </summary>
        /// <param name="xmlContent">Response Xml message from server</param>
        /// <param name="OriginMsgGUID">Original message from Client send to server</param>
        public XmlMsgResponse(string xmlContent, string OriginMsgGUID) : base("", xmlContent)
        {
            // The content is not parsed here; call Parse to read mode, option and GUID from it.
            m_OriginMsgGUID = OriginMsgGUID;
        }
        
        /// <summary>
        /// XmlMsgResponse Constructor
        /// </summary>
        /// <param name="errorMode"></param>
        /// <param name="errorOption"></param>
        /// <param name="OriginMsgGUID"></param>
        public XmlMsgResponse(ErrorControlModes errorMode, ErrorResponseOption errorOption, string OriginMsgGUID) : base("", "")
        {
            m_ErrorMode = errorMode;
            m_ErrorOption    = errorOption;
            m_OriginMsgGUID = OriginMsgGUID;
			m_ResponseInformation = "";
			// Builds XmlContent at once, so the message is ready to send after construction.
			CreateXmlMsg();
		}

		public XmlMsgResponse(ErrorControlModes errorMode, ErrorResponseOption errorOption, string ResponseInformation, string OriginMsgGUID) : base("", "")
		{
			m_ErrorMode = errorMode;
			m_ErrorOption    = errorOption;
			m_OriginMsgGUID = OriginMsgGUID;
			m_ResponseInformation = ResponseInformation;
			CreateXmlMsg();
		}

		/// <summary>
		///   Create XmlMsg:
		///   <response>
		///       <Header>
		///           <System></System>
		///           <Device></Device>
		///           <Time></Time>
		///           <MsgID></MsgID>
		///       </Header>
		///       <ErrorControlMode></ErrorControlMode>
		///       <ErrorResponse></ErrorResponse>
		///       <OriginMsgId></OriginMsgId>
		///       <ResponseInformation></ResponseInformation>
		///   </response>
		/// </summary>
		protected void CreateXmlMsg()
		{
			XmlDocType = XmlMsgType.MST_Response.ToString();
			StringWriter    sw     = new StringWriter();
			XmlTextWriter   writer = new XmlTextWriter(sw);
			writer.Formatting = Formatting.Indented;
			// The root element is named after the document type, so the receiver can tell message
			// kinds apart.
			writer.WriteStartElement(XmlDocType);
			//XmlContent: (Sender) Header, Broadcast + (receiver) well specific element
			CreateXmlMsg(ref writer);
			// request specific elements
			writer.WriteElementString(XmlMsgConst.MSE_Error_Control, ((int)m_ErrorMode).ToString("d"));
			writer.WriteElementString(XmlMsgConst.MSE_Error_Response, ((int)m_ErrorOption).ToString("d"));
			writer.WriteElementString(XmlMsgConst.MSE_OriginMsgGUID, m_OriginMsgGUID);
			writer.WriteElementString(XmlMsgConst.MSE_ResponseInformation, m_ResponseInformation);
			writer.WriteEndElement();
			writer.Close();
			XmlContent = sw.ToString();
		}

		/// <summary>
		/// Parsing all fields
		/// </summary>
		public override void Parse()
		{
			// Header first; if any header element is missing the body fields are not read.
			base.Parse();
			ParsingXmlContent();
		}

		/// <summary>
		/// Parse fields
		/// </summary>
		public void ParsingXmlContent()
		{
			GetElement(XmlMsgConst.MSE_Error_Control, ref m_ErrorMode);
			GetElement(XmlMsgConst.MSE_Error_Response, ref m_ErrorOption);						
			GetElement(XmlMsgConst.MSE_OriginMsgGUID, ref m_OriginMsgGUID);
			try
			{
				// Optional element; older replies without it parse with an empty string.
				GetElement(XmlMsgConst.MSE_ResponseInformation, ref m_ResponseInformation);
			}
			catch (XmlElementNotFound)
			{
				m_ResponseInformation = "";
			}
		}

		/// <summary>
		/// Set Response message content
		/// </summary>
		/// <param name="errorMode">Error control mode</param>
		/// <param name="errorOption">Error control option</param>
		/// <param name="OriginMsgGUID">Origin msg GUID</param>
		public void SetXmlMsgContent(ErrorControlModes errorMode, 
			ErrorResponseOption errorOption,
			string OriginMsgGUID)
		{
			m_ErrorMode  = errorMode;
			m_ErrorOption     = errorOption;
			m_OriginMsgGUID  = OriginMsgGUID;
			m_ResponseInformation = "";
			// Rebuilds content with a new timestamp but the same message GUID.
			CreateXmlMsg();
		}

		public void SetXmlMsgContent(ErrorControlModes errorMode, 
			ErrorResponseOption errorOption,
			string ResponseInformation,
			string OriginMsgGUID)
		{
			m_ErrorMode  = errorMode;
			m_ErrorOption     = errorOption;
			m_OriginMsgGUID  = OriginMsgGUID;
			m_ResponseInformation = ResponseInformation;
			CreateXmlMsg();
		}

		/// <summary>
		/// Gets response error control mode. 
		/// </summary>
		public ErrorControlModes errorMode
		{
			get{ return m_ErrorMode; }
		}

		/// <summary>
		/// Gets error option
		/// </summary>
		public ErrorResponseOption errorOption
		{
			get{ return m_ErrorOption; }
		}

		/// <summary>
		/// Gets origin msg GUID
		/// </summary>
		public string OriginMsgGUID
		{
			get{ return m_OriginMsgGUID; }
		}

		/// <summary>
		/// Gets responseInformation
		/// </summary>
		public string ResponseInformation
		{
			get{ return m_ResponseInformation; }
		}
	}
}
