/*
 * Builds and reads the XML for a simple user prompt: OK and Cancel captions and a message text.
 * The three-string constructor and SetXmlMsgContent store them and call CreateXmlMsg, which writes
 * the root MST_UserPrompt, the base part and three elements, then keeps the text in XmlContent.
 * Parse runs the base parsing and then ParsingXmlContent, which reads the same three element names
 * back into the fields.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace EVOApiErrorMsg
{
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    Guid("9E8022A3-A9BD-4564-A084-6687A0DD3EF9"),
    ProgId("EVOApiErrorMsg.XmlMsgUserPrompt")]
    public class XmlMsgUserPrompt : XmlMsgBase, IXmlMsgUserPrompt
	{
		private string m_btnOK;
		private string m_btnCancel;
		private string m_MessageText;


		public XmlMsgUserPrompt() : base("","")
		{
		}

		/// <summary>
		/// The XML goes to the base; call Parse to fill the fields.
		/// </summary>
		public XmlMsgUserPrompt(string xmlContent) : base("",xmlContent)
		{
		}

		public XmlMsgUserPrompt(string btnOK, string btnCancel, string MessageText)
            : base("", "")
        {
			m_btnOK = btnOK;
			m_btnCancel = btnCancel;
			m_MessageText = MessageText;

			CreateXmlMsg();
		}

		private void CreateXmlMsg()
		{
			// The enum member name is used as the root tag.
			XmlDocType = XmlMsgType.MST_UserPrompt.ToString();

			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xw.Formatting = Formatting.Indented;

			xw.WriteStartElement(XmlDocType);

			// The base part is written inside the root, before the three fields.
			CreateXmlMsg(ref xw);

			// For example, captions "OK", "Cancel" and message "Load plate" give three elements in
			// this order; a null value gives an empty element.
			xw.WriteElementString("btnOK", m_btnOK);
			xw.WriteElementString("btnCancel", m_btnCancel);
			xw.WriteElementString("MessageText", m_MessageText);

			xw.WriteEndElement();
			// Close before reading sw so the output is complete.
			xw.Close();
		
			XmlContent = sw.ToString();
		}

        public override void Parse()
        {
            // Base parsing first, then the three elements.
            base.Parse();
            ParsingXmlContent();
        }

        public void ParsingXmlContent()
		{
			// Names must match those in CreateXmlMsg for the round trip to keep each value.
			GetElement("btnOK", ref m_btnOK);
			GetElement("btnCancel", ref m_btnCancel);
			GetElement("MessageText", ref m_MessageText);
		}
		public void SetXmlMsgContent(string btnOK, string btnCancel, string MessageText)
		{
			// All three fields are replaced and the XML is regenerated.
			m_btnOK = btnOK;
			m_btnCancel = btnCancel;
			m_MessageText = MessageText;

			CreateXmlMsg();
		}

		#region IXmlMsgUserPrompt Members

		public string btnOKCaption
		{
			get	{	return m_btnOK;	}
		}

		public string btnCancelCaption
		{
			get	{	return m_btnCancel;	}
		}

		public string MessageText
		{
			get	{	return m_MessageText;	} 
		}

		public string xmlMsgContent
		{
			// Sets raw XML only; the fields change when ParsingXmlContent runs.
			set { XmlContent = value; }
		}

		#endregion
	}
}
