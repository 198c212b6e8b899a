using System;
using System.IO;
using System.Xml;
using Garlario.ErrorHandling;
using Garlario.Utilities.SOE;
using Garlario.Utilities.Xml;
using Garlario.Utils.CheckSums;

namespace InstrumentLibrariesExample
{
    /// <summary>
    /// Runs instrument-side library jobs on the files given as arguments:
    /// validate &lt;file.xml&gt; &lt;schema.xsd&gt;, soe &lt;file&gt; [write], gemini &lt;file&gt; [write], history.
    /// The exit code is 1 when a file is invalid or its checksum is wrong.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        internal static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : string.Empty;
            bool write = args.Length > 2 && args[2] == "write";
            if (command == "validate" && args.Length == 3)
            {
                string schema = Path.GetFullPath(args[2]);
                var doc = new XmlValidatingDoc(Path.GetFileName(schema), Path.GetDirectoryName(schema));
                doc.Load(args[1]);
                Console.WriteLine(doc.blError ? "invalid: " + doc.strError : "valid");
                return doc.blError ? 1 : 0;
            }
            if (command == "soe" && args.Length >= 2)
            {
                // The check stamps a copy and compares it with the file.
                string stamped = write ? args[1] : Path.GetTempFileName();
                if (!write)
                    File.Copy(args[1], stamped, true);
                bool xml = File.ReadAllText(stamped).TrimStart().StartsWith("<");
                if (xml)
                    SOEChecksum.GenerateCRCXml(stamped);
                else
                    new PlaChecksum().WritePlaChecksum(stamped);
                if (write)
                {
                    Console.WriteLine("checksum written");
                    return 0;
                }
                bool ok = xml ? SoeXmlChecksum(stamped) == SoeXmlChecksum(args[1]) : File.ReadAllText(stamped) == File.ReadAllText(args[1]);
                File.Delete(stamped);
                Console.WriteLine(ok ? "checksum ok" : "checksum wrong");
                return ok ? 0 : 1;
            }
            if (command == "gemini" && args.Length >= 2)
            {
                var checksum = new CheckSumGemini(args[1]);
                if (write)
                {
                    Console.WriteLine(checksum.PatchFile() ? "checksum written" : "checksum not written");
                    return 0;
                }
                bool ok = checksum.CheckSumOk();
                Console.WriteLine(ok ? "checksum ok" : "checksum wrong");
                return ok ? 0 : 1;
            }
            if (command == "history")
            {
                new ErrorMessageHandler().ShowHistory();
                return 0;
            }
            Console.WriteLine("usage: validate <file.xml> <schema.xsd> | soe <file> [write] | gemini <file> [write] | history");
            return 2;
        }

        private static string SoeXmlChecksum(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            XmlNode node = doc.SelectSingleNode("//CheckSumTable/CheckSum");
            return node == null ? null : node.InnerText;
        }
    }
}
