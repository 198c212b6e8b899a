using System.Xml;

using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.CommonMessages
{
    /// <summary>
    /// Describes the BeginRun message: a run of the named process (and script) has started.
    /// </summary>
    public sealed class BeginRun : Message
    {
        /// <summary>
        /// Creates a message with no data, e.g. as a prototype to subscribe with.
        /// </summary>
        public BeginRun() : base() { }

        /// <summary>
        /// Creates the message for a run of the given process and script.
        /// </summary>
        public BeginRun(string processName, string scriptName)
        {
            this._processName = processName;
            this._scriptName = scriptName;
        }

        /// <summary>
        /// Initializes a new instance of the BeginRun class from a given XML message.
        /// </summary>
        public BeginRun(string inMsg)
            : base(inMsg)
        {
        }

        protected override Message GetInstance(string inMsg)
        {
            return new BeginRun(inMsg);
        }

        protected override string MsgName
        {
            get { return "BeginRun"; }
        }

        protected override void ToXml(XmlElement dataElement)
        {
        }

        protected override bool ProcessNameInHeaderNeeded
        {
            get { return true; }
        }

        protected override bool ScriptNameInHeaderNeeded
        {
            get { return true; }
        }
    }
}
