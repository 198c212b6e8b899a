/*
 * Covers the following utility classes against temp files and Mono's temp registry: the SOE job
 * list format and its duplicate rule, the PLA checksum stamp and the SOE XML checksum. It also
 * covers schema validation, the broker that reads registry paths and the settings file, and
 * command line parsing in both styles. Each test makes its own temp folder.
 */
using System;
using System.IO;
using Garlario.Utilities.Misc;
using Garlario.Utilities.SOE;
using Garlario.Utilities.Xml;
using Microsoft.Win32;
using Xunit;

namespace Garlario.Instrument.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// Run holds one Count typed xs:int, so "3" validates and "three" does not.
        /// </summary>
        private const string Schema =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>" +
            "<xs:element name='Run'><xs:complexType><xs:sequence>" +
            "<xs:element name='Count' type='xs:int'/></xs:sequence></xs:complexType></xs:element></xs:schema>";

        [Fact]
        public void SoeJobListIsSavedInTheJobListFormat()
        {
            string dir = TestEnvironment.NewTempDirectory();
            var jobList = new JobList();
            jobList.Add(new JobListItem("PLATE1", "HIV", "Dil1", "A001", JobListPlateOrientation.WellA1AtTopLeft));
            jobList.Add(new JobListItem("PLATE1", "HCV", "Dil2", "A002", JobListPlateOrientation.WellA1AtTopRight));
            // A third item repeating the plate PLATE1 and position A001 of the first must throw.
            Assert.Throws<InvalidOperationException>(() =>
                jobList.Add(new JobListItem("PLATE1", "HBV", "Dil3", "A001", JobListPlateOrientation.WellA1AtTopLeft)));

            string file = Path.Combine(dir, "jobs.txt");
            jobList.Save(file);

            // Items appear in insertion order between Start; and a version line and End;. Each T:
            // line holds plate, position, a running number from 1, the second argument, three
            // empty fields and the third argument.
            Assert.Equal(new[] { "Start;", "V:1.1;", "T:PLATE1;A001;1;HIV;;;;Dil1;", "T:PLATE1;A002;2;HCV;;;;Dil2;", "End;" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void SoeJobListKeepsIdAndPositionApart()
        {
            var jobList = new JobList();
            // Joined as text, PLATE1 with 2 and PLATE with 12 read the same, yet both are kept, so
            // plate and position stay separate parts of the key.
            jobList.Add(new JobListItem("PLATE1", "HIV", "Dil1", "2", JobListPlateOrientation.WellA1AtTopLeft));
            jobList.Add(new JobListItem("PLATE", "HIV", "Dil1", "12", JobListPlateOrientation.WellA1AtTopLeft));
            Assert.Equal(2, jobList.Count);
        }

        [Fact]
        public void PlaChecksumStampsTheFileHeadAndFollowsTheContent()
        {
            string file = Path.Combine(TestEnvironment.NewTempDirectory(), "plate.pla");
            // The first ten characters are a placeholder the stamp replaces; the rest must come
            // back unchanged.
            File.WriteAllText(file, "0000000000\r\nH;PLATE1;\r\nW;A001;S1;\r\n");
            var checksum = new PlaChecksum();

            Assert.True(checksum.WritePlaChecksum(file));
            string stamped = File.ReadAllText(file);
            Assert.NotEqual("0000000000", stamped.Substring(0, 10));
            Assert.EndsWith("\r\nH;PLATE1;\r\nW;A001;S1;\r\n", stamped);

            // Stamping a stamped file leaves it identical, so the head is not part of what is
            // summed.
            Assert.True(checksum.WritePlaChecksum(file));
            Assert.Equal(stamped, File.ReadAllText(file));

            File.WriteAllText(file, stamped.Replace("S1", "S2"));
            // The return value is not checked here; only the changed stamp matters.
            checksum.WritePlaChecksum(file);
            Assert.NotEqual(stamped.Substring(0, 10), File.ReadAllText(file).Substring(0, 10));
        }

        [Fact]
        public void SoeXmlChecksumIsTheChecksumOfTheDataWithAPlaceholder()
        {
            string file = Path.Combine(TestEnvironment.NewTempDirectory(), "wizard.pla");
            File.WriteAllText(file, "<SOEWizardData><Plate><Name>P1</Name></Plate><CheckSumTable><CheckSum /></CheckSumTable></SOEWizardData>");

            SOEChecksum.GenerateCRCXml(file);
            var doc = new System.Xml.XmlDocument();
            doc.Load(file);
            string written = doc.SelectSingleNode("//CheckSumTable/CheckSum").InnerText;

            // The expected value is rebuilt independently: the file is read into a DataSet, the
            // checksum cell is set to DUMMY_CHECKSUM, and the checksum of that XML must equal what
            // was written.
            var data = new System.Data.DataSet("SOEWizardData");
            data.ReadXml(file);
            data.Tables["CheckSumTable"].Rows[0]["CheckSum"] = "DUMMY_CHECKSUM";
            string expected;
            Assert.True(new CheckSumFile().GetStringChecksum(data.GetXml(), out expected));
            Assert.Equal(expected, written);

            // Regenerating gives the same value, since the stored checksum is replaced by the
            // placeholder before summing.
            SOEChecksum.GenerateCRCXml(file);
            doc.Load(file);
            Assert.Equal(written, doc.SelectSingleNode("//CheckSumTable/CheckSum").InnerText);
        }

        [Fact]
        public void XmlValidatingDocAcceptsValidAndReportsInvalidFiles()
        {
            string dir = TestEnvironment.NewTempDirectory();
            File.WriteAllText(Path.Combine(dir, "Run.xsd"), Schema);
            File.WriteAllText(Path.Combine(dir, "good.xml"), "<Run><Count>3</Count></Run>");
            File.WriteAllText(Path.Combine(dir, "bad.xml"), "<Run><Count>three</Count></Run>");

            // The schema file name is resolved in the folder given as the second argument.
            var good = new XmlValidatingDoc("Run.xsd", dir);
            good.Load(Path.Combine(dir, "good.xml"));
            // strError serves as the assert message, so a failure shows the validation error.
            Assert.False(good.blError, good.strError);
            Assert.Equal("3", good.SelectSingleNodeText("Run/Count", "none"));

            var bad = new XmlValidatingDoc("Run.xsd", dir);
            bad.Load(Path.Combine(dir, "bad.xml"));
            Assert.True(bad.blError);
        }

        [Fact]
        public void EvowareBrokerReadsRegistryPathsAndEvowareXml()
        {
            string home = TestEnvironment.NewTempDirectory();
            string database = Path.Combine(home, "database");
            Directory.CreateDirectory(database);
            File.WriteAllText(Path.Combine(database, "EVOware.xml"),
                "<Settings><EVOware><Version>2.8.1</Version><CurrentUICulture>de</CurrentUICulture></EVOware></Settings>");
            // Written to HKLM in Mono's temp registry; all three paths point into the temp home.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(EvowareBroker.REGISTRY_EVOWARE))
            {
                key.SetValue("Path", home);
                key.SetValue("DataPath", database);
                key.SetValue("EVOwareData", home);
            }

            EvowareBroker broker = EvowareBroker.GetInstance();

            // Directory properties end with a separator, and the output folder is home plus
            // "output".
            Assert.Equal(home + Path.DirectorySeparatorChar, broker.EvowareHomeDirectory);
            Assert.Equal(Path.Combine(home, "output") + Path.DirectorySeparatorChar, broker.EvowareOutputDirectory);
            Assert.Equal("2.8.1", broker.GetEvowareVersionValue());
            Assert.True(broker.IsEvowareRelease2OrAbove());
            // The culture "de" from the settings file comes back as the specific culture de-DE.
            Assert.Equal("de-DE", broker.EvowareCurrentUICulture);
        }

        [Fact]
        public void CommandLineOptionParsesWindowsAndPosixStyles()
        {
            var windows = new CommandLineOption(new[] { "/user=admin", "/sim", "file.esc" }, CommandLineOption.ParseMode.Windows);
            Assert.Equal("admin", windows.RetrieveOptionArgument("user"));
            Assert.True(windows.IsOptionPresent("sim"));
            Assert.False(windows.HasOptionAnArgument("sim"));
            // A word without the leading slash is not an option.
            Assert.False(windows.IsOptionPresent("file.esc"));

            var posix = new CommandLineOption(new[] { "-u", "admin", "-b", "-h" }, CommandLineOption.ParseMode.POSIX);
            Assert.Equal("admin", posix.RetrieveOptionArgument("u"));
            Assert.True(posix.IsOptionPresent("b"));
            // In POSIX mode, -u takes the next word admin, and -b followed by another option has
            // no argument, giving an empty string.
            Assert.Equal("", posix.RetrieveOptionArgument("b"));
            Assert.True(posix.IsOptionPresent("h"));
            // RawArgs keeps all four input words, the option argument included.
            Assert.Equal(4, posix.RawArgs.Count);
        }
    }
}
