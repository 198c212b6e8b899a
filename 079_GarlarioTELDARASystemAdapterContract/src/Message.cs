using System;
using System.Runtime.Serialization;
using Garlario.MCS.Contract.Message;

namespace Garlario.TELDARA.SystemAdapter
{
    /// <summary>A message of the instrument published to the subscribers of the system adapter.</summary>
    [DataContract(Namespace = Run.ContractNamespace)]
    [KnownType(typeof(TELDARAMessage))]
    public class Message
    {
        /// <summary>
        /// The contract name and namespace identify this enum on the wire, and changing either
        /// breaks existing partners.
        /// </summary>
        [DataContract(Name = "Message.SeverityType", Namespace = Run.ContractNamespace)]
        public enum SeverityType
        {
            /// <summary>
            /// Every member carries EnumMember; a value without it cannot be serialized.
            /// </summary>
            [EnumMember]
            Unknown,
            /// <summary>
            /// Sent as "Comment", so the member can be renamed but the Value cannot.
            /// </summary>
            [EnumMember(Value = "Comment")]
            Debug,
            /// <summary>
            /// Sent as "Info", so the member can be renamed but the Value cannot.
            /// </summary>
            [EnumMember(Value = "Info")]
            Information,
            [EnumMember]
            Warning,
            [EnumMember]
            Error,
        }

        [DataContract(Name = "Message.EventType", Namespace = Run.ContractNamespace)]
        public enum EventType
        {
            [EnumMember]
            Unknown,
            [EnumMember]
            Message,
            [EnumMember]
            UserInputRequired,
            [EnumMember]
            RunStart,
            [EnumMember]
            RunStop,
            [EnumMember]
            RunSuccess,
            [EnumMember]
            RunWarning,
            [EnumMember]
            ApplicationError,
            [EnumMember]
            ApplicationStopped,
            [EnumMember]
            SevereError,
            [EnumMember]
            ErrorRecovery,
        }

        [DataMember]
        public SeverityType Severity { get; set; }
        [DataMember]
        public EventType MessageType { get; set; }
        [DataMember]
        public Job RelatedJob { get; set; }
        [DataMember]
        public DateTime TimeStamp { get; set; }
        [DataMember]
        public string Content { get; set; }
    }
}

namespace Garlario.MCS.Contract.Message
{
    using Garlario.TELDARA.SystemAdapter;

    /// <summary>A notification for users of TELDARA channels (the SendNotification macro).</summary>
    [DataContract(Namespace = Run.ContractNamespace)]
    public class TELDARAMessage : Message
    {
        /// <summary>
        /// May be null when the received data has no such member.
        /// </summary>
        [DataMember]
        public string[] ChannelNames { get; set; }
        [DataMember]
        public string[] RecipientUserNames { get; set; }
    }
}
