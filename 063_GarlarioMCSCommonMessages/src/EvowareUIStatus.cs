using System.Xml;

using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.CommonMessages
{

    /// <summary>
    /// Carries a free-text UI status in a single Status element.
    /// </summary>
    public sealed class EVOwareUIStatus : Message
    {
        public const string XMLTAG_STATUS = "Status";

        public string Status
        {
            get { return this._status; }
            set { this._status = value; }
        }
        private string _status = string.Empty;

        public EVOwareUIStatus() { }
        public EVOwareUIStatus(string inMsg): base(inMsg)
        {
            // Status is read only for a valid message; otherwise it stays empty. A valid message
            // without a Status element throws on the null element.
            if (this.Valid)
            {
                // write status from XML to data member
                XmlElement element = (XmlElement)this.XmlRootElement.SelectSingleNode(EVOwareUIStatus.XMLTAG_STATUS);
                this.Status = element.InnerText;
            }
        }
        
        /// <summary>
        /// Sets the header name fields used by the base class together with the status text.
        /// </summary>
        public EVOwareUIStatus(string processName, string scriptName, string statusText)
        {
            this._processName = processName;
            this._scriptName = scriptName;
            this._status = statusText;
        }



        /// <summary>
        /// Gets a new instance of this message.
        /// </summary>
        /// <param name="inMsg">
        /// The message as a string.
        /// </param>
        protected override Message GetInstance(string inMsg)
        {
            return new EVOwareUIStatus(inMsg);
        } // GetInstance (1)


        /// <summary>
        /// Returns the name of this message.
        /// </summary>
        protected override string MsgName
        {
            get { return "EVOwareUIStatus"; }
        } // MsgName

        protected override string SchemaName
        {
            get
            {
                return "EVOwareUIStatus.xsd";
            }
        } // SchemaName

        /// <summary>
        /// Serializes the message data.
        /// </summary>
        /// <param name="parent">
        /// The parent XML element to which the data elements are to attach.
        /// </param>
        protected override void ToXml(XmlElement parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement xmlComment = doc.CreateElement(EVOwareUIStatus.XMLTAG_STATUS);
            // Written as plain text, so markup characters are escaped rather than placed in CDATA.
            xmlComment.InnerText = this._status.ToString();
            parent.AppendChild(xmlComment);
        } // ToXml (1)

        /// <summary>
        /// A default header is requested, because ToXml adds only the Status element.
        /// </summary>
        protected override bool HeaderNeeded
        {
            get
            {
                return true;
            }
        }
    }
}
