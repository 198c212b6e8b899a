/*
 * Exercises the FACTS message handling of a driver by posting XML messages through one shared
 * EVOware host and waiting for the named reply type. TestDriver stands in for a real instrument:
 * it records what it executed and answers the parameter window with predictable values. Each test
 * writes a fresh ini, patches its checksum, clears the host's received messages, then creates and
 * attaches the driver; Dispose destroys the driver again. Ask is the common round trip: clear,
 * post, wait up to ten seconds, and fail with everything that did arrive. Tests run one at a time
 * because they all share the host.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvoInstrument;
using Garlario.Utils.CheckSums;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garlario.TELDARA.Tests
{
    /// <summary>A driver as EVOware loads it, with the macro handling the tests look at.</summary>
    public class TestDriver : Instrument
    {
        /// <summary>
        /// Set only for macros that get past the throw below, so tests read it after the feedback
        /// has arrived.
        /// </summary>
        public ExecutionData LastExecution;

        public override int ExecuteMacro(FACTSMsg msg, ExecutionData exeData, int duration, string processName, int processId, string macroId)
        {
            // "Other" throws before anything is recorded, which lets a test check that later
            // messages are still answered.
            if (exeData.Macro == "Other")
                throw new InvalidOperationException("The module does not answer.");
            LastExecution = exeData;
            // Only "Mix" reports completed; any other macro that reaches here reports FB_Error.
            SendFeedback(msg, exeData.PID, exeData.Macro == "Mix" ? FBState.FB_OK_AND_COMPLETED : FBState.FB_Error);
            return 0;
        }

        public override bool OpenParameterWindow(IWin32Window parent, ref string macroName, int idx, ref string parameter, ref long duration)
        {
            // Appends ",edited" so the reply shows the handler passed back the changed parameter.
            parameter = parameter + ",edited";
            // The test expects Duration 31, so for Mix idx arrives as 1.
            duration = 30 + idx;
            return true;
        }
    }

    public class FactsHandlerTests : IDisposable
    {
        /// <summary>
        /// Must match the CallName key in the ini: the host addresses messages by it and the
        /// profile string tests expect it back.
        /// </summary>
        private const string CallName = "TESTDRV";
        private readonly string _ini;
        private readonly TestDriver _driver = new TestDriver();
        /// <summary>
        /// One static host shared by every test, so its Received list is cleared under a lock, as
        /// everywhere else here.
        /// </summary>
        private readonly global::EVOware.EvowareHost _host = TestEnvironment.Host;

        public FactsHandlerTests()
        {
            _ini = Path.Combine(TestEnvironment.NewTempDirectory(), "TestDriver.ini");
            // Two macros, plus a Parameter line giving Mix its signature and the duration 12 that
            // InitializeAndExecuteMacroReply reads back.
            File.WriteAllText(_ini, "[Module]\r\nModule=Test\r\nCallName=" + CallName + "\r\n[Macros]\r\nmacro1=Other\r\nmacro2=Mix\r\n[Parameter]\r\nMix=Mix(string a,string b);12\r\n");
            // Writes the checksum the handler checks; without it the file counts as invalid, as
            // the configuration test shows.
            new CheckSumFacts(_ini).PatchFile();
            // Drops replies left over from earlier tests before the new driver attaches.
            lock (_host.Received)
                _host.Received.Clear();
            // CreateDriver reads the ini and must come before Attach.
            _driver.CreateDriver(_ini);
            _driver.Attach();
        }

        public void Dispose()
        {
            _driver.DestroyDriver();
        }

        /// <summary>
        /// Clearing first keeps WaitFor from matching an older reply of the same type; a null
        /// result means nothing arrived within 10000 ms.
        /// </summary>
        private string Ask(string type, string content, string resultType)
        {
            lock (_host.Received)
                _host.Received.Clear();
            _host.Post(CallName, type, content);
            string result = _host.WaitFor(resultType, 10000);
            Assert.True(result != null, resultType + " missing; received: " + string.Join(" | ", _host.Received.Select(m => m.Key + " " + m.Value).ToArray()));
            return result;
        }

        [Fact]
        public void InitializeAndExecuteMacroReply()
        {
            // A successful Initialize answers Result 1 and loads the macros with the durations
            // from the Parameter section.
            Assert.Contains("<Result>1</Result>", Ask("FACTS_Initialize", "<FACTS_Initialize></FACTS_Initialize>", "FACTS_InitializeResult"));
            Assert.True(_driver.IsInitialized());
            Assert.Equal(12, _driver.GetAllMacros().GetMacro("Mix").Duration);

            lock (_host.Received)
                _host.Received.Clear();
            // The PID 64540 must come back unchanged in the module feedback.
            _host.ExecuteMacro(CallName, "Mix", "a(1),b", 64540);
            string feedback = _host.WaitFor("FACTS_ModuleFeedback", 10000);

            Assert.Contains("<PID>64540</PID>", feedback);
            Assert.Contains("<Status>" + (int)FBState.FB_OK_AND_COMPLETED + "</Status>", feedback);
            // Parameters holds the fields split at the comma, while ParameterString holds the
            // encoded form of the same text.
            Assert.Equal(new[] { "a(1)", "b" }, _driver.LastExecution.Parameters);
            Assert.Equal("a§21§3,b", _driver.LastExecution.ParameterString);
        }

        [Fact]
        public void MalformedMessageIsAnsweredAtOnce()
        {
            // The XML is cut off after the Macro tag, and the handler answers with InvalidMessage.
            Assert.Contains("<InvalidMessage>", Ask("FACTS_ModuleGetDuration", "<FACTS_ModuleGetDuration><Macro>Mix", "InvalidMessage"));
        }

        [Fact]
        public void MessagesAfterAMacroThatThrowsAreStillAnswered()
        {
            // ExecuteIt hands the driver's exception on to the message queue.
            _host.Post(CallName, "FACTS_ModuleExecuteIt", "<FACTS_ModuleExecuteIt><ExecutionString>Other()</ExecutionString><PID>7</PID><Duration>0</Duration><ProcessName></ProcessName><ProcessID>7</ProcessID><MacroID></MacroID></FACTS_ModuleExecuteIt>");
            // The ExecuteIt above is posted without waiting; a reply to this request shows the
            // queue kept running after the driver threw.
            string ask = "<FACTS_ModuleGetProfileString><Section>Module</Section><Key>CallName</Key><Default>fallback</Default></FACTS_ModuleGetProfileString>";
            Assert.Contains("<Result>" + CallName + "</Result>", Ask("FACTS_ModuleGetProfileString", ask, "FACTS_ModuleGetProfileStringResult"));
        }

        [Fact]
        public void ProfileStringIsAnsweredFromTheIniOrItsDefault()
        {
            // {0} is filled with the key to look up.
            string ask = "<FACTS_ModuleGetProfileString><Section>Module</Section><Key>{0}</Key><Default>fallback</Default></FACTS_ModuleGetProfileString>";
            Assert.Contains("<Result>" + CallName + "</Result>", Ask("FACTS_ModuleGetProfileString", string.Format(ask, "CallName"), "FACTS_ModuleGetProfileStringResult"));
            // A key absent from the ini is answered with the Default from the request.
            Assert.Contains("<Result>fallback</Result>", Ask("FACTS_ModuleGetProfileString", string.Format(ask, "Missing"), "FACTS_ModuleGetProfileStringResult"));
        }

        [Fact]
        public void ConfigurationIsReadWrittenAndGuardedByItsChecksum()
        {
            string read = Ask("FACTS_ModuleReadConfiguration", "<FACTS_ModuleReadConfiguration></FACTS_ModuleReadConfiguration>", "FACTS_ModuleReadConfigurationResult");
            Assert.Contains("macro2=Mix", read);

            // Changes Mix's duration from 12 to 20 in the current text, which still carries the
            // old checksum; Escape keeps the ini text valid inside the Content element.
            string written = File.ReadAllText(_ini).Replace("Mix=Mix(string a,string b);12", "Mix=Mix(string a,string b);20");
            Ask("FACTS_ModuleWriteConfiguration", "<FACTS_ModuleWriteConfiguration><Content>" + System.Security.SecurityElement.Escape(written) + "</Content></FACTS_ModuleWriteConfiguration>", "FACTS_ModuleWriteConfigurationResult");
            Assert.Contains(";20", File.ReadAllText(_ini));

            // The written file no longer matches its checksum: the worktable change is refused
            // and the FACTS database logs the invalid file.
            string moved = "<FACTS_CarrierHasBeenMoved><Source><Grid>1</Grid></Source><Destination><Grid>2</Grid></Destination><Macro>Mix</Macro><Parameter>x</Parameter></FACTS_CarrierHasBeenMoved>";
            // The mismatching checksum makes the handler answer Result 0 and log the ini path in
            // the FACTS database.
            string refused = Ask("FACTS_CarrierHasBeenMoved", moved, "FACTS_CarrierHasBeenMovedResult");
            Assert.Contains("<Result>0</Result>", refused);
            Assert.Contains(new FACTSDatabase.System().LogEntries, e => e.Value == _ini);

            // Patching again makes the file valid, so the parameter window is opened this time.
            new CheckSumFacts(_ini).PatchFile();
            string open = "<FACTS_ModuleOpenParamWnd><Parent>0</Parent><Macro>Mix</Macro><Parameter>x</Parameter><Duration>0</Duration></FACTS_ModuleOpenParamWnd>";
            string accepted = Ask("FACTS_ModuleOpenParamWnd", open, "FACTS_ModuleOpenParamWndResult");
            Assert.Contains("<Result>1</Result>", accepted);
            Assert.Contains("<Parameter>x,edited</Parameter>", accepted);
            Assert.Contains("<Duration>31</Duration>", accepted);
        }

        [Fact]
        public void CarrierMoveReplyEncodesTheParameterOnce()
        {
            // The parameter is already encoded; the reply must carry it unchanged, not encoded a
            // second time.
            string moved = "<FACTS_CarrierHasBeenMoved><Source><Grid>1</Grid></Source><Destination><Grid>2</Grid></Destination><Macro>Mix</Macro><Parameter>a§21§3</Parameter></FACTS_CarrierHasBeenMoved>";
            string accepted = Ask("FACTS_CarrierHasBeenMoved", moved, "FACTS_CarrierHasBeenMovedResult");
            Assert.Contains("<Result>1</Result>", accepted);
            Assert.Contains("<Parameter>a§21§3</Parameter>", accepted);
        }

        [Fact]
        public void MacroParameterDialogOpensAndJoinsTheFields()
        {
            // Four fields of different kinds; the parameter below gives one comma-separated value
            // per field, in the same order.
            ArrayList fields = new ArrayList();
            fields.Add(new OneField { FieldName = "Name", FieldLength = 10, FieldDesc = new AlphaDesc() });
            fields.Add(new OneField { FieldName = "Volume", FieldLength = 5, FieldUnit = "ul", FieldDesc = new NumericDesc { Low = 0, High = 100 } });
            ListDesc list = new ListDesc();
            list.List.Add("A");
            list.List.Add("B");
            fields.Add(new OneField { FieldName = "Plate", FieldLength = 5, FieldDesc = list });
            fields.Add(new OneField { FieldName = "Shake", FieldLength = 1, FieldDesc = new CheckDesc() });
            string parameter = "sample,25,B,1";

            using (MacroParameterDialog dialog = new MacroParameterDialog("Mix", fields, ref parameter))
            {
                dialog.Show();
                // Only text and combo boxes are read, so the check field's value "1" is not in
                // this list.
                Assert.Equal(new[] { "sample", "25", "B" }, dialog.Controls.OfType<Control>().Where(c => c is TextBox || c is ComboBox).Select(c => c.Text).ToArray());
                ((Button)dialog.AcceptButton).PerformClick();

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // Accepting without edits joins all four fields with commas again, the check field
                // included, giving back the input string.
                Assert.Equal("sample,25,B,1", dialog.GetParameter());
            }
        }
    }
}
