using System;
using System.IO;

namespace Garlario.Utilities.SOE
{
    /// <summary>
    /// Stamps a CRC-32 of a plate definition file into the file's own first bytes; one instance
    /// builds the lookup table once and can be reused for many files.
    /// </summary>
    public sealed class PlaChecksum
    {
        private uint[] uintCrc32Table;

        /// <summary>
        /// Builds the 256-entry byte lookup table for the reflected polynomial, so each later byte
        /// costs one shift, one XOR and one table read.
        /// </summary>
        public PlaChecksum()
        {
            uint uintPolynomial = CHEKSUM_CONSTANTS.CRC32_POLYNOMIAL;
            uintCrc32Table = new uint[CHEKSUM_CONSTANTS.CRC32_TABLE_SIZE];
            uint i;

            // Calculate CRC32 Table
            for (int intIndex = 0; intIndex < CHEKSUM_CONSTANTS.CRC32_TABLE_SIZE; intIndex++)
            {
                // Calc CRC for this table index
                i = (uint)intIndex;
                // Eight rounds, one per bit of the table index byte; each round shifts right and
                // folds in the polynomial when the dropped bit was 1.
                for (int x = 8; x > 0; x--)
                {
                    // If least significant bit of i is 1
                    if ((i & 1) == 1)
                        i = (i >> 1) ^ uintPolynomial;
                    else
                        // Else just shift one bit to the right
                        i >>= 1;
                }
                // Store value
                uintCrc32Table[intIndex] = i;
            }
            
        }

        /// <summary>
        /// Returns false only when the file does not exist; a read-only file still returns true but
        /// is left unchanged.
        /// </summary>
        public bool WritePlaChecksum(string fileName)
        {
            string Checksum = string.Empty;
            // The checksum covers the file from byte offset 10 onward, so the stamp written over
            // the first bytes is not part of its own checksum.
            return GetPLAFileChecksum(fileName, out Checksum, 10);
        }

        

