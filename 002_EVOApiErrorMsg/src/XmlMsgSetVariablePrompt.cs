/*
 * Builds and reads the XML for a prompt that asks for a variable value: OK and Cancel captions,
 * query text, default value and a string flag. The building constructor and SetXmlMsgContent store
 * the values and call CreateXmlMsg, which writes the root MST_SetVariablePrompt, the base part and
 * five elements into XmlContent. Parse runs the base parsing and then ParsingXmlContent, which
 * reads the flag through a bool overload of GetElement. The query text travels in an element named
 * MessageText.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace EVOApiErrorMsg
{
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    Guid("CD7E5767-324B-4620-B6BB-AAD8F110AD7D"),
    ProgId("EVOApiErrorMsg.XmlMsgSetVariablePrompt")]
    public class XmlMsgSetVariablePrompt : XmlMsgBase, IXmlMsgSetVariablePrompt
	{
		private string m_btnOK;
		private string m_btnCancel;
		/// <summary>
		/// Sent as the text "1" or "0", not true or false.
		/// </summary>
		private bool m_IsString;
		/// <summary>
		/// Written and read as element MessageText.
		/// </summary>
		private string m_QueryText;
		private string m_DefaultValue;


		public XmlMsgSetVariablePrompt() : base("","")
		{
		}

		/// <summary>
		/// Passes the XML to the base only; the fields, including the flag, stay at their defaults
		/// (null, false) until parsed.
		/// </summary>
		public XmlMsgSetVariablePrompt(string xmlContent) : base("",xmlContent)
		{
		}

        public XmlMsgSetVariablePrompt(string btnOK, string btnCancel, string QueryText, string DefaultValue, bool IsString)
            : base("", "")
        {
			m_btnOK = btnOK;
			m_btnCancel = btnCancel;
			m_QueryText = QueryText;
			m_DefaultValue = DefaultValue;
			m_IsString = IsString;

			CreateXmlMsg();
		}

		private void CreateXmlMsg()
		{
			// The root element name comes from this enum member's name.
			XmlDocType = XmlMsgType.MST_SetVariablePrompt.ToString();

			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xw.Formatting = Formatting.Indented;

			xw.WriteStartElement(XmlDocType);

			// The base part goes in first, inside the root.
			CreateXmlMsg(ref xw);

			xw.WriteElementString("btnOK", m_btnOK);
			xw.WriteElementString("btnCancel", m_btnCancel);

			// true gives <IsString>1</IsString> and false gives <IsString>0</IsString>; a reader
			// must expect digits.
			if(m_IsString)
				xw.WriteElementString("IsString", "1");
			else
				xw.WriteElementString("IsString", "0");
				
			// The query text is stored under MessageText, and ParsingXmlContent reads that same
			// name.
			xw.WriteElementString("MessageText", m_QueryText);
			xw.WriteElementString("DefaultValue", m_DefaultValue);

			xw.WriteEndElement();
			// Close before sw.ToString so all end tags are present.
			xw.Close();
		
			XmlContent = sw.ToString();
		}

        public override void Parse()
        {
            // Base parsing first, then the prompt fields.
            base.Parse();
            ParsingXmlContent();
        }

        public void ParsingXmlContent()
		{
			GetElement("btnOK", ref m_btnOK);
			GetElement("btnCancel", ref m_btnCancel);
			// This is the bool overload of GetElement, turning the "1"/"0" text back into the
			// flag.
			GetElement("IsString", ref m_IsString);	
			GetElement("MessageText", ref m_QueryText);
			GetElement("DefaultValue", ref m_DefaultValue);
		}
		public void SetXmlMsgContent(string btnOK, string btnCancel, string QueryText, string DefaultValue, bool  IsString)
		{
			// Every field is replaced, including the flag, and then the XML is rebuilt.
			m_btnOK = btnOK;
			m_btnCancel = btnCancel;
			m_QueryText = QueryText;
			m_DefaultValue = DefaultValue;
			m_IsString = IsString;

			CreateXmlMsg();
		}

		#region IXmlMsgSetVariablePrompt Members

		public string btnOKCaption
		{
			get	{	return m_btnOK;	}
		}

		public string btnCancelCaption
		{
			get	{	return m_btnCancel;	}
		}

		public bool IsString
		{
			get	{	return m_IsString;	}
		}

		public string QueryText
		{
			get	{	return m_QueryText;	} 
		}

		public string DefaultValue
		{
			get	{	return m_DefaultValue;	} 
		}

		public string xmlMsgContent
		{
			// Only assigns XmlContent; the getters update after Parse or ParsingXmlContent.
			set { XmlContent = value; }
		}

		#endregion
	}
}
