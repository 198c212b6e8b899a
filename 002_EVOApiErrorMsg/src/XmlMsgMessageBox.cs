/*
 * Builds and reads a generic message box message with three button captions, a header caption and
 * an error prompt. The building constructor and SetXmlMsgContent store the five strings, then
 * CreateXmlMsg writes them in fixed order under a root element named MST_MessageBox, after
 * whatever the base writes, and saves the text in XmlContent. For a received message, Parse calls
 * base.Parse and then ParsingXmlContent, which reads the same element names into the fields. So
 * the element names in CreateXmlMsg and ParsingXmlContent must change together.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace EVOApiErrorMsg
{
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    Guid("85BDDE6D-E2BF-45a8-B100-A48A61AE8E21"),
    ProgId("EVOApiErrorMsg.XmlMsgMessageBox")]
    public class XmlMsgMessageBox : XmlMsgBase, IXmlMsgMessageBox
	{
		/// <summary>
		/// Null until set by a building call or read by ParsingXmlContent.
		/// </summary>
		private string m_btnOne;
		private string m_btnTwo;
		private string m_btnThree;
		private string m_hdrCaption;
		private string m_errorPrompt;

		public XmlMsgMessageBox() : base("","")
		{
		}

		/// <summary>
		/// Only passes the XML to the base; call Parse to fill the captions.
		/// </summary>
		public XmlMsgMessageBox(string xmlContent) : base("",xmlContent)
		{
		}

        /// <summary>
        /// caption ends up in m_hdrCaption and is written as the hdrCaption element.
        /// </summary>
        public XmlMsgMessageBox(string btnOne, string btnTwo, string btnThree, string caption, string errorPrompt)
            : base("", "")
        {
			m_btnOne = btnOne;
			m_btnTwo = btnTwo;
			m_btnThree = btnThree;
			m_hdrCaption = caption;
			m_errorPrompt = errorPrompt;

			CreateXmlMsg();
		}

		private void CreateXmlMsg()
		{
			// XmlDocType is assigned before WriteStartElement uses it, so the root carries this
			// type's name.
			XmlDocType = XmlMsgType.MST_MessageBox.ToString();

			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			// No WriteStartDocument call is made, so the text has no XML declaration and starts at
			// the root.
			xw.Formatting = Formatting.Indented;

			xw.WriteStartElement(XmlDocType);

			// Base content goes first inside the root.
			CreateXmlMsg(ref xw);

			// For example, captions "Yes", "No", null give btnOne Yes, btnTwo No and an empty
			// btnThree element.
			xw.WriteElementString("btnOne", m_btnOne);
			xw.WriteElementString("btnTwo", m_btnTwo);
			xw.WriteElementString("btnThree", m_btnThree);
			xw.WriteElementString("hdrCaption", m_hdrCaption);
			// The element is ErrorPrompt with a capital E; ParsingXmlContent reads the same
			// spelling.
			xw.WriteElementString("ErrorPrompt", m_errorPrompt);

			xw.WriteEndElement();
			// Closing first makes sure every end tag is in sw before it is read.
			xw.Close();
		
			XmlContent = sw.ToString();
		}

        public override void Parse()
        {
            // Base parsing comes first, then this type's elements.
            base.Parse();
            ParsingXmlContent();
        }

        public void ParsingXmlContent()
		{
			GetElement("btnOne", ref m_btnOne);
			GetElement("btnTwo", ref m_btnTwo);
			GetElement("btnThree", ref m_btnThree);
			GetElement("hdrCaption", ref m_hdrCaption);
			GetElement("ErrorPrompt", ref m_errorPrompt);
		}
		public void SetXmlMsgContent(string btnOne, string btnTwo, string btnThree, string hdrCaption, string errorPrompt)
		{
			// Overwrites all five fields at once, so any field not passed again comes back as the
			// new argument, possibly null.
			m_btnOne = btnOne;
			m_btnTwo = btnTwo;
			m_btnThree = btnThree;
			m_hdrCaption = hdrCaption;
			m_errorPrompt = errorPrompt;

			CreateXmlMsg();
		}

		#region IXmlMsgMessageBox Members

		public string btnOneCaption
		{
			get	{return m_btnOne;}
		}

		public string btnTwoCaption
		{
			get {return m_btnTwo;}
		}

		public string btnThreeCaption
		{
			get	{return m_btnThree;}
		}

		public string hdrCaption
		{
			get	{return m_hdrCaption;}
		}

		public string errorPrompt
		{
			get	{return m_errorPrompt;}
		}

		public string xmlMsgContent
		{
			// Only assigns XmlContent; the getters show the new XML after Parse or
			// ParsingXmlContent runs.
			set { XmlContent = value; }
		}
		#endregion
	}
}
