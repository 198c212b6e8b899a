/*
 * Tests the error handling library against a signed XML content file kept in a temp folder. The
 * static constructor injects that folder into the library by reflection. The tests cover message
 * lookup and its refusal after an edit, the dialog with its history, and the layout of the details
 * and mail windows. They also check how message data fills the mail window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using Garlario.ErrorHandling;
using Garlario.ErrorHandling.MailHandling;
using Microsoft.Win32;
using Xunit;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxDefaultButton = Garlario.ErrorHandling.MessageBoxDefaultButton;

namespace Garlario.Instrument.Tests
{
    /// <summary>
    /// The dialog tests need a display: run them under Xvfb (xvfb-run -a dotnet test ...).
    /// </summary>
    public class ErrorHandlingTests
    {
        /// <summary>
        /// Created once when the class is initialised; every test writes its content and history
        /// files into this one folder.
        /// </summary>
        private static readonly string XmlFolder = TestEnvironment.NewTempDirectory();

        static ErrorHandlingTests()
        {
            // Overwrites the static field XML_FILE_DEFAULT_PATH of the internal Constants type, so
            // the library reads content and writes history under XmlFolder; it runs before any
            // test body touches the library.
            typeof(ErrorMessageHandler).Assembly.GetType("Garlario.ErrorHandling.Constants")
                .GetField("XML_FILE_DEFAULT_PATH").SetValue(null, XmlFolder);
        }

        /// <summary>Writes the vendor content file with one message, signed as shipped.</summary>
        private static string WriteSignedContent(string description)
        {
            var doc = new XmlDocument();
            // One MessageItem with ID E100; the description is spliced in without escaping, so it
            // must be valid XML text.
            doc.LoadXml("<MessageItems><MessageItem errorID='E100'><Description>" + description + "</Description>" +
                "<Reason>Door open</Reason><Solution>Close the door</Solution><Application>EVOware</Application><Module>Door</Module>" +
                "<icon>WARNING</icon><Modal>true</Modal><CreateDateTime>1/2/2020 10:00:00 AM</CreateDateTime></MessageItem></MessageItems>");
            using (RSA key = RSA.Create())
            {
                // An enveloped signature over the whole document (empty reference URI) with a
                // fresh RSA key, whose public part is embedded in KeyInfo so the file carries what
                // is needed to check it.
                var signed = new SignedXml(doc) { SigningKey = key };
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.KeyInfo = new KeyInfo();
                signed.KeyInfo.AddClause(new RSAKeyValue(key));
                signed.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            }
            string file = Path.Combine(XmlFolder, "Garlario.ErrorHandling.Content.xml");
            doc.Save(file);
            return file;
        }

        [Fact]
        public void SignedContentIsUsedAndAnEditedContentFileIsRefused()
        {
            string file = WriteSignedContent("Signed text");
            ErrorMessageData data = ErrorMessageData.GetInstance(file, true, "E100", null, null, null);
            Assert.Equal("Signed text", data.Description);
            Assert.Equal("Door", data.Module);

            // Editing the description breaks the signature: with the second argument true the
            // lookup gives null, with it false the edited file is still read.
            File.WriteAllText(file, File.ReadAllText(file).Replace("Signed text", "Edited text"));
            Assert.Null(ErrorMessageData.GetInstance(file, true, "E100", null, null, null));
            Assert.NotNull(ErrorMessageData.GetInstance(file, false, "E100", null, null, null));
        }

        [Fact]
        public void ShowErrorOpensTheDialogFromContentRecordsHistoryAndShowsIt()
        {
            WriteSignedContent("Door {0} is open");
            string history = Path.Combine(XmlFolder, "Garlario.ErrorHandling.History.xml");
            // Deleting any earlier history makes the E100 assertion below depend on this call
            // alone.
            File.Delete(history);

            var handler = new ErrorMessageHandler();
            string shownText = null;
            // Ticks every 300 ms on the UI thread while the modal dialog runs its message loop.
            // For the simple dialog it only reads the text box. For the history window it joins
            // subitems 1 and 2 of each row with a colon and closes the window.
            var watcher = new Timer { Interval = 300 };
            watcher.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                if (dialog is ErrorMessageSimple)
                    shownText = dialog.Controls.OfType<RichTextBox>().Single().Text; // it times out by itself
                else if (dialog != null)
                {
                    shownText = string.Join("|", ((ListView)dialog.Controls[0]).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + ":" + i.SubItems[2].Text));
                    dialog.Close();
                }
            };
            watcher.Start();
            try
            {
                // The one format argument "2" fills {0} of the signed description, giving "Door 2
                // is open"; Button2 of OKCancel is the default.
                DialogResult result = handler.ShowError("E100", "text from the caller", new object[] { "2" }, "TELDARA", "Driver",
                    "", null, "", null, 0, "", "", LinkType.NOLINK, "", "", LinkType.NOLINK, "",
                    Garlario.ErrorHandling.MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2, 1, true, true, IntPtr.Zero, false);

                Assert.Equal(DialogResult.Cancel, result); // the time out answers with the default button
                Assert.Contains("Door 2 is open", shownText);
                Assert.Contains("Close the door", shownText);
                Assert.Contains("E100", File.ReadAllText(history));

                // Returns only because the timer closes the history window after reading its rows.
                handler.ShowHistory();
                Assert.Equal("E100:Door 2 is open", shownText);
            }
            finally
            {
                watcher.Dispose();
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            // Depth first: each control is followed by all its descendants, so fields nested in
            // panels are included.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        [Fact]
        public void DetailsAndMailWindowsLayOutTheirFieldsAndButtons()
        {
            foreach (Form window in new Form[] { new ErrorMessage(Mode.Normal), new EVOwareMailWindow() })
                using (window)
                {
                    window.Show();
                    Rectangle client = window.RectangleToScreen(window.ClientRectangle);
                    // Only visible text boxes and buttons count, compared in screen coordinates
                    // with the window's client area.
                    Rectangle[] fields = AllControls(window).Where(c => (c is TextBoxBase || c is ButtonBase) && c.Visible)
                        .Select(c => c.RectangleToScreen(c.ClientRectangle)).ToArray();

                    Assert.True(fields.Length >= 5);
                    Assert.All(fields, f => Assert.True(!f.IsEmpty && client.Contains(f), f + " outside " + client));
                    // Each pair is checked once, since j starts after i: five fields give 10
                    // checks.
                    for (int i = 0; i < fields.Length; i++)
                        for (int j = i + 1; j < fields.Length; j++)
                            Assert.False(fields[i].IntersectsWith(fields[j]), fields[i] + " overlaps " + fields[j]);
                }
        }

        [Fact]
        public void MailWindowIsFilledFromTheMessageData()
        {
            // TestEnvironment points Mono's registry at a temp folder, so this HKLM value lands
            // there for this run only.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Garlario\EVOware"))
                key.SetValue("RegistrationMailAddress", "service@lab.example");
            ErrorMessageData data = ErrorMessageData.GetInstance("E7", "Timeout", null, "Pipettor", "Arm", "Slow", null, "Wait", null,
                0, "", "", "", LinkType.NOLINK, "", "", LinkType.NOLINK, "ERROR",
                Garlario.ErrorHandling.MessageBoxButtons.OK, MessageBoxDefaultButton.Button1, 0, true, true, IntPtr.Zero, false);

            using (var window = new EVOwareMailWindow())
            {
                window.PassData(data);
                TextBox[] boxes = window.Controls.Cast<Control>().SelectMany(p => p.Controls.OfType<TextBox>()).ToArray();
                Func<string, string> text = name => boxes.Single(b => b.Name == name).Text;

                Assert.Equal("service@lab.example", text("textBoxTo"));
                // The subject is built from the fourth, first and second arguments: "Pipettor",
                // "Error", "E7", then "(Timeout)".
                Assert.Equal("Pipettor Error E7 (Timeout)", text("textBoxSubject"));
                Assert.Equal(data.ToString(), text("textBoxBody"));
            }
        }
    }
}
