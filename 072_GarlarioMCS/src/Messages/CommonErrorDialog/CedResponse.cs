/*
 * Carries a user's answer to a common error dialog, holding the user name and the sync id of the
 * challenge it answers. The values sit in a Payload element after a header that includes
 * ProcessName and ScriptName. It is built from values to send, parsed from received XML, or
 * created empty as a subscription prototype.
 */
using System.Xml;

using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.Messages.CommonErrorDialog
{
    /// <summary>
    /// A user answered the common error dialog with the given sync id.
    /// </summary>
    public sealed class CedResponse : Message
    {
        public sealed class ResponsePayload
        {
            public string Username = string.Empty;
            public string SyncId = string.Empty;
        }

        private readonly ResponsePayload _payload = new ResponsePayload();

        /// <summary>
        /// Prototype for Subscribe; its handlers receive instances built by GetInstance.
        /// </summary>
        public CedResponse() { }

        public CedResponse(string processName, string scriptName, string username, string syncId)
        {
            _processName = processName;
            _scriptName = scriptName;
            _payload.Username = username;
            _payload.SyncId = syncId;
        }

        /// <summary>
        /// When the base reports the text as not Valid, Username and SyncId stay empty strings.
        /// </summary>
        public CedResponse(string inMsg)
            : base(inMsg)
        {
            if (this.Valid)
            {
                XmlNode payload = this.XmlRootElement.SelectSingleNode("Payload");
                // A Payload lacking one of these children makes SelectSingleNode return null, so
                // reading InnerText throws; under OnMsg that is caught and traced.
                _payload.Username = payload.SelectSingleNode("Username").InnerText;
                _payload.SyncId = payload.SelectSingleNode("SyncId").InnerText;
            }
        }

        public ResponsePayload Payload
        {
            get { return _payload; }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new CedResponse(inMsg);
        }

        protected override string MsgName
        {
            get { return "CedResponse"; }
        }

        protected override bool ProcessNameInHeaderNeeded
        {
            get { return true; }
        }

        protected override bool ScriptNameInHeaderNeeded
        {
            get { return true; }
        }

        /// <summary>
        /// Writes Payload with Username before SyncId, after the header appended by Message.ToXml.
        /// </summary>
        protected override void ToXml(XmlElement dataElement)
        {
            XmlElement payload = dataElement.OwnerDocument.CreateElement("Payload");
            payload.AppendChild(dataElement.OwnerDocument.CreateElement("Username")).InnerText = _payload.Username;
            payload.AppendChild(dataElement.OwnerDocument.CreateElement("SyncId")).InnerText = _payload.SyncId;
            dataElement.AppendChild(payload);
        }
    }
}
