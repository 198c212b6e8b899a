/*
 * Builds and reads the XML for a PMP pressure error: four button captions and an error text. The
 * building constructor or SetXmlMsgContent stores the strings and calls CreateXmlMsg, which writes
 * the root MST_PMPPressureError, the base part, then five elements, and keeps the text in
 * XmlContent. Parse goes the other way, running the base parsing and then ParsingXmlContent. Two
 * fields are written under element names unlike their own, btnDispBackPipetNone and DiluterErrors,
 * and the parser uses those same names, so they form the wire format.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace EVOApiErrorMsg
{
    [Guid("F15A7E38-5BBD-46de-9A83-7B21B137DEF8"),
    ProgId("EVOApiErrorMsg.XmlMsgPMPPressureError"),
    ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class XmlMsgPMPPressureError : XmlMsgBase, IXmlMsgPMPPressureError
	{

		/// <summary>
		/// Written and read as element btnDispBackPipetNone.
		/// </summary>
		private string m_btnDispBackContinue;
		private string m_btnDispBackAbort;
		private string m_btnAbort;
		private string m_btnHelp;
		/// <summary>
		/// Written and read as element DiluterErrors; exposed as PMPPressureError.
		/// </summary>
		private string m_PMPPressureErrors;


		public XmlMsgPMPPressureError() : base("","")
		{
		}

		/// <summary>
		/// The XML goes to the base; the fields stay null until ParsingXmlContent runs.
		/// </summary>
		public XmlMsgPMPPressureError(string xmlContent) : base("",xmlContent)
		{
		}

        /// <summary>
        /// Argument order matches SetXmlMsgContent and the element order in CreateXmlMsg.
        /// </summary>
        public XmlMsgPMPPressureError(string btnDispBackContinue, string btnDispBackAbort, string btnAbort,
           string btnHelp, string PMPPressureErrors)
            : base("", "")
        {
			m_btnDispBackContinue = btnDispBackContinue;
			m_btnDispBackAbort = btnDispBackAbort;
			m_btnAbort = btnAbort;
			m_btnHelp = btnHelp;
			m_PMPPressureErrors = PMPPressureErrors;

			CreateXmlMsg();
		}

		private void CreateXmlMsg()
		{
			// The enum member name becomes the root tag, so changing MST_PMPPressureError changes
			// the wire format.
			XmlDocType = XmlMsgType.MST_PMPPressureError.ToString();

			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xw.Formatting = Formatting.Indented;

			xw.WriteStartElement(XmlDocType);

			// The base part is written before the fields, inside the root.
			CreateXmlMsg(ref xw);

			// Example: SetXmlMsgContent("Cont", "Back", "Abort", "Help", "E1") writes
			// btnDispBackPipetNone=Cont, btnDispBackAbort=Back, btnAbort=Abort, btnHelp=Help,
			// DiluterErrors=E1 in that order.
			xw.WriteElementString("btnDispBackPipetNone", m_btnDispBackContinue);
			xw.WriteElementString("btnDispBackAbort", m_btnDispBackAbort);
			xw.WriteElementString("btnAbort", m_btnAbort);
			xw.WriteElementString("btnHelp", m_btnHelp);
			// The error text keeps the element name DiluterErrors; a receiver looking for a
			// PMP-named element will not find it.
			xw.WriteElementString("DiluterErrors", m_PMPPressureErrors);

			xw.WriteEndElement();
			// Close before reading sw so the root end tag is included.
			xw.Close();
		
			XmlContent = sw.ToString();
		}

        public override void Parse()
        {
            // The base parses first, and then the named elements are read into fields.
            base.Parse();
            ParsingXmlContent();
        }

        public void ParsingXmlContent()
		{
			// Must use the same names as CreateXmlMsg, including the mismatched
			// btnDispBackPipetNone and DiluterErrors.
			GetElement("btnDispBackPipetNone", ref m_btnDispBackContinue);
			GetElement("btnDispBackAbort", ref m_btnDispBackAbort);
			GetElement("btnAbort", ref m_btnAbort);
			GetElement("btnHelp", ref m_btnHelp);
			GetElement("DiluterErrors", ref m_PMPPressureErrors);
		}
		public void SetXmlMsgContent(string btnDispBackContinue, string btnDispBackAbort, string btnAbort,
			string btnHelp, string PMPPressureErrors)
		{
			// Every field is replaced and the XML is regenerated, so earlier content is lost.
			m_btnDispBackContinue = btnDispBackContinue;
			m_btnDispBackAbort = btnDispBackAbort;
			m_btnAbort = btnAbort;
			m_btnHelp = btnHelp;
			m_PMPPressureErrors = PMPPressureErrors;

			CreateXmlMsg();
		}

		#region IXmlMsgPMPPressureError Members

		public string btnDispBackContinueCaption
		{
			get	{return m_btnDispBackContinue;}
		}

		public string btnDispBackAbortCaption
		{
			get	{return m_btnDispBackAbort;}
		}
		public string btnAbortCaption
		{
			get	{return m_btnAbort;}
		}
		public string btnHelpCaption
		{
			get	{return m_btnHelp;}
		}

		public string PMPPressureError
		{
			get	{return m_PMPPressureErrors;}
		}

		public string xmlMsgContent
		{
			// Sets raw XML only; call Parse to refresh the getters.
			set { XmlContent = value; }
		}

		#endregion
	}
}
