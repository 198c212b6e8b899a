/*
 * Tests for the MCS message layer, run against the live bus and against XML built in memory. One
 * test round-trips every EVOware error message kind through its XML content. Another has a client
 * question answered by the Responder partner, and a third checks filtered question buttons with an
 * automatic answer. The last checks common messages against schemas written to a temp folder.
 * Tests that replace the process-wide schema folder or validation flag restore or overwrite them
 * themselves, and the bus tests collect received messages in lists that WaitFor polls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using EVOApiErrorMsg;
using Garlario.MCS;
using Garlario.MCS.CommonMessages;
using Garlario.MCS.Messages.Standard;
using Garlario.MCS.Messages.Standard.EVOware;
using Garlario.MCS.Messages.Standard.EVOware.Error;
using Garlario.MCS.Messages.Standard.EVOware.Error.Answer;
using Garlario.MCS.Messages.Standard.EVOware.Error.Question;
using MCSLib;
using Xunit;

namespace Garlario.Instrument.Tests
{
    /// <summary>The MCS interface settings are process-wide, so all bus tests are in this one class.</summary>
    public class McsTests
    {
        /// <summary>
        /// Polls the list that a subscription callback fills, 100 times at 50 ms (about five
        /// seconds), and returns its first item, or null when nothing came. It locks the list just
        /// as the callbacks do when they add.
        /// </summary>
        private static T WaitFor<T>(List<T> received) where T : class
        {
            for (int i = 0; i < 100; i++)
            {
                lock (received)
                    if (received.Count > 0)
                        return received[0];
                Thread.Sleep(50);
            }
            return null;
        }

        /// <summary>An EVOware stand-in partner: answers each question on the errors channel.</summary>
        private sealed class Responder : IReceiveMsg
        {
            private readonly MsgSrvClass _mcs = new MsgSrvClass();
            /// <summary>
            /// PartnerID from this logon is used both to subscribe and as the sender of every post.
            /// </summary>
            public readonly LogOnCookie Cookie;

            public Responder()
            {
                Cookie = _mcs.LogOn("Evoware", this);
                // The empty type filter with the errors channel name takes every message type
                // posted on that channel.
                _mcs.Subscribe(Cookie.PartnerID, "", "", MSGChannels.MsgErrorsChannel.ToString(), "", "", "", 0);
            }

            /// <summary>
            /// Parses each question as a barcode error only to read its GUID. It then posts two
            /// responses to the sender: first a decoy DLG_CANCEL with a fresh GUID, then the
            /// DLG_RETRY answer that carries question.MsgGUID, so the receiver must match on the
            /// origin GUID rather than take the first response.
            /// </summary>
            public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
            {
                var question = new XmlMsgBarcodeError(MsgValue);
                question.Parse();
                var other = new XmlMsgResponse(ErrorControlModes.RemotelyControled, ErrorResponseOption.DLG_CANCEL, Guid.NewGuid().ToString());
                var answer = new XmlMsgResponse(ErrorControlModes.RemotelyControled, ErrorResponseOption.DLG_RETRY, "barcode read", question.MsgGUID);
                foreach (XmlMsgResponse response in new[] { other, answer })
                    _mcs.PostMessage(Cookie.PartnerID, Sender, response.DocType, response.Content, MSGChannels.MsgResponseChannel.ToString(), "", null, 0, 0, 0);
            }
        }

        [Fact]
        public void EveryEvowareErrorMessageKindParsesBack()
        {
            // Every XmlMsgBase subclass in the assembly except the response type; the fixed count
            // of 23 makes a new or removed kind fail here first.
            Type[] kinds = typeof(XmlMsgBase).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(XmlMsgBase)) && t != typeof(XmlMsgResponse)).ToArray();
            Assert.Equal(23, kinds.Length);
            foreach (Type kind in kinds)
            {
                // Uses the constructor with the most parameters and fills it by position: bool
                // gets true, int gets its index plus one, anything else gets "value i". For
                // (string, int, bool) that gives "value 0", 2, true.
                ConstructorInfo full = kind.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                object[] values = full.GetParameters().Select((p, i) =>
                    p.ParameterType == typeof(bool) ? (object)true : p.ParameterType == typeof(int) ? (object)(i + 1) : "value " + i).ToArray();
                var built = (XmlMsgBase)full.Invoke(values);

                // Rebuilds the kind from the built message's Content through its one-argument
                // constructor; the properties are only filled once Parse runs.
                var parsed = (XmlMsgBase)Activator.CreateInstance(kind, built.Content);
                parsed.Parse();

                Assert.Equal(built.MsgGUID, parsed.MsgGUID);
                // Only properties declared on the kind itself are compared, with object.Equals so
                // boxed values compare by value; the assertion text names the property that
                // differs.
                foreach (PropertyInfo property in kind.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanRead))
                    Assert.True(Equals(property.GetValue(built), property.GetValue(parsed)), kind.Name + "." + property.Name);
            }
        }

        [Fact]
        public void McsServerPostsAndWaitForResultReturnsTheAnswerWithTheSameId()
        {
            var responder = new Responder();
            var client = new CMcsSvr("ErrorClient");
            LogOnCookie cookie = client.Connect("ErrorClient", null);
            // Subscribing to the response channel is what lets this client see the Responder's
            // answers.
            client.Subscribe(cookie.PartnerID, MSGChannels.MsgResponseChannel);

            var question = new XmlMsgBarcodeError("No barcode", "Retry", "Enter", "Help", "Overwrite", "Cancel");
            // The assertions below show that the matching answer is returned and the decoy
            // DLG_CANCEL posted before it is passed over.
            XmlMsgResponse response = client.WaitForResult(cookie.PartnerID, question, "Evoware", 0);

            Assert.Equal(question.MsgGUID, response.OriginMsgGUID);
            Assert.Equal(ErrorResponseOption.DLG_RETRY, response.errorOption);
            Assert.Equal("barcode read", response.ResponseInformation);
            Assert.Equal(MsgErrorType.None, response.MsgError);
            client.Disconnect(cookie);
        }

        [Fact]
        public void QuestionFromTheBusShowsTextAndFilteredButtonsAndAnswersWithAResponse()
        {
            // The schema accepts any children, so validation would let any filter through; it is
            // switched off below in any case.
            string schemas = TestEnvironment.NewTempDirectory();
            File.WriteAllText(Path.Combine(schemas, "EvowareApiMessageFilter.xsd"),
                "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='EvowareApiMessageFilter'><xs:complexType>" +
                "<xs:sequence><xs:any processContents='skip' minOccurs='0' maxOccurs='unbounded'/></xs:sequence></xs:complexType></xs:element></xs:schema>");
            // Barcode buttons are configured here, with Help hidden and Retry automatic.
            // MessageBox entries are chosen by their Code element.
            File.WriteAllText(Path.Combine(schemas, "EvowareApiMessageFilter.xml"),
                "<EvowareApiMessageFilter><Barcode>" +
                "<Cancel Visible='true' Type='Normal'/><Enter Visible='true' Type='Default'/><Help Visible='false'/>" +
                "<Overwrite Visible='true' Type='Normal'/><Retry Visible='true' Type='Automatic' AutomatedResponses='1'/>" +
                "</Barcode>" +
                "<MessageBox><Code>Lid open</Code><Buttons><Yes Visible='false'/><No Visible='true' Type='Normal'/></Buttons></MessageBox>" +
                "<MessageBox><Code>Tips empty</Code><Buttons><Yes Visible='true' Type='Normal'/><No Visible='false'/></Buttons></MessageBox>" +
                "</EvowareApiMessageFilter>");
            Interface.Instance.SchemaLocationProvider.SchemaLocation = schemas;
            Interface.Instance.SchemaLocationProvider.UseXMLValidating = false;

            var questions = new List<Barcode>();
            var responses = new List<Response>();
            // Subscribe returns a prototype that the finally block unsubscribes, so the callbacks
            // end with the test even when an assertion fails.
            Message questionPrototype = new Barcode(ErrorMessageBase.TargetReceiverDevice.EvoUi).Subscribe(m => { lock (questions) questions.Add((Barcode)m); });
            Message responsePrototype = new Response(ErrorMessageBase.TargetReceiverDevice.EvoUi).Subscribe(m => { lock (responses) responses.Add((Response)m); });
            try
            {
                // Traced through the asserts, constructor buttons Retry, Enter, Help, Overwrite,
                // Cancel come out as Cancel, Enter, Overwrite, Retry. That is the filter's order
                // without the hidden Help, and "&Retry" is shown as "Retry".
                var sent = new Barcode(new XmlMsgBarcodeError("Barcode not readable", "&Retry", "Enter", "Help", "Overwrite", "Cancel"));
                sent.Send();

                Barcode question = WaitFor(questions);
                Assert.NotNull(question);
                Assert.True(question.Valid);
                Assert.Equal(sent.MsgID, question.MsgID);
                Assert.Equal("Barcode not readable", question.DisplayString);
                QuestionMessageBase.Button[] buttons = question.Buttons;
                Assert.Equal(new[] { "Cancel", "Enter", "Overwrite", "Retry" }, buttons.Select(b => b.Label));
                // Retry is the one button with Type='Automatic', at index 3 of the filtered list.
                Assert.Same(buttons[3], question.AutomaticButton);

                // The automatic answer arrives as a Response whose option is Retry and whose
                // origin is the question's ID.
                Assert.True(question.AutomaticButton.AutomaticlyRespond(question.MsgID));
                Response response = WaitFor(responses);
                Assert.NotNull(response);
                Assert.Equal(ErrorResponseOption.Retry, response.ErrorOption);
                Assert.Equal(question.MsgID, response.OriginMsgGuid);

                // message boxes are filtered by their code
                Assert.Equal(new[] { "No" }, new MsgBox(new XmlMsgMessageBox("Yes", "No", "", "Door", "Lid open")).Buttons.Select(b => b.Label));
                // Both boxes offer Yes and No; "Lid open" keeps only No and "Tips empty" keeps
                // only Yes, following the two MessageBox entries.
                Assert.Equal(new[] { "Yes" }, new MsgBox(new XmlMsgMessageBox("Yes", "No", "", "Tips", "Tips empty")).Buttons.Select(b => b.Label));
            }
            finally
            {
                questionPrototype.Unsubscribe();
                responsePrototype.Unsubscribe();
            }
        }

        [Fact]
        public void CommonMessagesRoundTripThroughToXmlParsingAndTheBus()
        {
            string schemas = TestEnvironment.NewTempDirectory();
            // This schema requires a Header and then a Status element, with validation switched on
            // below.
            File.WriteAllText(Path.Combine(schemas, "EVOwareUIStatus.xsd"),
                "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='EVOwareUIStatus'><xs:complexType><xs:sequence>" +
                "<xs:element name='Header'><xs:complexType><xs:sequence><xs:any processContents='skip' maxOccurs='unbounded'/></xs:sequence></xs:complexType></xs:element>" +
                "<xs:element name='Status' type='xs:string'/></xs:sequence></xs:complexType></xs:element></xs:schema>");
            Interface.Instance.SchemaLocationProvider.SchemaLocation = schemas;
            Interface.Instance.SchemaLocationProvider.UseXMLValidating = true;
            try
            {
                var status = new EVOwareUIStatus(new EVOwareUIStatus("proc", "script", "RUN_RUNNING").ToXml());
                Assert.True(status.Valid);
                Assert.Equal("RUN_RUNNING", status.Status);
                // A Header followed by Other instead of Status fails validation, so Valid is
                // false.
                Assert.False(new EVOwareUIStatus("<EVOwareUIStatus><Header/><Other/></EVOwareUIStatus>").Valid);
            }
            finally
            {
                // Validation is turned back off because the setting is process-wide and the later
                // messages in this test have no schema in this folder.
                Interface.Instance.SchemaLocationProvider.UseXMLValidating = false;
            }

            // The comment's "<" and "&" come back unchanged, so ToXml escapes them and parsing
            // restores them.
            var comment = new RunnableComment(new RunnableComment("Process1", "Script1", "a < b & c").ToXml());
            Assert.True(comment.Valid);
            Assert.Equal("a < b & c", comment.Comment);
            Assert.Equal("Process1", comment.ProcessName);
            Assert.Equal("Script1", comment.ScriptName);

            Assert.Equal("Proc3", new BeginRun(new BeginRun("Proc3", "Script3").ToXml()).ProcessName);

            var start = new DateTime(2024, 5, 6, 7, 8, 9, 10);
            // The start time carries 10 milliseconds, so the equality check on StartTime shows
            // that TimeLong keeps millisecond precision.
            var facts = new FactsProtocol(new FactsProtocol("Scheduler", "", "Run started", FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_PROCESS_REPORT,
                "", "Proc3", "42", "KEY_1", new FactsProtocol.TimeLong(start), new FactsProtocol.TimeLong(start.AddMinutes(1))).ToXml());
            Assert.Equal(FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_PROCESS_REPORT, facts.Status);
            Assert.Equal("Scheduler", facts.Module);
            Assert.Equal("Run started", facts.Msg);
            Assert.Equal("42", facts.ProcessId);
            Assert.Equal(start, facts.StartTime.Time);

            // A parameterless EndRun still gets a header with this machine's name and the current
            // time.
            var endRun = new EndRun(new EndRun().ToXml());
            Assert.Equal(Environment.MachineName, endRun.Header.System);
            Assert.True((DateTime.Now - endRun.Header.Time).TotalMinutes < 1);

            var received = new List<RunnableComment>();
            Message prototype = new RunnableComment().Subscribe(m => { lock (received) received.Add((RunnableComment)m); });
            try
            {
                new RunnableComment("Process2", "Script2", "over the bus").Send();
                RunnableComment got = WaitFor(received);
                Assert.NotNull(got);
                Assert.Equal("over the bus", got.Comment);
                Assert.Equal("Script2", got.ScriptName);
                // ReceiveTime is set when the message arrives, so it falls within the last minute.
                Assert.True((DateTime.Now - got.ReceiveTime).TotalMinutes < 1);
            }
            finally
            {
                prototype.Unsubscribe();
            }
        }
    }
}
