using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using EvoInstrument;
using Garlario.MCS.Contract.Message;
using Garlario.TELDARA.Global;
using Garlario.TELDARA.SystemAdapter;
using Garlario.UserManagement;
using Xunit;
using Message = Garlario.TELDARA.SystemAdapter.Message;

namespace Garlario.TELDARA.Tests
{
    /// <summary>A live-data reader subscribed to the driver's events service.</summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class Subscriber : ISystemAdapterEventsCallback
    {
        /// <summary>
        /// Holds every callback item in arrival order and is never trimmed here. It is also the
        /// lock and monitor object, so other code that touches it, such as the test constructor's
        /// Clear, must lock it too.
        /// </summary>
        public readonly List<object> Published = new List<object>();

        /// <summary>
        /// Callbacks can arrive on several threads at once (ConcurrencyMode.Multiple), so items are
        /// added under the lock, and PulseAll wakes every waiter to rescan.
        /// </summary>
        private void Add(object item)
        {
            lock (Published)
            {
                Published.Add(item);
                Monitor.PulseAll(Published);
            }
        }

        /// <summary>
        /// Returns the first item of type T that matches, including items published before the
        /// call, or null once the timeout passes. For example, a Run published earlier still
        /// satisfies a later WaitFor&lt;Run&gt; with the same predicate, which is why the test
        /// constructor clears the list.
        /// </summary>
        public T WaitFor<T>(Func<T, bool> match, int seconds = 15) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            lock (Published)
            {
                while (true)
                {
                    // The whole list is rescanned after each wake-up, because one pulse may have
                    // added an item that is not the one sought.
                    foreach (object item in Published)
                        if (item is T && match((T)item))
                            return (T)item;
                    TimeSpan left = end - DateTime.Now;
                    // Monitor.Wait releases the lock while waiting and returns false when the
                    // remaining time runs out without a pulse. The remaining time is recomputed on
                    // each loop, so repeated wake-ups cannot stretch the total wait.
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
        /// <summary>
        /// This records the string "reset", which a loosely matching WaitFor&lt;string&gt; could
        /// pick up; the fixture's predicate for the operator's name excludes it.
        /// </summary>
        public void ResetMessageAndJobLists() { Add("reset"); }
        /// <summary>
        /// These three answer the driver's queries rather than record anything.
        /// </summary>
        public List<string> GetAvailableChannels() { return new List<string> { "EMAIL", "SMS" }; }
        public List<string> GetRecipientNamesOfChannel(string p_channelName) { return new List<string>(); }
        public List<string> GetDisplaySystemURIs() { return new List<string>(); }
    }

    /// <summary>
    /// The EVOware stand-in as a user starts it, driven on its console, with a client of its
    /// driver's system adapter.
    /// </summary>
    public class EvowareProcess : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _output = new List<string>();
        private readonly ChannelFactory<ISystemAdapter> _adapterFactory = new ChannelFactory<ISystemAdapter>(new NetTcpBinding(SecurityMode.None),
            new EndpointAddress("net.tcp://localhost:8739/Garlario.TELDARA/SystemAdapter"));
        /// <summary>
        /// Reassigned on each start-up attempt, so it keeps the channel of the last attempt, the
        /// one that answered.
        /// </summary>
        public ISystemAdapter Adapter;

        /// <summary>Starts the stand-in and waits until its driver has started and answers a system state.</summary>
        public EvowareProcess(string arguments)
        {
            // Standard input and output are redirected so tests can type console commands and read
            // the replies; redirection requires UseShellExecute to be false.
            ProcessStartInfo start = new ProcessStartInfo("mono", "EVOware.exe " + arguments);
            // The relative EVOware.exe argument resolves against the test output folder.
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) =>
            {
                lock (_output)
                {
                    // e.Data is null when the stream closes, which is why WaitFor skips null
                    // lines.
                    _output.Add(e.Data);
                    Monitor.PulseAll(_output);
                }
            };
            _process.BeginOutputReadLine();
            // Polls the adapter until it reports a state other than INDEFINITE, swallowing
            // connection errors while the driver is still starting. Attempts 0 to 29 may each fail
            // with a 500 ms pause; a failure on attempt 30 fails the assertion, about 15 seconds
            // in all.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Adapter = _adapterFactory.CreateChannel();
                    if (Adapter.GetSystemState() != SystemState.INDEFINITE)
                        break;
                }
                catch (Exception)
                {
                }
                Assert.True(attempt < 30, "The driver did not start");
                Thread.Sleep(500);
            }
        }

        public void Send(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
        }

        /// <summary>Waits until the stand-in has written a line holding the text.</summary>
        public bool WaitFor(string text)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            lock (_output)
            {
                // Searches every line written so far, so text that appeared before the call also
                // counts.
                while (!_output.Exists(line => line != null && line.Contains(text)))
                {
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_output, left))
                        return false;
                }
                return true;
            }
        }

        /// <summary>A further client of the system adapter, in a session of its own.</summary>
        public ISystemAdapter NewClient()
        {
            // Each CreateChannel call gives a separate proxy, and so a separate session, over the
            // same binding and address.
            return _adapterFactory.CreateChannel();
        }

        public bool Quit()
        {
            Send("quit");
            // Waits up to 20 seconds for the process to end after the quit command. The fixture
            // ignores the result, and Dispose kills the process if it is still running.
            return _process.WaitForExit(20000);
        }

        public void Dispose()
        {
            // Aborting the factory tears down the channels it made, Adapter and any NewClient
            // proxies included, without a graceful close.
            _adapterFactory.Abort();
            if (!_process.HasExited)
                _process.Kill();
        }
    }

    /// <summary>
    /// The EVOware stand-in with the TELDARA driver and a logged-in operator, one reader
    /// subscribed to the driver's events and one client of its system adapter.
    /// </summary>
    public class DriverFixture : IDisposable
    {
        public const string Operator = "Operator1";
        public readonly EvowareProcess Evoware = new EvowareProcess("-u " + Operator);
        public readonly Subscriber Subscriber = new Subscriber();
        public readonly ISystemAdapterEvents Events;
        public ISystemAdapter Adapter { get { return Evoware.Adapter; } }

        public DriverFixture()
        {
            // The InstanceContext wraps the Subscriber, so the service's callbacks land on it.
            Events = new DuplexChannelFactory<ISystemAdapterEvents>(new InstanceContext(Subscriber), new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://localhost:8740/Garlario.TELDARA/SystemAdapterEvents")).CreateChannel();
            Events.SubscribeEvents(false);
            // The driver then asks the reader for its display addresses and publishes the operator;
            // Mono's service never gets the reply, so that ends after its one-minute timeout.
            Assert.NotNull(Subscriber.WaitFor<string>(user => user == Operator, 90));
        }

        public void Dispose()
        {
            ((ICommunicationObject)Events).Abort();
            // The events channel has already been aborted at this point, so the subscription is
            // gone before the process is asked to quit.
            Evoware.Quit();
            Evoware.Dispose();
            // Deletes the login deposit file in LoginDeposit's deposit directory once the process
            // has quit or been killed.
            File.Delete(Path.Combine(LoginDeposit.DepositDirectory, Constants.UMS_DEPOSITNAME));
        }
    }

    /// <summary>
    /// xUnit creates one DriverFixture for the whole class and a new DriverTests instance for each
    /// test, so the constructor below runs before every test against the same process.
    /// </summary>
    public class DriverTests : IClassFixture<DriverFixture>
    {
        private readonly DriverFixture _fixture;

        public DriverTests(DriverFixture fixture)
        {
            _fixture = fixture;
            // The test before may have sent "endrun" without waiting for the run to end.
            for (int wait = 0; wait < 30 && _fixture.Adapter.GetSystemState() == SystemState.RUNNING; wait++)
                Thread.Sleep(500);
            // Clears the list under the Subscriber's lock because callbacks may still be adding
            // items; afterwards each test's waits see only the events of its own run.
            lock (_fixture.Subscriber.Published)
                _fixture.Subscriber.Published.Clear();
        }

        [Fact]
        public void RunStateAndTheSchedulersJobArePublished()
        {
            // This relies on the constructor having waited out any earlier run.
            Assert.Equal(SystemState.READY, _fixture.Adapter.GetSystemState());

            _fixture.Evoware.Send("beginrun Assay");
            // Each WaitFor scans all events since the list was cleared, so these three may arrive
            // in any order.
            Assert.NotNull(_fixture.Subscriber.WaitFor<Run>(r => r.ActualSystemState == SystemState.RUNNING));
            Assert.NotNull(_fixture.Subscriber.WaitFor<Message>(m => m.MessageType == Message.EventType.RunStart && m.Content == "Run started"));
            Assert.NotNull(_fixture.Subscriber.WaitFor<Job>(j => j.Name == "Assay" && j.ActualJobState == Job.JobState.STARTED));
            Assert.Contains(_fixture.Adapter.GetAllJobs(), j => j.Name == "Assay");
            Assert.Equal(SystemState.RUNNING, _fixture.Adapter.GetSystemState());

            // After endrun, the run-success message, the finished job and the READY state must all
            // follow.
            _fixture.Evoware.Send("endrun");
            Assert.NotNull(_fixture.Subscriber.WaitFor<Message>(m => m.MessageType == Message.EventType.RunSuccess));
            Assert.NotNull(_fixture.Subscriber.WaitFor<Job>(j => j.Name == "Assay" && j.ActualJobState == Job.JobState.FINISHED));
            Assert.Equal(SystemState.READY, _fixture.Adapter.GetSystemState());
        }

        [Fact]
        public void ANewClientSeesTheRunningRun()
        {
            _fixture.Evoware.Send("beginrun Second");
            Assert.NotNull(_fixture.Subscriber.WaitFor<Run>(r => r.ActualSystemState == SystemState.RUNNING));
            try
            {
                // A proxy in a session of its own must see the run already in progress; only the
                // prefix of the run's name is checked.
                Assert.StartsWith("Run ", _fixture.Evoware.NewClient().GetRun().Name);
            }
            finally
            {
                // The finally block sends endrun even when the assertion fails, so the shared
                // process is not left mid-run for the next test.
                _fixture.Evoware.Send("endrun");
            }
        }

        [Fact]
        public void SendNotificationMacroReachesTheCurrentOperator()
        {
            Assert.Equal(DriverFixture.Operator, _fixture.Adapter.GetCurrentUserName());
            _fixture.Evoware.Send("beginrun Notify");
            // The macro parameter travels Base64-encoded on the console. The asserts below expect
            // its parts back as recipients, content, severity and channel names, with the
            // recipients being the named user followed by the logged-in operator.
            string parameter = Convert.ToBase64String(Encoding.UTF8.GetBytes("Current Operator#Alice*Run used 25 ul*Warning*EMAIL#SMS"));
            _fixture.Evoware.Send("macro SendNotification " + parameter);

            // Takes the first TELDARAMessage of any kind; the list holds none from earlier tests
            // because the constructor cleared it.
            TELDARAMessage message = _fixture.Subscriber.WaitFor<TELDARAMessage>(m => true);
            Assert.NotNull(message);
            Assert.Equal("Run used 25 ul", message.Content);
            Assert.Equal(Message.SeverityType.Warning, message.Severity);
            Assert.Equal(new[] { "Alice", DriverFixture.Operator }, message.RecipientUserNames);
            Assert.Equal(new[] { "EMAIL", "SMS" }, message.ChannelNames);
            Assert.Equal("Notify", message.RelatedJob.Name);
            Assert.True(_fixture.Evoware.WaitFor("<Status>" + (int)FBState.FB_OK_AND_COMPLETED + "</Status>"));
            _fixture.Evoware.Send("endrun");
        }

        [Fact]
        public void AnsweredQuestionReachesTheSubscriber()
        {
            _fixture.Evoware.Send("beginrun Door");
            _fixture.Evoware.Send("question Close the front door");
            // The question is found by its text, because the run's other messages share the same
            // list.
            Message question = _fixture.Subscriber.WaitFor<Message>(m => m.Content != null && m.Content.Contains("Close the front door"));
            Assert.NotNull(question);
            Assert.Equal(Message.EventType.UserInputRequired, question.MessageType);

            _fixture.Evoware.Send("answer Cancel door is closed");
            // The reply is found by its opening text, and the asserts check that it reports the
            // pressed button and carries the extra text typed after the button name.
            Message answer = _fixture.Subscriber.WaitFor<Message>(m => m.Content != null && m.Content.StartsWith("EVOware continues"));
            Assert.NotNull(answer);
            Assert.Contains("was pressed.", answer.Content);
            Assert.Contains("Additional user Input: door is closed", answer.Content);
            _fixture.Evoware.Send("endrun");
        }

        [Fact]
        public void PostedRunnableCommentReachesTheSubscriber()
        {
            _fixture.Evoware.Send("beginrun Comment");
            _fixture.Evoware.Send("post RunnableComment <RunnableComment><Comment>Plate 3 read</Comment></RunnableComment>");
            // The comment is picked out by its Debug severity, and its content must be the text of
            // the Comment element alone.
            Message comment = _fixture.Subscriber.WaitFor<Message>(m => m.Severity == Message.SeverityType.Debug);
            Assert.NotNull(comment);
            Assert.Equal("Plate 3 read", comment.Content);
            _fixture.Evoware.Send("endrun");
        }
    }
}
