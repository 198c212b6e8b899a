using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using EvoInstrument;
using Garlario.MCS.CommonMessages;
using Garlario.MCS.Contract.Message;
using Garlario.MCS.Messages.Standard.EVOware.Error.Question;
using Garlario.TELDARA.SystemAdapter;
using Xunit;
using Message = Garlario.TELDARA.SystemAdapter.Message;

namespace Garlario.TELDARA.Tests
{
    /// <summary>A live-data reader subscribed to the driver's events service.</summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class Subscriber : ISystemAdapterEventsCallback
    {
        public readonly List<object> Published = new List<object>();

        private void Add(object item)
        {
            lock (Published)
            {
                Published.Add(item);
                Monitor.PulseAll(Published);
            }
        }

        public T WaitFor<T>(Func<T, bool> match) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            lock (Published)
            {
                while (true)
                {
                    foreach (object item in Published)
                        if (item is T && match((T)item))
                            return (T)item;
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(Published, left))
                        return null;
                }
            }
        }

        public void PublishMessage(Message newMessage) { Add(newMessage); }
        public void PublishTELDARAMessage(TELDARAMessage newMessage) { Add(newMessage); }
        public void PublishJob(Job changedJob) { Add(changedJob); }
        public void PublishUser(string newUserName) { Add(newUserName); }
        public void PublishRun(Run changedRun) { Add(changedRun); }
        public void PublishInstrumentId(string newInstrumentId) { Add(newInstrumentId); }
        public void ResetMessageAndJobLists() { Add("reset"); }
        public List<string> GetAvailableChannels() { return new List<string> { "EMAIL", "SMS" }; }
        public List<string> GetRecipientNamesOfChannel(string p_channelName) { return new List<string>(); }
        public List<string> GetDisplaySystemURIs() { return new List<string>(); }
    }

    /// <summary>The TELDARA driver as EVOware loads it, with one reader subscribed to it.</summary>
    public class DriverFixture : IDisposable
    {
        public readonly global::EVOware.EvowareHost Host = TestEnvironment.Host;
        public readonly Subscriber Subscriber = new Subscriber();
        public readonly IInstrument Driver;
        private readonly DuplexChannelFactory<ISystemAdapterEvents> _factory;
        public readonly ISystemAdapterEvents Events;

        public DriverFixture()
        {
            string ini = Path.Combine(TestEnvironment.NewTempDirectory(), "TELDARA.ini");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELDARA.ini"), ini);
            Driver = Host.LoadDriver(typeof(Garlario.TELDARA.EVOwareAdapter.Driver).Assembly.Location, "Garlario.TELDARA.EVOwareAdapter", ini);

            _factory = new DuplexChannelFactory<ISystemAdapterEvents>(new InstanceContext(Subscriber),
                new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://localhost:8740/Garlario.TELDARA/SystemAdapterEvents"));
            // The driver opens its services on its background thread.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Events = _factory.CreateChannel();
                    Events.SubscribeEvents(false);
                    break;
                }
                catch (Exception)
                {
                    if (attempt == 30)
                        throw;
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            ((ICommunicationObject)Events).Abort();
            Driver.DestroyDriver();
        }
    }

    public class DriverTests : IClassFixture<DriverFixture>
    {
        private readonly DriverFixture _fixture;

        public DriverTests(DriverFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SendNotificationMacroReachesTheSubscriberAsTeldaraMessage()
        {
            // (~variable~ replacement asks the EVOware pipe, whose name other test runs share; it is
            // left to the stand-in host run by hand.)
            string parameter = Convert.ToBase64String(Encoding.UTF8.GetBytes("Bob#Alice*Run used 25 ul*Warning*EMAIL#SMS"));
            _fixture.Host.ExecuteMacro("TELDARA", "SendNotification", parameter, 0);

            TELDARAMessage message = _fixture.Subscriber.WaitFor<TELDARAMessage>(m => true);
            Assert.NotNull(message);
            Assert.Equal("Run used 25 ul", message.Content);
            Assert.Equal(Message.SeverityType.Warning, message.Severity);
            Assert.Equal(new[] { "Bob", "Alice" }, message.RecipientUserNames);
            Assert.Equal(new[] { "EMAIL", "SMS" }, message.ChannelNames);
            Assert.Contains("<Status>" + (int)FBState.FB_OK_AND_COMPLETED + "</Status>", _fixture.Host.WaitFor("FACTS_ModuleFeedback", 10000));
        }

        [Fact]
        public void RunQuestionAndEndOfRunReachTheSubscriber()
        {
            new BeginRun(@"C:\Processes\Assay.esc", "Assay.esc").Send();
            Run run = _fixture.Subscriber.WaitFor<Run>(r => r.ActualSystemState == SystemState.RUNNING);
            Assert.NotNull(run);
            Assert.NotNull(_fixture.Subscriber.WaitFor<string>(s => s == "reset"));

            new DoorLock(new EVOApiErrorMsg.XmlMsgDoorLockError("Close the front door", "Switch lock", "Help", "Cancel")).Send();
            Message question = _fixture.Subscriber.WaitFor<Message>(m => m.Content != null && m.Content.Contains("Close the front door"));
            Assert.NotNull(question);
            Assert.Equal(Message.EventType.UserInputRequired, question.MessageType);

            new EndRun().Send();
            Assert.NotNull(_fixture.Subscriber.WaitFor<Message>(m => m.MessageType == Message.EventType.RunSuccess));
        }
    }
}
