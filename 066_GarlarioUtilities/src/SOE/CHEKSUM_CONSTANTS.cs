using System;

namespace Garlario.Utilities.SOE
{
    //Summary description for CHEKSUM_CONSTANTS.
    public abstract class CHEKSUM_CONSTANTS
    {   
        //constant for Check Sum table
        public const string CHECKSUM_TABLE = "CheckSumTable";

        //constant for starting position
        public const int START_POS = 10;

        //constant for CRC32_TABLE_SIZE
        public const int CRC32_TABLE_SIZE = 256;

        //maximum Buffer size
        public const int MAX_BUFFER_SIZE = 10000;

        //reflected polynomial for CRC32 (0xEDB88320)
        public const uint CRC32_POLYNOMIAL = 3988292384;

        //constant for initialization of polynomial (1111 1111 1111 1111 1111 1111 1111 1111 (32个1))
        public const uint INITIALIZE_POLYNOMIAL = 0xffffffff;

        //constant for Buffer size
        public const uint BUFFER_SIZE = 255;

        //specific Ansci charater
        public const char  NEW_LINE = '\n';
        /// <summary>
        /// As char constants these are UTF-16 code units, matching the Unicode encoding the
        /// checksum uses.
        /// </summary>
        public const char  CARRIAGE_RETURN = '\r';
        
        //format character for conversion to hexa
        public const string HEX_FORMAT = "{0:X2}";

        //Check Sum
        public const string CHECKSUM = "CheckSum";        

        /// <summary>
        /// The private constructor, together with the abstract modifier, means this class only
        /// groups constants and is never instantiated.
        /// </summary>
        private CHEKSUM_CONSTANTS()
        {
        }
    }
}
