using System;
using System.Runtime.Serialization;

namespace Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter
{
    // Client copies of the data contracts the TELDARA driver (012, namespace
    // Garlario.TELDARA.SystemAdapter) sends over the events service. The enums hold the wire name
    // of every value the driver's contract (079) sends, so each one can be read here.

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
    [KnownType(typeof(TELDARAMessage))]
    public class Message
    {
        /// <summary>
        /// The classes are matched to the sender's contract by name and namespace. Changing a Name
        /// or Namespace attribute breaks reading.
        /// </summary>
        [DataMember]
        public EventType MessageType { get; set; }

        [DataMember]
        public SeverityType Severity { get; set; }

        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// The contract name Message.EventType and the namespace have to equal the sender's, or
        /// values of this type are not recognised.
        /// </summary>
        [DataContract(Name = "Message.EventType", Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
        public enum EventType
        {
            /// <summary>
            /// Enum values travel by member name, not by number. A name the sender uses that is
            /// missing here makes reading the whole message fail, so reordering is harmless but
            /// renaming is not.
            /// </summary>
            [EnumMember] Unknown,
            [EnumMember] Message,
            [EnumMember] RunStart,
            [EnumMember] RunStop,
            [EnumMember] RunSuccess,
            [EnumMember] RunWarning,
            [EnumMember] ApplicationError,
            [EnumMember] ApplicationStopped,
            [EnumMember] SevereError,
            [EnumMember] ErrorRecovery,
            [EnumMember] UserInputRequired,
        }

        [DataContract(Name = "Message.SeverityType", Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
        public enum SeverityType
        {
            [EnumMember] Comment,
            [EnumMember] Info,
            [EnumMember] Warning,
            [EnumMember] Error,
            [EnumMember] Unknown,
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
    public class TELDARAMessage : Message
    {
        /// <summary>
        /// TELDARAMessage can arrive where a Message is declared only because of the KnownType
        /// attribute on Message.
        /// </summary>
        [DataMember]
        public string[] RecipientUserNames { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
    public class Job
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public JobState ActualJobState { get; set; }

        [DataContract(Name = "Job.JobState", Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
        public enum JobState
        {
            [EnumMember] Stopped,
            [EnumMember] Finished,
            [EnumMember] Scheduled,
            [EnumMember] Running,
            [EnumMember] Paused,
            /// <summary>
            /// The upper-case spelling is the wire name. Renaming this member stops that value from
            /// being read.
            /// </summary>
            [EnumMember] INDEFINITE,
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
    public class Run
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public SystemState ActualSystemState { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
    public class ReturnParameter
    {
    }
}
