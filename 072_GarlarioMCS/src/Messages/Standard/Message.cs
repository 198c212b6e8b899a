using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

using Garlario.MCS.Misc;

namespace Garlario.MCS.Messages.Standard
{
    /// <summary>
    /// An XML message of the MCS bus. The root element is named after the message and holds a
    /// Header (System, Device, Time, optional ProcessName, ScriptName and MsgID) followed by the
    /// data the message class writes. Messages are built and sent, or a prototype is subscribed
    /// and receives a new instance for each message of its kind.
    /// </summary>
    public abstract class Message
    {
        public const string XMLTAG_HEADER = "Header";
        public const string XMLTAG_SYSTEM = "System";
        public const string XMLTAG_DEVICE = "Device";
        public const string XMLTAG_TIME = "Time";
        public const string XMLTAG_PROCESSNAME = "ProcessName";
        public const string XMLTAG_SCRIPTNAME = "ScriptName";
        public const string XMLTAG_MSGID = "MsgID";

        protected string _processName = string.Empty;
        protected string _scriptName = string.Empty;
        private string _msgID = string.Empty;
        private bool _valid;
        private XmlElement _xmlRootElement;
        private XmlDocument _document;
        private DateTime _receiveTime;

        protected Message()
        {
        }

        /// <summary>
        /// Parses a received message. Valid is true when the text is XML whose root element is
        /// this message and, with validation on, matches the message's schema.
        /// </summary>
        protected Message(string inMsg)
        {
            _receiveTime = DateTime.Now;
            try
            {
                _document = new XmlDocument();
                _document.LoadXml(inMsg);
                _xmlRootElement = _document.DocumentElement;
            }
            catch (XmlException)
            {
                _xmlRootElement = null;
                return;
            }

            XmlNode header = _xmlRootElement.SelectSingleNode(XMLTAG_HEADER);
            if (header != null)
            {
                _processName = InnerTextOf(header, XMLTAG_PROCESSNAME, _processName);
                _scriptName = InnerTextOf(header, XMLTAG_SCRIPTNAME, _scriptName);
                _msgID = InnerTextOf(header, XMLTAG_MSGID, _msgID);
            }

            _valid = _xmlRootElement.Name == MsgName && MatchesSchema(inMsg);
        }

        private static string InnerTextOf(XmlNode parent, string name, string defaultValue)
        {
            XmlNode node = parent.SelectSingleNode(name);
            return node == null ? defaultValue : node.InnerText;
        }

        private bool MatchesSchema(string inMsg)
        {
            SchemaLocationProvider schemas = Interface.Instance.SchemaLocationProvider;
            if (!schemas.UseXMLValidating)
                return true;

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(null, Path.Combine(schemas.SchemaLocation, SchemaName));
                using (XmlReader reader = XmlReader.Create(new StringReader(inMsg), settings))
                {
                    while (reader.Read())
                    {
                    }
                }
                return true;
            }
            catch (XmlSchemaException)
            {
                return false;
            }
            catch (XmlException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        #region Properties

        public bool Valid
        {
            get { return _valid; }
        }

        public XmlElement XmlRootElement
        {
            get { return _xmlRootElement; }
        }

        public string MsgID
        {
            get { return _msgID; }
            set { _msgID = value; }
        }

        public string ProcessName
        {
            get { return _processName; }
        }

        public string ScriptName
        {
            get { return _scriptName; }
        }

        public DateTime ReceiveTime
        {
            get { return _receiveTime; }
        }

        #endregion

        #region Overridables

        protected abstract Message GetInstance(string inMsg);

        protected abstract string MsgName { get; }

        protected abstract void ToXml(XmlElement dataElement);

        /// <summary>File name of the message's schema in the schema location.</summary>
        protected virtual string SchemaName
        {
            get { return MsgName + ".xsd"; }
        }

        protected virtual bool HeaderNeeded
        {
            get { return true; }
        }

        protected virtual bool ProcessNameInHeaderNeeded
        {
            get { return false; }
        }

        protected virtual bool ScriptNameInHeaderNeeded
        {
            get { return false; }
        }

        /// <summary>Format of the header time.</summary>
        protected virtual string GetTimeStringForHeader()
        {
            return Timestamp.FORMAT;
        }

        public virtual string MsgTypePrefix
        {
            get { return string.Empty; }
        }

        public virtual string MsgSenderGroup
        {
            get { return string.Empty; }
        }

        /// <summary>Group the message is posted to; empty for none.</summary>
        public virtual string MsgGroup
        {
            get { return string.Empty; }
        }

        /// <summary>Device the message is addressed to; empty for its subscribers only.</summary>
        public virtual string MsgReceiverDevicename
        {
            get { return string.Empty; }
        }

        public virtual bool MsgIDEnabled
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new Header element of the message being written.
        /// </summary>
        protected XmlElement GetHeader()
        {
            XmlDocument doc = _document;
            XmlElement header = doc.CreateElement(XMLTAG_HEADER);
            AppendText(header, XMLTAG_SYSTEM, Environment.MachineName);
            AppendText(header, XMLTAG_DEVICE, Interface.Instance.MyDevice.Name);
            AppendText(header, XMLTAG_TIME, DateTime.Now.ToString(GetTimeStringForHeader()));
            if (ProcessNameInHeaderNeeded)
                AppendText(header, XMLTAG_PROCESSNAME, _processName);
            if (ScriptNameInHeaderNeeded)
                AppendText(header, XMLTAG_SCRIPTNAME, _scriptName);
            if (MsgIDEnabled)
                AppendText(header, XMLTAG_MSGID, _msgID);
            return header;
        }

        private static void AppendText(XmlElement parent, string name, string text)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            element.InnerText = text ?? string.Empty;
            parent.AppendChild(element);
        }

        /// <summary>
        /// Writes the message as XML text.
        /// </summary>
        public string ToXml()
        {
            _document = new XmlDocument();
            _xmlRootElement = _document.CreateElement(MsgName);
            _document.AppendChild(_xmlRootElement);
            if (HeaderNeeded)
                _xmlRootElement.AppendChild(GetHeader());
            ToXml(_xmlRootElement);
            return _document.OuterXml;
        }

        /// <summary>
        /// Posts the message on the MCS bus.
        /// </summary>
        public void Send()
        {
            Interface.Instance.Post(MsgReceiverDevicename, MsgTypePrefix + MsgName, ToXml(), MsgGroup, MsgSenderGroup);
        }

        /// <summary>
        /// Subscribes this message kind: for each message of it received, the handler gets a new
        /// instance built from the message. Returns this prototype for Unsubscribe.
        /// </summary>
        public Message Subscribe(Action<Message> handler)
        {
            Interface.Instance.Subscribe(this, handler, MsgTypePrefix + MsgName, MsgGroup);
            return this;
        }

        public void Unsubscribe()
        {
            Interface.Instance.Unsubscribe(this);
        }

        internal Message CreateReceived(string inMsg, DateTime receiveTime)
        {
            Message message = GetInstance(inMsg);
            message._receiveTime = receiveTime;
            return message;
        }

        #endregion
    }
}