        /// <summary>
        /// The checksum text goes out through strChecksum even when the file is read-only and
        /// nothing is written.
        /// </summary>
        private bool GetPLAFileChecksum(string strFileName, out string strChecksum, int intstart)
        {
            char[] charChecksum = new char[20];
            uint uintChecksum = 0;
            bool blnRetVal = false;

            strChecksum = "" ;

            // Calculate checksum and reset file pointer 
            // back to start of file
            blnRetVal = PLAFileChecksum(strFileName, ref uintChecksum, intstart);
            if (blnRetVal)
            {
                // "X2" gives two to eight hex digits; the rest of the skipped bytes is filled with
                // '0', e.g. 0x1A2B3C → "1A2B3C0000", so no digit of an older stamp is left and the
                // stamp never reaches the checksummed range.
                charChecksum = String.Format("{0:X2}", uintChecksum).PadRight(intstart, '0').ToCharArray();
                FileInfo objFileInfo = new FileInfo(strFileName);
                // Read-only files keep their content; the caller still gets the checksum text and
                // true.
                if ((objFileInfo.Attributes & FileAttributes.ReadOnly) == 0)
                {
                    FileStream Fp;
                    byte[] BytesToWrite = new byte[CHEKSUM_CONSTANTS.MAX_BUFFER_SIZE];

                    // write the checksums calculated to the respective file
                    int len = charChecksum.Length;

                    // Open the file
                    Fp = System.IO.File.Open(strFileName, FileMode.Open, FileAccess.ReadWrite);
                    // The buffer is grown to the whole file length so the complete content can be
                    // written back in one call after the stamp bytes are replaced.
                    if (Fp.Length > BytesToWrite.Length)
                        BytesToWrite = new byte[Fp.Length];
                    // The whole file is read into memory first; only the leading bytes are then
                    // overwritten and everything after them is written back unchanged.
                    Fp.Read(BytesToWrite, 0, (int)Fp.Length);

                    for (int i = 0; i < len; i++)
                    {
                        // Each hex digit is stored as a single byte, which works because the hex
                        // digits are all ASCII.
                        BytesToWrite[i] = (byte)charChecksum[i];
                    }

                    // Rewind after the full read so the write starts at byte 0, where the stamp
                    // belongs.
                    Fp.Seek(0, SeekOrigin.Begin);
                    // The length written equals the original file length, so the file neither
                    // grows nor shrinks.
                    Fp.Write(BytesToWrite, 0, (int)Fp.Length);
                    Fp.Close();
                }
                strChecksum = new string(charChecksum);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns false if the table is missing or the file does not exist. The register starts at
        /// all ones and is returned as it stands after the last byte, with no final inversion.
        /// </summary>
        private bool PLAFileChecksum(string strFilename, ref uint uintCrc32, int intStart)
        {
            // This function calculates a 32-bit CRC checksum for the file
            // named 'strFilename' based on the algorithm used in the ZIP
            // file format and PNG files.


            // Start this checksum off with this value
            uintCrc32 = CHEKSUM_CONSTANTS.INITIALIZE_POLYNOMIAL;

            // Check that we got a checksum table
            if (uintCrc32Table == null)
                return false;

            // Open the file for binary read access
            if (File.Exists(strFilename))
            {
                BinaryReader Fp;
                FileStream Fstrm;
                byte[] btyBuff = new byte[CHEKSUM_CONSTANTS.MAX_BUFFER_SIZE];
                // Open the file
                Fstrm = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                // Skips the first intStart bytes, the region the stamp occupies.
                Fstrm.Seek(intStart, SeekOrigin.Begin);
                Fp = new BinaryReader(Fstrm);

                // Read the file in chunks of size CHEKSUM_CONSTANTS.MAX_BUFFER_SIZE until there is nothing more
                // to read.

                while (Fp.PeekChar() != -1)
                {
                    // The final chunk can be shorter than the buffer, so only the count actually
                    // read is passed on.
                    uint uintBytesRead = (uint)Fp.Read(btyBuff, 0, btyBuff.Length);
                    // Calculate checksum on byte buffer
                    BufferChecksum(btyBuff, (uint)uintBytesRead, ref uintCrc32, false);
                }

                // Close the file properly
                Fp.Close();
                Fstrm.Close();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// In text mode each '\n' also feeds a '\r' into the CRC first, giving the result a file
        /// with CRLF line endings would have. The file path here always passes false.
        /// </summary>
        private void BufferChecksum(byte[] bytBuffer, uint uintBufferSize, ref uint uintCrc, bool blnTextMode)
        {
            int byteCounter = 0;
            // Calculate checksum from buffer depending upon mode

                while (uintBufferSize-- > 0)
                {
                    // Check if in text mode and we have a '\n'
                    if (blnTextMode && bytBuffer[byteCounter] == CHEKSUM_CONSTANTS.NEW_LINE)
                    {
                        // Add a '\r' to checksum before the '\n'
                        CalcCrc32((byte)CHEKSUM_CONSTANTS.CARRIAGE_RETURN, ref uintCrc);
                    }
                    // Always add byte to checksum
                    CalcCrc32(bytBuffer[byteCounter++], ref uintCrc);
                }
        }

        /// <summary>
        /// Standard table-driven step: the low byte of the register XOR the input byte selects the
        /// table entry, and the register is shifted right by 8.
        /// </summary>
        private void CalcCrc32(byte bytByte, ref uint uintCrc32)
        {
            // Calculate CRC32 checksum on byte using the polynomial equation

            uintCrc32 = ((uintCrc32) >> 8) ^ uintCrc32Table[bytByte ^ ((uintCrc32) & 0xff)];

        }
        #region Constants
        /// <summary>
        /// Checksum constants. CRC32_POLYNOMIAL is the reflected form used by ZIP and PNG.
        /// </summary>
        abstract class CHEKSUM_CONSTANTS
        {
            public const int CRC32_TABLE_SIZE = 256;
            public const int MAX_BUFFER_SIZE = 100000;
            public const uint CRC32_POLYNOMIAL = 0xedb88320;
            public const uint INITIALIZE_POLYNOMIAL = 0xffffffff;
            public const uint BUFFER_SIZE = 255;
            public const char NEW_LINE = '\n';
            public const char CARRIAGE_RETURN = '\r';
        }
        #endregion
    }
}
