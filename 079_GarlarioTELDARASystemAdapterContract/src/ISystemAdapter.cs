using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Garlario.MCS.Contract.Message;

namespace Garlario.TELDARA.SystemAdapter
{
    /// <summary>
    /// Service side of the TELDARA system adapter contract that the EVOware driver hosts; the
    /// live-data reader holds the client copy. Names, actions and data contract namespaces are
    /// the wire contract both sides share.
    /// </summary>
    [ServiceContract]
    public interface ISystemAdapter
    {
        [OperationContract]
        string GetApplicationName();

        [OperationContract]
        string GetCurrentUserName();

        [OperationContract]
        Job[] GetAllJobs();

        [OperationContract]
        Message[] GetAllInfos();

        [OperationContract]
        Message[] GetAllWarnings();

        [OperationContract]
        Message[] GetAllErrors();

        [OperationContract]
        Message[] GetAllComments();

        [OperationContract]
        SystemState GetSystemState();

        [OperationContract]
        Run GetRun();

        [OperationContract]
        ReturnParameter PauseSystem();

        [OperationContract]
        ReturnParameter StopSystem();
    }

    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ISystemAdapterEventsCallback))]
    public interface ISystemAdapterEvents
    {
        [OperationContract(IsOneWay = false, IsInitiating = true)]
        void SubscribeEvents(bool needInstrumentId);

        [OperationContract(IsOneWay = false, IsTerminating = true)]
        void UnsubscribeEvents();
    }

    /// <summary>
    /// The notifications are one-way: Mono's WCF does not deliver the reply of a request-reply
    /// callback to the service (it dispatches it as a new request), so the caller would wait
    /// forever. The queries that return values stay request-reply.
    /// </summary>
    [ServiceContract]
    public interface ISystemAdapterEventsCallback
    {
        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/ISystemAdapter/PublishMessage")]
        void PublishMessage(Message newMessage);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/ISystemAdapter/PublishTELDARAMessage")]
        void PublishTELDARAMessage(TELDARAMessage newMessage);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/ISystemAdapter/PublishJob")]
        void PublishJob(Job changedJob);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/ISystemAdapter/PublishUser")]
        void PublishUser(string newUserName);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/ISystemAdapter/PublishRun")]
        void PublishRun(Run changedRun);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/ISystemAdapter/PublishInstrumentId")]
        void PublishInstrumentId(string newInstrumentId);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/ISystemAdapter/ResetMessageLists")]
        void ResetMessageAndJobLists();

        [OperationContract(IsOneWay = false, Action = "http://tempuri.org/ISystemAdapter/GetAvailableChannels")]
        List<string> GetAvailableChannels();

        [OperationContract(IsOneWay = false, Action = "http://tempuri.org/ISystemAdapter/GetRecipientNamesOfChannel")]
        List<string> GetRecipientNamesOfChannel(string p_channelName);

        [OperationContract(IsOneWay = false, Action = "http://tempuri.org/ISystemAdapter/GetDisplaySystemURIs")]
        List<string> GetDisplaySystemURIs();
    }

    /// <summary>State of the instrument; the wire names are those of the client copy.</summary>
    [DataContract(Name = "SystemState", Namespace = Run.ContractNamespace)]
    public enum SystemState
    {
        [EnumMember(Value = "NotConnected")]
        INDEFINITE,
        [EnumMember(Value = "Idle")]
        READY,
        [EnumMember(Value = "Running")]
        RUNNING,
        [EnumMember(Value = "Paused")]
        SUSPENDED,
        [EnumMember(Value = "Error")]
        ERRORSTATE,
        [EnumMember(Value = "User_Interaction_Required")]
        WAITING,
        // The driver's names for RUNNING and SUSPENDED: not members of the contract, so they go
        // on the wire under the names of the values they equal.
        Running = RUNNING,
        SUSPENDING = SUSPENDED,
    }

    [DataContract(Namespace = Run.ContractNamespace)]
    public class Run
    {
        public const string ContractNamespace = "http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter";

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public SystemState ActualSystemState { get; set; }
        [DataMember]
        public int Progress { get; set; }
        [DataMember]
        public DateTime StartTime { get; set; }
        [DataMember]
        public DateTime EndTime { get; set; }
    }

    [DataContract(Namespace = Run.ContractNamespace)]
    public class Job
    {
        /// <summary>State of a job; the wire names are those of the client copy.</summary>
        [DataContract(Name = "Job.JobState", Namespace = Run.ContractNamespace)]
        public enum JobState
        {
            [EnumMember]
            INDEFINITE,
            [EnumMember(Value = "Scheduled")]
            ENTERED,
            [EnumMember(Value = "Running")]
            STARTED,
            [EnumMember(Value = "Paused")]
            SUSPENDED,
            [EnumMember(Value = "Finished")]
            FINISHED,
            [EnumMember(Value = "Stopped")]
            ABORTED,
            // The driver's names for STARTED, ENTERED and ABORTED, on the wire as those.
            Running = STARTED,
            Idle = ENTERED,
            Stopped = ABORTED,
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public JobState ActualJobState { get; set; }
        [DataMember]
        public DateTime StartTime { get; set; }
        [DataMember]
        public DateTime EndTime { get; set; }
    }

    [DataContract(Namespace = Run.ContractNamespace)]
    public class ReturnParameter
    {
        [DataMember]
        public bool Success { get; set; }
    }
}
