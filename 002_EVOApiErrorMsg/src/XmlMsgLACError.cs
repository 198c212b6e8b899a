/*
 * Builds and reads the XML message for an LAC error with ignore and abort captions and a
 * description. The three-string constructor and SetXmlMsgContent store the fields and call
 * CreateXmlMsg. CreateXmlMsg writes a root element named after the message type, lets the base add
 * its part, appends the three fields and stores the text in XmlContent. Going the other way, Parse
 * runs the base parsing and then ParsingXmlContent, which reads the same element names back into
 * the fields the getters return.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace EVOApiErrorMsg
{
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    Guid("1B8CFE9E-BFCA-44a6-A8DE-3FB104587894"),
    ProgId("EVOApiErrorMsg.XmlMsgLACError")]
    public class XmlMsgLACError : XmlMsgBase, IXmlMsgLACError
	{

		/// <summary>
		/// Filled either by the building calls or by ParsingXmlContent; until then they are null.
		/// </summary>
		private string m_btnAbort;
		private string m_btnIgnore;
		private string m_errorDesc;


		public XmlMsgLACError() : base("","")
		{
		}

		/// <summary>
		/// Hands the XML text to the base; the body does not fill the fields, so call Parse before
		/// using the getters.
		/// </summary>
		public XmlMsgLACError(string xmlContent) : base("",xmlContent)
		{
		}

		public XmlMsgLACError(string btnIgnore, string btnAbort, string errorDescription)
            : base("", "")
        {
			m_btnAbort = btnAbort;
			m_btnIgnore = btnIgnore;
			m_errorDesc = errorDescription;

			CreateXmlMsg();
		}

		private void CreateXmlMsg()
		{
			// The root name is the enum member's name, so renaming MST_LACError changes the XML
			// that receivers must match.
			XmlDocType = XmlMsgType.MST_LACError.ToString();

			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xw.Formatting = Formatting.Indented;

			xw.WriteStartElement(XmlDocType);

			// Base overload adds its part inside the root, ahead of the type-specific elements
			// below.
			CreateXmlMsg(ref xw);

			// A null caption is written as an empty element.
			xw.WriteElementString("btnIgnore", m_btnIgnore);
			xw.WriteElementString("btnAbort", m_btnAbort);
			xw.WriteElementString("ErrorDescription", m_errorDesc);

			xw.WriteEndElement();
			// The writer must be closed before sw is read, or the closing tags would be missing.
			xw.Close();
		
			XmlContent = sw.ToString();
		}

        public override void Parse()
        {
            base.Parse();
            ParsingXmlContent();
        }

        public void ParsingXmlContent()
		{
			// These names must stay equal to the ones written in CreateXmlMsg, or the round trip
			// loses that field.
			GetElement("btnIgnore", ref m_btnIgnore);
			GetElement("btnAbort", ref m_btnAbort);
			GetElement("ErrorDescription", ref m_errorDesc);
		}
		public void SetXmlMsgContent(string btnIgnore, string btnAbort, string errorDescription)
		{
			// Replaces every stored field and rebuilds XmlContent, discarding any earlier XML.
			m_btnAbort = btnAbort;
			m_btnIgnore = btnIgnore;
			m_errorDesc = errorDescription;


			CreateXmlMsg();
		}

		#region IXmlMsgLACError Members

		public string btnAbortCaption
		{
			get	{	return m_btnAbort;	}
		}

		public string btnIgnoreCaption
		{
			get	{	return m_btnIgnore;	}
		}

		public string errorDescription
		{
			get	{	return m_errorDesc;	}
		}

		public string xmlMsgContent
		{
			// Only assigns XmlContent; the fields here change when ParsingXmlContent runs.
			set { XmlContent = value; }
		}

		#endregion
	}
}
