using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using System.Drawing.Drawing2D;

namespace Garlario.ErrorHandling.Utils.CheckSums
{
    /// <summary>
    /// Zusammenfassungsbeschreibung für CheckSumGemini
    /// </summary>
    internal class CheckSumGemini : IChecksum
    {
        /// <summary>
        /// Pfad und Name der CheckSum-Datei
        /// </summary>
        public string Filename { get { return m_fileName; } }
        private string m_fileName = string.Empty;

        /// <summary>
        /// Hilfstabelle für Crc32-Bestimmung
        /// </summary>
        private uint[] m_pdwCrc32Table = new uint[256];

        /// <summary>
        /// Konstruktor des ChecksumCheckers
        /// </summary>
        /// <param name="file">Pfad und Name der Checksum-Datei</param>
        public CheckSumGemini(string file)
        {
            InitializeTable();
            m_fileName = file;
        }

        // Hilfsroutinen ---------------------------------------------------
        /// <summary>
        /// Hilfsroutinen zum initialisieren der Hilfstabelle
        /// </summary>
        private void InitializeTable()
        {
            // This is the reflected standard CRC-32 polynomial, so the table matches the common
            // CRC-32 used by zip.
            const uint dwPolynomial = 0xEDB88320;

            this.m_pdwCrc32Table = new uint[256];
            uint dwCrc;

            for (uint i = 0; i < 256; i++)
            {
                dwCrc = (i);
                for (int j = 8; j > 0; j--)
                {
                    if ((dwCrc & 1) != 0)
                    {
                        dwCrc = (dwCrc >> 1) ^ dwPolynomial;
                    }
                    else
                    {
                        dwCrc >>= 1;
                    }
                }
                m_pdwCrc32Table[i] = dwCrc;
            }
        }


        /// <summary>
        /// Checksummen-Berechner
        /// </summary>
        /// <param name="b">Zeichen oder Byte, von dem die Checksumme berechnet werden soll</param>
        /// <param name="dwCrc32">Checksumme vom vorangegangenen Zeichen oder 0xFFFFFFFF am Anfang</param>
        private void CalcCrc32(byte b, ref uint dwCrc32)
        {
            // This is a table-driven step: the low byte of the CRC is combined with the input byte
            // to pick the table entry.
            dwCrc32 = ((dwCrc32) >> 8) ^ m_pdwCrc32Table[(b) ^ ((dwCrc32) & 0x000000FF)];
        }

        /// <summary>
        /// Berechnet die Checksumme fuer den Uebergebenen String
        /// </summary>
        /// <param name="szString">Uebergebener String</param>
        /// <param name="dwCrc32">Checksumme</param>
        private void StringChecksum(string szString, ref uint dwCrc32)
        {
            byte[] buffer = Encoding.Default.GetBytes(szString);
            for (int i = 0; i < buffer.Length; i++)
                CalcCrc32(buffer[i], ref dwCrc32);
        }

        /// <summary>
        /// Checksummenberechner für Buffer-Inhalt
        /// </summary>
        /// <param name="pBuffer">Zeiger auf den Puffer</param>
        /// <param name="dwCrc">Checksumme des vorangegangenen Bytes</param>
        /// <param name="bTextMode">Wenn TRUE wird vor jedem LF-Zeichen ein CR-Zeichen in die Berechnung mitaufgenommen.</param>
        private void BufferChecksum(byte[] pBuffer, ref uint dwCrc, bool bTextMode)
        {
            for (int i = 0; i < pBuffer.Length; i++)
            {
                // In text mode a CR is counted before each LF, so a file with LF line ends gives
                // the same CRC as one with CRLF.
                if (bTextMode && pBuffer[i] == '\n')
                    CalcCrc32((byte)'\r', ref dwCrc);
                CalcCrc32(pBuffer[i], ref dwCrc);
            }
        }

