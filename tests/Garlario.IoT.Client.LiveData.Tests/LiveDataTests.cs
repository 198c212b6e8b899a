/*
 * Tests that live data reaches the hub held by TestHost. StartClient composes the client plugins,
 * fills the connection settings and starts the single live data module. Payloads waits until a
 * matching live data item has been received and returns every live data payload in order. Some
 * tests use only the client; the others also compose a proxy container from the WCF reader and MAP
 * live data plugins, connect an instrument, and push updates through feeds or WCF callbacks. Each
 * arrives as a LiveRunInfo whose message type, severity and content are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.Common.Tests;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.IoT.Client.LiveData.Core;
using Garlario.IoT.Client.LiveData.WcfReader;
using Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter;
using Message = Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter.Message;
using SystemState = Garlario.MAP.Contracts.Application.LiveData.SystemState;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Instrument;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garlario.IoT.Client.LiveData.Tests
{
    public class LiveDataTests
    {
        /// <summary>
        /// Assembly names loaded into the client's container.
        /// </summary>
        private static readonly string[] ClientPlugins =
            { "Garlario.IoT.Client.LiveData.Core", "Garlario.IoT.Client.LiveData.FeedHandler", "Garlario.IoT.Client.LiveData.PipeReader", "Garlario.IoT.Client.LiveData.Contracts" };

        /// <summary>
        /// Assembly names for the proxy side that feeds the pipe.
        /// </summary>
        private static readonly string[] ProxyPlugins = { "Garlario.IoT.Client.LiveData.WcfReader", "Garlario.MAP.LiveData" };

        private static void StartClient(TestHost host, string instrumentId)
        {
            var client = host.CreateClient(ClientPlugins);
            // What 076's LiveDataSettings reads.
            var settings = client.Resolve<IConnectionSettingsRepository>().Data;
            // The settings are filled before the module is resolved, so it sees them at start; the
            // metadata test expects exactly these values.
            settings.SerialNumber = instrumentId;
            settings.ControllingApplication = "EVOware";
            settings.Alias = "Bench 3";
            settings.WebcamUrl = "http://localhost/cam";
            // As the client host starts its modules.
            Assert.IsType<LiveDataModule>(Assert.Single(client.ResolveAll<IClientModule>()));
        }

        /// <summary>
        /// The live data the hub stand-in received, in order, once a payload matches (at most 30 s).
        /// </summary>
        private static List<LiveRunInfo> Payloads(TestHost host, Predicate<LiveRunInfo> match)
        {
            // Keeps the messages whose MessageType is "LiveData" and flattens each one's Payload
            // array into a single list, keeping the order of arrival.
            Func<List<JObject>, List<LiveRunInfo>> liveData = sent => sent.Where(m => (string)m["MessageType"] == "LiveData").SelectMany(m => m["Payload"].ToObject<LiveRunInfo[]>()).ToList();
            // Waits until the live data of everything sent so far contains a match.
            var received = host.SentUntil(s => liveData(s).Exists(match));
            // After the connection notice, all went out as live data.
            Assert.All(received.Skip(1), m => Assert.Equal("LiveData", (string)m["MessageType"]));
            var payloads = liveData(received);
            // If the wait ended without a match, the test fails here.
            Assert.Contains(payloads, match);
            return payloads;
        }

        [Fact]
        public void LiveDataModuleSendsTheMetadataAtStart()
        {
            using (var host = new TestHost())
            {
                // A new serial per test keeps runs from seeing each other's data.
                StartClient(host, Guid.NewGuid().ToString("N"));

                // The metadata goes out first and in this order, each item built from the settings
                // StartClient set.
                Assert.Equal(
                    new[] { "ControlApplicationName:EVOware", "InstrumentName:Bench 3", "Webcam:http://localhost/cam" },
                    Payloads(host, p => p.MessageType == "Webcam").Take(3).Select(p => p.MessageType + ":" + p.Content));
            }
        }

        [Fact]
        public void SilentFeedIsPublishedAsStopped()
        {
            using (var host = new TestHost())
            {
                // The same comma-separated serial form is used as in the pipe writer test, here
                // without any proxy connected.
                StartClient(host, "Lab," + Guid.NewGuid().ToString("N"));

                // Nothing has ever come through the pipe, so the first heartbeat (5 s) finds it silent.
                var payloads = Payloads(host, p => p.MessageType == "InstrumentState");
                // Single also asserts that the state was published once within what was received.
                Assert.Equal("Stopped", Assert.Single(payloads, p => p.MessageType == "InstrumentState").Content);
            }
        }

        [Fact]
        public void WhatThePipeWriterWritesEndsOnTheHub()
        {
            // The first 12 hex digits of a new Guid.
            var serial = Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var host = new TestHost())
            {
                var proxy = host.CreateContainer(ProxyPlugins);
                // The client's id and the proxy's InstrumentId share only the part after the
                // comma, and the data is still expected to reach the hub.
                StartClient(host, "Lab," + serial);
                // The WCF reader marks the instrument connected once its session is open.
                ((InstrumentConnection)proxy.Resolve<IInstrumentConnection>()).Connect(new InstrumentId("EVO," + serial));
                var status = proxy.Resolve<ISystemStatusFeed>();
                var messages = proxy.Resolve<IMessageFeed>();
                var info = proxy.Resolve<IInstrumentInfoFeed>();

                // The run started 30 minutes ago and ends an hour after its start, so about half
                // of it has passed.
                var start = DateTime.Now.AddMinutes(-30);
                status.PublishSystemState(SystemState.Running);
                // an instrument state message is information only: the run's progress stays as it is
                status.SendSystemMessage("Instrument busy", MAP.Contracts.Application.LiveData.MessageType.InstrumentState);
                status.PublishRun(new RunInfo("Assay 7", start, start.AddHours(1), RunState.Running));
                status.PublishCurrentUser("operator1");
                // The warning keeps its line break, and the hub receives it unchanged.
                messages.SendWarning("Tips low" + Environment.NewLine + "refill", new[] { "anna", "ben" });
                messages.SendError("Door open");
                status.SendSystemMessage("Lot 17 loaded", MAP.Contracts.Application.LiveData.MessageType.NewLot);
                info.SetInstrumentAlias("Bench 3b");
                info.SetWebcamUri(new Uri("http://localhost:8081/cam"));

                // Waits for the webcam address, the last update pushed, and expects every earlier
                // update among the payloads received by then.
                var payloads = Payloads(host, p => p.MessageType == "WebcamUrl" && p.Content == "http://localhost:8081/cam");
                Assert.Contains(payloads, p => p.MessageType == "InstrumentState" && p.Content == "Running");
                // Single means the run name was sent once even though the state was also
                // published.
                var run = payloads.Single(p => p.MessageType == "RunName");
                Assert.Equal("Assay 7", run.Content);
                // 30 of 60 minutes gives about 50 percent; the range allows for the time between
                // setting start and publishing.
                Assert.InRange(run.ProgressBarPercentage, 49, 51);
                Assert.Contains(payloads, p => p.MessageType == "RunInfo" && p.Content == "Running");
                Assert.Contains(payloads, p => p.MessageType == "LoggedInUser" && p.Content == "operator1");
                Assert.Contains(payloads, p => p.MessageType == "Custom" && p.MessageSeverity == "Warning" && p.Content == "Tips low" + Environment.NewLine + "refill");
                Assert.Contains(payloads, p => p.MessageType == "Custom" && p.MessageSeverity == "Error" && p.Content == "Door open");
                Assert.Contains(payloads, p => p.MessageType == "NewLot" && p.MessageSeverity == "Information" && p.Content == "Lot 17 loaded");
                Assert.Contains(payloads, p => p.MessageType == "InstrumentName" && p.Content == "Bench 3b");
            }
        }

        [Fact]
        public void WcfCallbacksReachTheHubThroughThePipe()
        {
            var serial = Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var host = new TestHost())
            {
                var proxy = host.CreateContainer(ProxyPlugins);
                StartClient(host, serial);
                ((InstrumentConnection)proxy.Resolve<IInstrumentConnection>()).Connect(new InstrumentId(serial));
                // The calls the TELDARA driver makes on the session's callback channel.
                var events = (ISystemAdapterEventsCallback)proxy.Resolve<IFeedReader>();
                var start = DateTime.Now.AddMinutes(-5);
                // A paused run, 5 minutes into its 10, which the hub should see as the instrument
                // state Paused.
                events.PublishRun(new Run { Name = "Assay 7", StartTime = start, EndTime = start.AddMinutes(10), ActualSystemState = WcfReader.SystemAdapter.SystemState.Paused });
                events.PublishJob(new Job { Name = "Job A", StartTime = start, EndTime = start, ActualJobState = Job.JobState.Running });
                events.PublishMessage(new Message { MessageType = Message.EventType.RunStart, Severity = Message.SeverityType.Info, Content = "Run started" });
                events.PublishTELDARAMessage(new TELDARAMessage { Severity = Message.SeverityType.Comment, Content = "Check tips", RecipientUserNames = new[] { "anna" } });

                // Waits for the comment, the last callback made, before checking the earlier ones.
                var payloads = Payloads(host, p => p.MessageType == "Custom" && p.MessageSeverity == "Comment" && p.Content == "Check tips");
                Assert.Contains(payloads, p => p.MessageType == "InstrumentState" && p.Content == "Paused");
                // Runs of EVOware come as jobs; a job ending at its start is given one second.
                Assert.Equal(new[] { "Job A" }, payloads.Where(p => p.MessageType == "RunName").Select(p => p.Content));
                Assert.Contains(payloads, p => p.MessageType == "RunStart" && p.MessageSeverity == "Info" && p.Content == "Run started");
            }
        }
    }
}
