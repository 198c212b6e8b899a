using System.Xml;

using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.CommonMessages
{
	/// <summary>
	/// Describes a runnable comment.
	/// </summary>
	public sealed class RunnableComment : Message
	{
        #region fields and properties

        public const string XMLTAG_COMMENT = "Comment";

        /// <summary>
        /// The Comment.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// The Comment must not be null.
        /// </exception>
        public string Comment
        {
            get { return this._comment; }
            set
            {
                // Null is rejected so that ToXml always has text to put into the CDATA section.
                if (value == null) throw new System.ArgumentNullException("Value for Comment must not be null.");
                this._comment = value;
            }
        }
        private string _comment = string.Empty;
        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the RunnableComment class.
        /// </summary>
        public RunnableComment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RunnableComment class from a 
        /// given inMsg string.
        /// </summary>
        /// <param name="inMsg">
        /// The message as string from which the instance is initialized.
        /// </param>
        /// <exception cref="System.Xml.XmlException">
        /// Thrown when inMsg does not specify a valid XML document.
        /// </exception>
        public RunnableComment(string inMsg) : base(inMsg)
        {
            // Comment is read only when the message is valid; otherwise it stays empty. A valid
            // message without a Comment element throws here on the null element.
            if (this.Valid)
            {
                // write comment from XML to data member
                XmlElement element = (XmlElement)this.XmlRootElement.SelectSingleNode(RunnableComment.XMLTAG_COMMENT);
                this.Comment = element.InnerText;
            }
        } // RunnableComment (1)

        /// <summary>
        /// Initializes a new instance of the RunnableComment class.
        /// </summary>
        /// <param name="processName">
        /// Name of the submitting process.
        /// </param>
        /// <param name="scriptName">
        /// Name of the submitting script without .rls suffix.
        /// </param>
        /// <param name="commentText">
        /// The comment for EVOware.
        /// </param>
        public RunnableComment(string processName, string scriptName, string commentText)
        {
            // The header name fields are set directly. Assigning the comment field bypasses the
            // null check in the Comment setter.
            this._processName = processName;
            this._scriptName = scriptName;
            this._comment = commentText;
        } // RunnableComment (3)

        #endregion
        #region methods

        /// <summary>
        /// Gets a new instance of this message.
        /// </summary>
        /// <param name="inMsg">
        /// The message as a string.
        /// </param>
        protected override Message GetInstance(string inMsg)
        {
            return new RunnableComment(inMsg);
        } // GetInstance (1)
        #endregion

        #region overrides

        protected override string SchemaName
        {
            get { return "RunnableComment.xsd"; }
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Returns the name of this message.
        /// </summary>
        protected override string MsgName
        {
            get { return "RunnableComment"; }
        } // MsgName

        /// <summary>
        /// Serializes the message data.
        /// </summary>
        /// <param name="parent">
        /// The parent XML element to which the data elements are to attach.
        /// </param>
        protected override void ToXml(XmlElement parent)
        {
            // to handle special characters properly a CDATA section is used
            XmlDocument doc = parent.OwnerDocument;
            XmlElement xmlComment = doc.CreateElement(RunnableComment.XMLTAG_COMMENT);
            // CDATA carries markup characters such as "<" and "&" verbatim instead of escaping
            // them.
            XmlCDataSection cdata = doc.CreateCDataSection(this._comment);
            xmlComment.AppendChild(cdata);
            parent.AppendChild(xmlComment);
        } // ToXml (1)

        /// <summary>
        /// Returns whether to include processname in header or not.
        /// </summary>
        protected override bool ProcessNameInHeaderNeeded
        {
            // Both process name and script name go into the header, which is why the
            // three-argument constructor sets them.
            get { return true; }
        }

        /// <summary>
        /// Returns whether to include scriptname in header or not.
        /// </summary>
        protected override bool ScriptNameInHeaderNeeded
        {
            get { return true; }
        }

        #endregion

    } // RunnableComment
} // Garlario.MCS.CommonMessages
