using System;
using System.Text;

namespace Garlario.Utilities.SOE
{
    /// <summary>
    /// Summary description for CheckSumFile.
    /// </summary>
    public class CheckSumFile
    {
        //m_uintCrc32Table is a private pointer to the lookup table
        uint [] uintCrc32Table;
        //the constructor
        public CheckSumFile()
        {
            uint m_intPointer;
            const uint REFLECTED_POLY = 0xEDB88320;
            uintCrc32Table = new uint[ CHEKSUM_CONSTANTS.CRC32_TABLE_SIZE ];
            uint uintTableVal;
            //Initialise the table
            for( m_intPointer = 0; m_intPointer < CHEKSUM_CONSTANTS.CRC32_TABLE_SIZE; m_intPointer++ ) 
            {
                // The low bit of the table index is processed first, which is why the reflected
                // polynomial is used and the value shifts right.
                uintTableVal = m_intPointer;
                // Eight shift steps, one per bit of the index byte.
                for( int intWordCounter = 8; intWordCounter > 0; intWordCounter-- ) {
                    if( ( uintTableVal & 1 ) == 1 ) 
                    uintTableVal = ( uintTableVal >> 1 ) ^ REFLECTED_POLY; else
                        uintTableVal >>= 1;
                }
                // Each entry is the CRC register change for one byte value, so CalcCrc32 can
                // process a whole byte with one lookup.
                uintCrc32Table[ m_intPointer ] = uintTableVal;
            }

        }

        //~CheckSumFile()-destructor
        ~CheckSumFile()
        {
            //delete the previously created memory area
            uintCrc32Table = null;
        }

        //Private member function:calcCrc32()-Gets a byte and using a ECMA CRC-32 polynomial with lookup table 
        //to calculate CRC of file

        // uintCrc32 = CRC of the file
        // Uses the data_blk byte pointed to by the data pointer.
        //// Updates uintCrc32
        void CalcCrc32( byte bytByte, ref uint uintCrc32)
        {
            //calculate the CRC of the byte
            uintCrc32 = (uintCrc32 >> 8)^uintCrc32Table[(bytByte ^ uintCrc32) & 0xff];
        }



        //from here to end is for CheckSum of the whole string content.
  
        //Public Wrapper Function
            public bool GetStringChecksum(string inputStr, out String strChecksum)
            {
                // This array is replaced by the formatted text further down, so its length of 20
                // never limits the result.
                char[] charBuffer = new char[20];
                uint uintSum = 0x0;
                bool blnRetVal;
                strChecksum = "";
                blnRetVal = StringChecksum(inputStr, out uintSum);

                if(blnRetVal)
                {
                    // X2 sets only a minimum of two digits, so the result has no leading zeros and
                    // varies in length; 0x0000ABCD becomes "ABCD".
                    charBuffer = string.Format("{0:X2}",uintSum).ToCharArray();
                    for( int i=0; i<charBuffer.Length; i++ )
                    {
                        strChecksum += charBuffer[i]; 
                    }
                    return true;
               }

                // On failure the out string stays empty.
                return false;
            }
       
        //converts a string to an array of bytes
        public static byte[] ConvertStringToByteArray(System.String stringToConvert) 
        {
            return (new System.Text.UnicodeEncoding()).GetBytes(stringToConvert);
        }

        
        //calculates the CRC32 of the string content
        //Returns false if the lookup table is missing or
        //if an exception occurs while calculating
        private bool StringChecksum(string strFileContent, out uint uintCrc)
        {
            // The out value must be set before any early return; with a missing table the caller
            // receives 0xFFFFFFFF.
            uintCrc = 0xffffffff;
            byte[] bytBuffer = new byte[CHEKSUM_CONSTANTS.MAX_BUFFER_SIZE];
            //if the we did not initialised the global variable
            if( uintCrc32Table == null )
            {
                return false;
            }

            string.Format("{0:X2}", uintCrc);
            try
            {

                // UTF-16 little-endian gives two bytes per character, so "A" becomes 0x41 0x00,
                // and a line feed's 0x0A byte also sits next to a 0x00.
                bytBuffer= ConvertStringToByteArray(strFileContent);
                // This replaces the preallocated buffer's size, so MAX_BUFFER_SIZE places no limit
                // on the input length.
                uint uintBufCounter=System.Convert.ToUInt32(bytBuffer.Length);
                
                //Calculate the checksum 
                BufferChecksum(bytBuffer, uintBufCounter, out uintCrc, true);

                string.Format("{0:X2}", uintCrc);

            }
            catch( System.Exception )
            {
                return false;
            }
            return true;
        }

        //Calculates the buffer's CRC
        void BufferChecksum( byte[] bytBuffer, uint uintBufferSize, out uint uintCrc, bool blnTextMode )
        {
            // The register starts with all bits set and is never inverted at the end, so the value
            // returned differs from the usual finalised CRC-32; an empty buffer leaves 0xFFFFFFFF.
            uintCrc = 0xffffffff;/*初值1111 1111 1111 1111 1111 1111 1111 1111 (32个1)*/
            int intBytePtr=0;

            // The post-decrement tests the count before it drops, so zero bytes gives no
            // iterations and the unsigned count never wraps inside the loop.
            while( uintBufferSize-- > 0 ) 
            {                       
                //convert \n to \r\n
                if( blnTextMode && bytBuffer[ intBytePtr ] == 0x0A )
                    CalcCrc32( 0x0D, ref uintCrc);
                // In text mode a 0x0D is fed in front of every 0x0A byte, so text with LF endings
                // gives the same checksum as text with CRLF, though this checks single bytes, not
                // characters.
                CalcCrc32( bytBuffer[ intBytePtr++ ], ref uintCrc);
            }
        }



    }
}
