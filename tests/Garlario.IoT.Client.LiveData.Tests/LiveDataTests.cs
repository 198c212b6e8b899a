using System;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.IoT.Client.LiveData.Core;
using Garlario.IoT.Client.LiveData.FeedHandler;
using Garlario.IoT.Client.LiveData.WcfReader;
using Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter;
using Message = Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter.Message;
using SystemState = Garlario.MAP.Contracts.Application.LiveData.SystemState;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Instrument;
using Xunit;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.LiveData.Tests
{
    public class LiveDataTests
    {
        private static readonly Type[] ClientPlugins =
        {
            typeof(LiveDataModule), typeof(MessageFeedHandler), typeof(PipeReader.PipeReader)
        };

        private static readonly Type[] ProxyPlugins =
        {
            typeof(WcfReader.Messages.IWCFLiveMessage), typeof(MAP.LiveData.Properties.DiModule)
        };

        private static LiveDataHost StartClient(RecordingIoTHub hub, string instrumentId)
        {
            var client = new LiveDataHost(ClientPlugins, r =>
            {
                r.RegisterInstance<IIoTHub>(hub);
                r.RegisterInstance<ILiveDataSettings>(new Settings { InstrumentId = instrumentId });
            });
            // As the client host starts its modules.
            Assert.Single(client.GetAll<IClientModule>());
            return client;
        }

        [Fact]
        public void LiveDataModuleSendsTheMetadataAtStart()
        {
            var hub = new RecordingIoTHub();
            using (StartClient(hub, "Lab," + Guid.NewGuid().ToString("N")))
            {
                var first = hub.Sent.First();
                Assert.Equal(MessageType.LiveData, first.Item2);
                Assert.Equal(
                    new[] { "ControlApplicationName:EVOware", "InstrumentName:Bench 3", "Webcam:http://localhost/cam" },
                    hub.Payloads.Take(3).Select(p => p.MessageType + ":" + p.Content));
            }
        }

        [Fact]
        public void SilentFeedIsPublishedAsStopped()
        {
            var hub = new RecordingIoTHub();
            using (StartClient(hub, "Lab," + Guid.NewGuid().ToString("N")))
            {
                // Nothing has ever come through the pipe, so the first heartbeat (5 s) finds it silent.
                Assert.NotNull(hub.WaitFor(p => p.MessageType == "InstrumentState" && p.Content == "Stopped", 10000));
                Assert.Single(hub.Payloads, p => p.MessageType == "InstrumentState");
            }
        }

        [Fact]
        public void WhatThePipeWriterWritesEndsOnTheHub()
        {
            var hub = new RecordingIoTHub();
            var serial = Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var proxy = new LiveDataHost(ProxyPlugins, r => { }))
            using (StartClient(hub, "Lab," + serial))
            {
                // The WCF reader marks the instrument connected once its session is open.
                ((InstrumentConnection)proxy.Get<IInstrumentConnection>()).Connect(new InstrumentId("EVO," + serial));
                var status = proxy.Get<ISystemStatusFeed>();
                var messages = proxy.Get<IMessageFeed>();
                var info = proxy.Get<IInstrumentInfoFeed>();

                var start = DateTime.Now.AddMinutes(-30);
                status.PublishSystemState(SystemState.Running);
                status.PublishRun(new RunInfo("Assay 7", start, start.AddHours(1), RunState.Running));
                status.PublishCurrentUser("operator1");
                messages.SendWarning("Tips low" + Environment.NewLine + "refill", new[] { "anna", "ben" });
                messages.SendError("Door open");
                status.SendSystemMessage("Lot 17 loaded", MAP.Contracts.Application.LiveData.MessageType.NewLot);
                info.SetInstrumentAlias("Bench 3b");
                info.SetWebcamUri(new Uri("http://localhost:8081/cam"));

                Assert.NotNull(hub.WaitFor(p => p.MessageType == "WebcamUrl"));
                var payloads = hub.Payloads;
                Assert.Contains(payloads, p => p.MessageType == "InstrumentState" && p.Content == "Running");
                var run = payloads.OfType<LiveRunInfo>().Single(p => p.MessageType == "RunName");
                Assert.Equal("Assay 7", run.Content);
                Assert.InRange(run.ProgressBarPercentage, 49, 51);
                Assert.Contains(payloads, p => p.MessageType == "RunInfo" && p.Content == "Running");
                Assert.Contains(payloads, p => p.MessageType == "LoggedInUser" && p.Content == "operator1");
                Assert.Contains(payloads, p => p.MessageType == "Custom" && p.MessageSeverity == "Warning" && p.Content == "Tips low" + Environment.NewLine + "refill");
                Assert.Contains(payloads, p => p.MessageType == "Custom" && p.MessageSeverity == "Error" && p.Content == "Door open");
                Assert.Contains(payloads, p => p.MessageType == "NewLot" && p.MessageSeverity == "Information" && p.Content == "Lot 17 loaded");
                Assert.Contains(payloads, p => p.MessageType == "InstrumentName" && p.Content == "Bench 3b");
                Assert.Contains(payloads, p => p.MessageType == "WebcamUrl" && p.Content == "http://localhost:8081/cam");
                Assert.All(hub.Sent, s => Assert.Equal(MessageType.LiveData, s.Item2));
            }
        }
        [Fact]
        public void WcfCallbacksReachTheHubThroughThePipe()
        {
            var hub = new RecordingIoTHub();
            var serial = Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var proxy = new LiveDataHost(ProxyPlugins, r => { }))
            using (StartClient(hub, serial))
            {
                var reader = proxy.Get<IFeedReader>();
                ((InstrumentConnection)proxy.Get<IInstrumentConnection>()).Connect(new InstrumentId(serial));
                // The calls the TELDARA driver makes on the session's callback channel.
                var events = (WcfReader.SystemAdapter.ISystemAdapterEventsCallback)reader;
                var start = DateTime.Now.AddMinutes(-5);
                events.PublishRun(new Run { Name = "Assay 7", StartTime = start, EndTime = start.AddMinutes(10), ActualSystemState = WcfReader.SystemAdapter.SystemState.Paused });
                events.PublishJob(new Job { Name = "Job A", StartTime = start, EndTime = start, ActualJobState = Job.JobState.Running });
                events.PublishMessage(new Message { MessageType = Message.EventType.RunStart, Severity = Message.SeverityType.Info, Content = "Run started" });
                events.PublishTELDARAMessage(new TELDARAMessage { Severity = Message.SeverityType.Comment, Content = "Check tips", RecipientUserNames = new[] { "anna" } });

                Assert.NotNull(hub.WaitFor(p => p.MessageType == "Custom" && p.MessageSeverity == "Comment" && p.Content == "Check tips"));
                var payloads = hub.Payloads;
                Assert.Contains(payloads, p => p.MessageType == "InstrumentState" && p.Content == "Paused");
                // Runs of EVOware come as jobs; a job ending at its start is given one second.
                Assert.Equal(new[] { "Job A" }, payloads.Where(p => p.MessageType == "RunName").Select(p => p.Content));
                Assert.Contains(payloads, p => p.MessageType == "RunStart" && p.MessageSeverity == "Info" && p.Content == "Run started");
            }
        }
    }
}
