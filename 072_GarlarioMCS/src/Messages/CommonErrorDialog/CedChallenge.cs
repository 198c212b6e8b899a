/*
 * Carries a common error dialog request over the bus, holding its level, description and sync id.
 * It is either built from values and sent, or parsed from received XML. The values sit in a
 * Payload element after the header, and ProcessName and ScriptName are written into the header.
 * The empty constructor gives a prototype to subscribe with.
 */
using System;
using System.Xml;

using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.Messages.CommonErrorDialog
{
    /// <summary>
    /// A common error dialog is waiting for a user: its level, text and the id its answer
    /// (<see cref="CedResponse"/>) carries.
    /// </summary>
    public sealed class CedChallenge : Message
    {
        /// <summary>
        /// Names are written by ToString and read back by Enum.Parse exactly as spelled here, in
        /// lower case.
        /// </summary>
        public enum CedLevel
        {
            accept,
            abort,
            fatal
        }

        public sealed class ChallengePayload
        {
            public CedLevel CedLevel;
            public string Description = string.Empty;
            public string SyncId = string.Empty;
        }

        private readonly ChallengePayload _payload = new ChallengePayload();

        /// <summary>
        /// Prototype for Subscribe; handlers get the instances that GetInstance builds from
        /// received text.
        /// </summary>
        public CedChallenge() { }

        public CedChallenge(string processName, string scriptName, CedLevel level, string description, string syncId)
        {
            // These are base fields; both header flags below are true, so they are written into
            // the header.
            _processName = processName;
            _scriptName = scriptName;
            _payload.CedLevel = level;
            _payload.Description = description;
            _payload.SyncId = syncId;
        }

        /// <summary>
        /// When the base reports the text as not Valid, the payload keeps its defaults: level
        /// accept, the enum's zero, and empty strings.
        /// </summary>
        public CedChallenge(string inMsg)
            : base(inMsg)
        {
            if (this.Valid)
            {
                XmlNode payload = this.XmlRootElement.SelectSingleNode("Payload");
                // Enum.Parse here is case sensitive, so "Abort" throws ArgumentException; under
                // OnMsg that is caught and traced.
                _payload.CedLevel = (CedLevel)Enum.Parse(typeof(CedLevel), payload.SelectSingleNode("CedLevel").InnerText);
                _payload.Description = payload.SelectSingleNode("Description").InnerText;
                _payload.SyncId = payload.SelectSingleNode("SyncId").InnerText;
            }
        }

        public ChallengePayload Payload
        {
            get { return _payload; }
        }

        /// <summary>
        /// Called through CreateReceived for each received message.
        /// </summary>
        protected override Message GetInstance(string inMsg)
        {
            return new CedChallenge(inMsg);
        }

        protected override string MsgName
        {
            get { return "CedChallenge"; }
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
        /// Writes Payload with CedLevel, Description and SyncId in that order, after the header
        /// that Message.ToXml has already appended.
        /// </summary>
        protected override void ToXml(XmlElement dataElement)
        {
            XmlElement payload = dataElement.OwnerDocument.CreateElement("Payload");
            payload.AppendChild(dataElement.OwnerDocument.CreateElement("CedLevel")).InnerText = _payload.CedLevel.ToString();
            payload.AppendChild(dataElement.OwnerDocument.CreateElement("Description")).InnerText = _payload.Description;
            payload.AppendChild(dataElement.OwnerDocument.CreateElement("SyncId")).InnerText = _payload.SyncId;
            dataElement.AppendChild(payload);
        }
    }
}
