/*
 * Carries one FACTS protocol entry over the bus: its module, macro, text, status, object, process
 * id, message key, and start and end times. These are written as direct children of the root after
 * the header, with no Payload wrapper. Times use the shared 17-digit stamp format and are parsed
 * back with that exact pattern. Only ProcessName goes into the header, since ScriptName keeps the
 * base default of false. The empty constructor gives a subscription prototype.
 */
using System;
using System.Xml;

using Garlario.MCS.Misc;

namespace Garlario.MCS.Messages.Standard.EVOware
{
    /// <summary>
    /// A FACTS protocol entry (error, warning, report) of a module, with its start and end time.
    /// </summary>
    public sealed class FactsProtocol : Message
    {
        /// <summary>
        /// Written with ToString and read with a case-sensitive Enum.Parse, so received text must
        /// match a name exactly.
        /// </summary>
        public enum T_FACTSPROTOCOL_STATUS
        {
            ERROR,
            STATUS_FAILED,
            STATUS_PROCESS_REPORT,
            STATUS_INVALID_ARGUMENT_ERROR,
            STATUS_INVALID_FORMAT_ERROR,
            STATUS_INVALID_MODULE_ERROR,
            STATUS_PROCESSING_ABORTED,
            STATUS_ROBOT_STATUS,
            STATUS_UNKNOWN_ERROR,
            STATUS_USER_QUESTION,
            STATUS_QUESTION_ANSWERED,
            STATUS_PROCESS_ERROR,
            STATUS_PROCESS_ERROR_RECOVERY,
            STATUS_END_OF_DEVICE_COMMUNICATION
        }

        /// <summary>
        /// A point in time written as "yyyyMMddHHmmssfff"; a new instance is the current time.
        /// </summary>
        public sealed class TimeLong
        {
            private readonly DateTime _time;

            /// <summary>
            /// Defaults to the current local time.
            /// </summary>
            public TimeLong() : this(DateTime.Now) { }

            public TimeLong(DateTime time)
            {
                _time = time;
            }

            public DateTime Time
            {
                get { return _time; }
            }

            /// <summary>
            /// Seventeen digits from year down to milliseconds; e.g. 14:07:09.123 ends the text
            /// with "140709123".
            /// </summary>
            public override string ToString()
            {
                return Timestamp.Make(_time);
            }

            /// <summary>
            /// ParseExact with a null provider uses the current culture and throws FormatException
            /// unless the text fits the pattern exactly.
            /// </summary>
            public static TimeLong Parse(string value)
            {
                return new TimeLong(DateTime.ParseExact(value, Timestamp.FORMAT, null));
            }
        }

        private string _module = string.Empty;
        private string _macro = string.Empty;
        private string _msg = string.Empty;
        private T_FACTSPROTOCOL_STATUS _status;
        private string _object = string.Empty;
        private string _processId = string.Empty;
        private string _msgKey = string.Empty;
        /// <summary>
        /// Both default to the moment the object was built, so a prototype or a message that is not
        /// Valid carries that time.
        /// </summary>
        private TimeLong _startTime = new TimeLong();
        private TimeLong _endTime = new TimeLong();

        public FactsProtocol() { }

        /// <summary>
        /// processName fills the base field that goes into the header; there is no script name
        /// parameter.
        /// </summary>
        public FactsProtocol(string module, string macro, string msg, T_FACTSPROTOCOL_STATUS status, string obj,
            string processName, string processId, string msgKey, TimeLong startTime, TimeLong endTime)
        {
            _module = module;
            _macro = macro;
            _msg = msg;
            _status = status;
            _object = obj;
            _processName = processName;
            _processId = processId;
            _msgKey = msgKey;
            _startTime = startTime;
            _endTime = endTime;
        }

        /// <summary>
        /// Fields are read only when Valid, and directly under the root element; a missing child
        /// makes InnerText throw.
        /// </summary>
        public FactsProtocol(string inMsg)
            : base(inMsg)
        {
            if (this.Valid)
            {
                XmlElement root = this.XmlRootElement;
                _module = root.SelectSingleNode("Module").InnerText;
                _macro = root.SelectSingleNode("Macro").InnerText;
                _msg = root.SelectSingleNode("Msg").InnerText;
                _status = (T_FACTSPROTOCOL_STATUS)Enum.Parse(typeof(T_FACTSPROTOCOL_STATUS), root.SelectSingleNode("Status").InnerText);
                _object = root.SelectSingleNode("Object").InnerText;
                _processId = root.SelectSingleNode("ProcessId").InnerText;
                _msgKey = root.SelectSingleNode("MsgKey").InnerText;
                // A malformed time throws FormatException out of the constructor; under OnMsg that
                // is caught and traced.
                _startTime = TimeLong.Parse(root.SelectSingleNode("StartTime").InnerText);
                _endTime = TimeLong.Parse(root.SelectSingleNode("EndTime").InnerText);
            }
        }

        public string Module { get { return _module; } }
        public string Macro { get { return _macro; } }
        public string Msg { get { return _msg; } }
        public T_FACTSPROTOCOL_STATUS Status { get { return _status; } }
        public string Object { get { return _object; } }
        public string ProcessId { get { return _processId; } }
        public string MsgKey { get { return _msgKey; } }
        public TimeLong StartTime { get { return _startTime; } }
        public TimeLong EndTime { get { return _endTime; } }

        protected override Message GetInstance(string inMsg)
        {
            return new FactsProtocol(inMsg);
        }

        protected override string MsgName
        {
            get { return "FactsProtocol"; }
        }

        protected override bool ProcessNameInHeaderNeeded
        {
            get { return true; }
        }

        /// <summary>
        /// Element order follows these calls; the times are written through TimeLong.ToString.
        /// </summary>
        protected override void ToXml(XmlElement dataElement)
        {
            Append(dataElement, "Module", _module);
            Append(dataElement, "Macro", _macro);
            Append(dataElement, "Msg", _msg);
            Append(dataElement, "Status", _status.ToString());
            Append(dataElement, "Object", _object);
            Append(dataElement, "ProcessId", _processId);
            Append(dataElement, "MsgKey", _msgKey);
            Append(dataElement, "StartTime", _startTime.ToString());
            Append(dataElement, "EndTime", _endTime.ToString());
        }

        private static void Append(XmlElement parent, string name, string text)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            // A null string is written as an empty element rather than being left out.
            element.InnerText = text ?? string.Empty;
            parent.AppendChild(element);
        }
    }
}
