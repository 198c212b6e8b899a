using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
	/// <summary>
    /// XmlMsgBarcodeError Class 
    /// Project:  EVOApiErrorMsg
	/// </summary>
	[GuidAttribute("3FEF34B4-59DA-4a68-92AA-556F8FC1E550"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("EVOApiErrorMsg.XmlMsgBarcodeError")]
	public class XmlMsgBarcodeError : XmlMsgBase, IXmlMsgBarcodeError
	{

		private string m_errorPrompt;
		private string m_btnRetry;
		private string m_btnEnter;
		private string m_btnHelp;
		private string m_btnOverwrite;
		private string m_btnCancel;

        /// <summary>
        /// Xml message - for responding
        /// </summary>
		public XmlMsgBarcodeError() : base("", "")
		{
		}

		/// <summary>
		/// Content is kept unparsed until Parse is called.
		/// </summary>
		public XmlMsgBarcodeError(string xmlContent) : base("", xmlContent)
		{
		}

		public XmlMsgBarcodeError(
			string errPrompt,
			string btnRetry,
			string btnEnter,
			string btnHelp,
			string btnOverwrite,
			string btnCancel) : base("", "")
		{
			m_errorPrompt = errPrompt;
			m_btnRetry = btnRetry;
			m_btnEnter = btnEnter;
			m_btnHelp  = btnHelp;
			m_btnOverwrite = btnOverwrite;
			m_btnCancel = btnCancel;
			// Content is built at once; null captions become empty elements.
			CreateXmlMsg();
		}

		/// <summary>
		/// Create Xml Message 
		///  <MessageInformation>
		///      <Header>
		///         <System></System>
		///         <Device></Device>
		///         <Time></Time>
		///         <MsgID></MsgID>
		///      </Header>
		///      <ErrorPrompt></ErrorPrompt>
		///      <btnRetry></btnRetry>
		///      <btnEnter></btnEnter>
		///      <btnHelp></btnHelp>
		///      <btnOverwrite></btnOverwrite>
		///      <btnCancel></btnCancel>
		///   </MessageInformation>
		/// </summary>
		private void CreateXmlMsg()
		{
			// Root element name is the document type, read by receivers to pick the parser.
			XmlDocType = XmlMsgType.MST_BarcodeError.ToString();
			StringWriter    sw     = new StringWriter();
			XmlTextWriter   writer = new XmlTextWriter(sw);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartElement(XmlDocType);
			//content: (Sender) Header, Broadcast + (receiver) well specific element
			CreateXmlMsg(ref writer);
			// specific elements
			writer.WriteElementString(XmlMsgConst.DLG_ErrorPrompt, m_errorPrompt);
			writer.WriteElementString(XmlMsgConst.DLG_BtnRetry, m_btnRetry);
			writer.WriteElementString(XmlMsgConst.DLG_BtnEnter, m_btnEnter);
			writer.WriteElementString(XmlMsgConst.DLG_BtnHelp, m_btnHelp);
			writer.WriteElementString(XmlMsgConst.DLG_BtnOverwrite, m_btnOverwrite);
			writer.WriteElementString(XmlMsgConst.DLG_BtnCancel, m_btnCancel);
			writer.WriteEndElement();
			writer.Close();
			XmlContent = sw.ToString();
		}

		/// <summary>
		/// Parsing all fields
		/// </summary>
		public override void Parse()
		{
			base.Parse();
			ParsingXmlContent();
		}

		/// <summary>
		/// Parsing XmlMessage
		/// </summary>
		public void ParsingXmlContent()
		{
			// All six elements are required; a missing one throws and stops the later ones.
			GetElement(XmlMsgConst.DLG_ErrorPrompt, ref m_errorPrompt);
			GetElement(XmlMsgConst.DLG_BtnRetry, ref m_btnRetry);
			GetElement(XmlMsgConst.DLG_BtnEnter, ref m_btnEnter);
			GetElement(XmlMsgConst.DLG_BtnHelp, ref m_btnHelp);
			GetElement(XmlMsgConst.DLG_BtnOverwrite, ref m_btnOverwrite);
			GetElement(XmlMsgConst.DLG_BtnCancel, ref m_btnCancel);
		}

		/// <summary>
		/// Set Xml message Nested property
		/// </summary>
		/// <param name="errPrompt">error prompt text</param>
		/// <param name="btnRetry">retry button caption</param>
		/// <param name="btnEnter">enter code manually</param>
		/// <param name="btnHelp">help button caption</param>
		/// <param name="btnOverwrite">overwrite button caption</param>
		/// <param name="btnCancel">input nothing and cancel the rescanning</param>
		public void SetXmlMsgContent(
			string errPrompt,
			string btnRetry,
			string btnEnter,
			string btnHelp,
			string btnOverwrite,
			string btnCancel)
		{
			m_errorPrompt = errPrompt;
			m_btnRetry = btnRetry;
			m_btnEnter = btnEnter;
			m_btnHelp  = btnHelp;
			m_btnOverwrite = btnOverwrite;
			m_btnCancel = btnCancel;
			// Rebuilds the XML so content matches the new captions.
			CreateXmlMsg();
		}
			
		/// <summary>
		/// Gets the prompting message for the barcode error.
		/// </summary>
		public string errorPrompt
		{
			get{ return m_errorPrompt; }
		}

		/// <summary>
		/// Gets the caption of Retry button.
		/// </summary>
		public string btnRetryCaption
		{
			get{ return m_btnRetry; }
		}

		/// <summary>
		/// Gets the caption of Enter button.
		/// </summary>
		public string btnEnterCaption
		{
			get{ return m_btnEnter; }
		}

		/// <summary>
		/// Gets the caption of Help button.
		/// </summary>
		public string btnHelpCaption
		{
			get{ return m_btnHelp; }
		}

		/// <summary>
		/// Gets the caption of overwrite button.
		/// </summary>
		public string btnOverwriteCaption
		{
			get{ return m_btnOverwrite; }
		}

		/// <summary>
		/// Gets the caption of cancel button.
		/// </summary>
		public string btnCancelCaption
		{
			get{ return m_btnCancel; }
		}

		/// <summary>
		/// Sets the Xml content of the message.
		/// </summary>
		public string xmlMsgContent
		{
			// Setting content does not parse it; the caption getters keep old values until Parse
			// runs.
			set{ XmlContent = value; }
		}
	}
}
