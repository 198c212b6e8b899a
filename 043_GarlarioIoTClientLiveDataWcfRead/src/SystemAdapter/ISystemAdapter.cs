using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter
{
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
        [OperationContract(IsOneWay=false, IsInitiating = true)]
        void SubscribeEvents(bool needInstrumentId);

        [OperationContract(IsOneWay = false, IsTerminating = true)]
        void UnsubscribeEvents();
    }

    // The void callbacks are one-way, as on the server side (079): Mono's WCF does not hand a callback's reply back
    // to the service, whose call then hangs.
    [ServiceContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SystemState", Namespace="http://schemas.datacontract.org/2004/07/Garlario.TELDARA.SystemAdapter")]
    public enum SystemState : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotConnected = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Idle = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Running = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Paused = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Stopped = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        User_Interaction_Required = 6,
    }
}