        /// <summary>
        /// Berechnet die Checksumme einer Datei
        /// </summary>
        /// <param name="szFilename">Dateiname</param>
        /// <param name="dwCrc32">Referenz auf Checksumme</param>
        /// <param name="lStart">Position, von der aus die Berechung der Checksumme erfolgen soll</param>
        /// <returns>true bei Erfolg, sonst false.</returns>
        /// <remarks>siehe auch <see cref="BufferChecksum"/></remarks>
        private bool FileChecksum(string szFilename, ref uint dwCrc32, long lStart)
        {
            System.IO.FileStream stFile = null;
            try
            {
                stFile = new FileStream(szFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return (FileChecksum(stFile, ref dwCrc32, lStart));
            }
            catch
            {
                return false;
            }
            finally
            {
                if (stFile != null)
                    stFile.Close();
            }
        }

        /// <summary>
        /// Berechnet die Checksumme einer Datei
        /// </summary>
        /// <param name="stFile">Datei-Stream</param>
        /// <param name="dwCrc32">Referenz auf Checksumme</param>
        /// <param name="lStart">Position, von der aus die Berechung der Checksumme erfolgen soll</param>
        /// <returns>true bei Erfolg, sonst false</returns>
        /// <remarks>siehe auch <see cref="BufferChecksum"/></remarks>
        private bool FileChecksum(System.IO.FileStream stFile, ref uint dwCrc32, long lStart)
        {
            bool bRet = false;
            // The CRC always starts at 0xFFFFFFFF no matter what the caller passes in. No final
            // XOR is applied, so the value is not the standard CRC-32 result.
            dwCrc32 = 0xFFFFFFFF;

            System.IO.BinaryReader brFile = null;
            try
            {
                stFile.Seek(lStart, SeekOrigin.Begin);
                brFile = new BinaryReader(stFile, System.Text.Encoding.Default);
                byte[] pBuffer = brFile.ReadBytes(1024);

                while (pBuffer.Length > 0)
                {
                    BufferChecksum(pBuffer, ref dwCrc32, false);
                    // A short block means end of file, which saves one more read call.
                    if (pBuffer.Length < 1024) break;
                    pBuffer = brFile.ReadBytes(1024);
                }

                bRet = true;
            }
            finally
            {
                if (brFile != null)
                    brFile.Close();
            }
            return (bRet);
        }

        /// <summary>
        /// Berechnet die Checksumme eines Strings
        /// </summary>
        /// <param name="sBuffer">String</param>
        /// <param name="dwCrc32">Checksumme</param>
        /// <param name="lStart">Position im String, an der die Checksumme berechnet werden soll</param>
        /// <returns>true bei Erfolg, sonst false</returns>
        private bool StringChecksum(string sBuffer, out uint dwCrc32, long lStart)
        {
            dwCrc32 = 0xFFFFFFFF;
            byte[] buffer = System.Text.Encoding.Default.GetBytes(sBuffer);
            if (buffer.Length > 0)
            {
                BufferChecksum(buffer, ref dwCrc32, false);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Berechnet die Checksumme und schreibt sie in die Datei
        /// </summary>
        /// <returns>Bei Erfolg wird true zurückgeliefert, sonst false</returns>
        public bool PatchFile()
        {
            // The CRC covers the file from offset 10 on. That skips the 8 hex digits and the CRLF
            // at the start of the file, so writing the header does not change the checksum.
            string strCrc = ToString();

            bool bRet = false;
            StreamReader srFile = null;
            try
            {
                // An existing 8-digit header followed by CRLF is overwritten in place; otherwise a
                // new header line is added in front.
                Regex r = new Regex("^[0-9A-F]{8}\r\n", RegexOptions.Compiled | RegexOptions.Singleline);
                srFile = new StreamReader(m_fileName, System.Text.Encoding.Default);
                string strContents = srFile.ReadToEnd();
                srFile.Close();
                string strWrite;
                if (r.IsMatch(strContents))
                    strWrite = strCrc + strContents.Substring(strCrc.Length);
                else
                {
                    uint nCrc;
                    StringChecksum(strContents, out nCrc, 0);
                    strWrite = string.Format("{0:X8}", nCrc) + "\r\n" + strContents;
                }

                File.WriteAllBytes(m_fileName, System.Text.Encoding.Default.GetBytes(strWrite));
                bRet = true;
            }
            finally
            {
                if (srFile != null)
                    srFile.Close();
            }
            return (bRet);
        }

        /// <summary>
        /// Generiert eine Checksummen-Test-Datei 
        /// </summary>
        /// <param name="sDebugName">Name der zu schreibenden Datei</param>
        /// <returns>Bei Erfolg wird true zurückgeliefert, sonst false</returns>
        public bool DebugFile(string sDebugName)
        {
            StreamWriter swFile = null;
            StreamReader srFile = null;
            try
            {
                srFile = new StreamReader(m_fileName, System.Text.Encoding.Default, true);
                swFile = new StreamWriter(sDebugName, false, System.Text.Encoding.Default);
                StringBuilder sTotal = new StringBuilder();
                uint nCRC;
                int nLineNo = 1;
                while (srFile.Peek() > -1)
                {
                    string str = srFile.ReadLine();
                    // The first line is the stored checksum, so it is left out. Each output line
                    // shows the CRC of all lines read so far, which helps find where a change
                    // begins.
                    if (nLineNo > 1)
                    {
                        sTotal.Append(str + "\r\n");
                        StringChecksum(sTotal.ToString(), out nCRC, 0);
                        swFile.WriteLine("{0:000} [{1:X8}] {2}", nLineNo, nCRC, str);
                    }
                    nLineNo++;
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (srFile != null)
                    srFile.Close();
                if (swFile != null)
                    swFile.Close();
            }
        }

        /// <summary>
        /// Prüft, ob die Checksumme korrekt ist
        /// </summary>
        /// <returns>true, wenn korrekt, sonst false.</returns>
        public bool CheckSumOk()
        {
            StreamReader srFileCheck = null;
            try
            {
                srFileCheck = new StreamReader(m_fileName, System.Text.Encoding.Default, true);
                string sCheckSum = srFileCheck.ReadLine();
                srFileCheck.Close();
                srFileCheck = null;
                // This compares the first line with the CRC computed from offset 10. Unreadable
                // files count as not ok.
                return (string.Compare(sCheckSum, ToString()) == 0);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (srFileCheck != null)
                    srFileCheck.Close();
            }
        }

        // Overrides ********************************************************
        /// <summary>
        /// dreht den Wert der Checksumme in einen hexadezimalen C-String
        /// </summary>
        /// <returns>Ergebisstring</returns>
        public override string ToString()
        {
            // If the file cannot be read, FileChecksum returns false and the CRC is left as
            // 0xFFFFFFFF, printed as FFFFFFFF.
            uint nCrc = uint.MaxValue;
            FileChecksum(m_fileName, ref nCrc, 10); //Ab Position 10, da an dieser Stelle in einer Datei die Hex-Zahl der Checksumme steht
            return (string.Format("{0:X8}", nCrc));
        }

    }
}
