using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.IO;

namespace Garlario.ErrorHandling.Utils.CheckSums
{
    /// <summary>
    /// Checksumme einer Datei, deren Pruefsumme in einer Zeile steht, die mit ":" beginnt.
    /// </summary>
    internal class CheckSumFacts : IChecksum
    {
        /// <summary>
        /// Dateiname.
        /// </summary>
        public string Filename { get { return m_fileName; } }
        private string m_fileName = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckSumFacts"/> class with the name of the file to checksum.
        /// </summary>
        /// <param name="fileName">Path to xml-file.</param>
        public CheckSumFacts(string fileName)
        {
            m_fileName = fileName;
        }

        /// <summary>
        /// Berechnet die Checksumme abhängig von letzter Checksumme und Inhalt string.
        /// </summary>
        /// <param name="line">Zu berechnende Zeile.</param>
        /// <param name="lastChecksum">Letzte Checksumme oder 0 wenn als Eingabewert für andere Datei verwendet.</param>
        /// <returns>Neue Checksumme.</returns>
        private uint GetNextChecksum(string line, uint lastChecksum)
        {
            // The checksum is a weighted sum: character values are multiplied by 1 to 10 in turn.
            // Each line then adds 1.5 times the previous line's result, with overflow wrapping in
            // uint.
            uint currentChecksum = 0;
            int charValue, lineLength, multiplier;
            lineLength = line.Length;
            multiplier = 1;
            for (int i = 0; i < lineLength; i++)
            {
                charValue = (int)line[i];
                charValue = charValue * multiplier;
                multiplier++;
                if (multiplier > 10) multiplier = 1;
                currentChecksum += (uint)charValue;
                // ReadLine removes the newline; FileChecksum and PatchFile add "\n" back, so a line
                // ends at that character, and both branches finish a line exactly once.
                if (line[i] == '\n' || i == lineLength - 1)
                {
                    // Multiplying by 1.5 goes through double, and the cast back to uint cuts off
                    // the fraction. For example, a previous value of 3 adds 4.
                    currentChecksum += (uint)(1.5 * lastChecksum); //hier das neuen Produkts behilflich machen, sowohl von den aktuellen Daten als auch die letzten Daten, gerade umgekehrt
                    lastChecksum = currentChecksum;
                    currentChecksum = 0;
                    multiplier = 1;
                }
            }
            return lastChecksum;

        }

        /// <summary>
        /// Berechnet die Eckdaten in der Datei mehrere Dateien vergleicht
        /// </summary>
        /// <param name="szFilename">Dateiname</param>
        /// <returns>Berechnete Checksumme</returns>
        private uint FileChecksum(string szFilename, out uint originalChecksum)
        {
            originalChecksum = uint.MaxValue;
            System.IO.FileStream stFile = null;
            try
            {
                stFile = new FileStream(szFilename, FileMode.Open, FileAccess.Read);
                return FileChecksum(stFile, out originalChecksum);

            }
            catch
            {
                // If the file cannot be opened, the result is 0 and originalChecksum stays at
                // MaxValue, so CheckSumOk gives false.
                return 0;
            }
            finally
            {
                if (stFile != null) stFile.Close();
            }

        }
        /// <summary>
        /// Berechnet die Eckdaten in der Datei mehrere Dateien vergleicht
        /// </summary>
        /// <param name="stFile">Dateistream</param>
        /// <returns>Berechnete Checksumme</returns>
        private uint FileChecksum(System.IO.FileStream stFile, out uint originalChecksum)
        {

            System.IO.StreamReader srFileCheck = null;
            uint checksumResult = 0;
            originalChecksum = uint.MaxValue;
            try
            {
                stFile.Seek(0, SeekOrigin.Begin);
                srFileCheck = new StreamReader(stFile, true);
                // If there is no line starting with ":", the stored value stays 0, so only a file
                // whose computed checksum is 0 would pass.
                originalChecksum = 0;

                while (srFileCheck.Peek() > -1)
                {
                    string line = srFileCheck.ReadLine();
                    // Every line starting with ":" counts as a checksum; the last one in the file
                    // wins, and all such lines are left out of the sum.
                    if (line.StartsWith(":"))
                    {
                        originalChecksum = Convert.ToUInt32(line.Substring(1));
                    }
                    else
                    {
                        checksumResult = GetNextChecksum(line + "\n", checksumResult); //übergebe der letzte CRC und nochmal alle Zeilen benötigt!
                    }
                }
            }
            finally
            {
                if (srFileCheck != null)
                    srFileCheck.Close();
            }

            return checksumResult;
        }

        /// <summary>
        /// Gibt die aktuell berechnete Checksumme der Datei zurück
        /// </summary>
        /// <returns>Berechnete Checksumme</returns>
        public override string ToString()
        {
            uint originalChecksum;
            // Printed with 12 digits and leading zeros, which matches the ":" line that PatchFile
            // writes.
            return string.Format("{0:d12}", FileChecksum(m_fileName, out originalChecksum));//aktuelle Nummer
        }

        /// <summary>
        /// Prueft anhand der beigefuegten Pruefsumme (Zeile, die mit ":" beginnt), ob eine Datei korrumpiert ist
        /// </summary>
        /// <returns>true, wenn korrekt, sonst false</returns>
        public bool CheckSumOk()
        {
            //Load original checksum number from file      
            uint originalChecksum;
            uint checksResult = FileChecksum(m_fileName, out originalChecksum); //aktuelle Nummer

            //Compare original number and calculated number
            return checksResult == originalChecksum;
        }

        /// <summary>
        /// Berechnet die Checksumme und schreibt sie in die Datei (Zeile die mit ":" startet)
        /// </summary>
        /// <returns>Bei Erfolg wird true zurückgeliefert, sonst false</returns>
        public bool PatchFile()
        {

            bool bRet = false;
            StreamReader srFile = null;
            StreamWriter swFile = null;
            StringWriter modifiedFile = new StringWriter();

            uint checksum = 0;
            uint originalChecksum = uint.MaxValue;

            try
            {
                // The file is read as UTF-8 unless it starts with a byte order mark; the encoding
                // detected this way is reused when writing.
                srFile = new StreamReader(m_fileName, new System.Text.UTF8Encoding(false), true);
                originalChecksum = uint.MaxValue;

                while (srFile.Peek() > -1)
                {
                    string line = srFile.ReadLine();

                    //Jede Zeile mit ":" ist eine bisherige Checksumme und wird nicht mitberechnet
                    if (line.StartsWith(":"))
                    {
                        originalChecksum = Convert.ToUInt32(line.Substring(1));
                    }
                    else
                    {
                        modifiedFile.WriteLine(line);

                        line = line + "\n";
                        checksum = GetNextChecksum(line, checksum); //Hier berechnet die Datei
                    }
                }

                //Restore the encoding
                System.Text.Encoding enc = srFile.CurrentEncoding;
                srFile.Close();
                srFile = null;

                swFile = new StreamWriter(m_fileName, false, enc);
                swFile.Write(modifiedFile.ToString());
                // The new checksum always goes on the last line, after the content.
                swFile.WriteLine(":{0:d12}", checksum);

                bRet = true;
            }
            finally
            {
                if (srFile != null)
                    srFile.Close();
                if (swFile != null)
                    swFile.Close();
            }
            return (bRet);
        }
    }

}
