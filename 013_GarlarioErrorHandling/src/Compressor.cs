using System;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// This is a helpclass to compress any given text.
    /// </summary>
    internal static class Compressor
    {
        /// <summary>
        /// Compress the given string
        /// </summary>
        /// <param name="text">string to compress</param>
        /// <returns></returns>
        public static string Compress(string text)
        {
            //Return same string on a null or an empty string
            if ((text == null) || (text == String.Empty))
            {
                // Null and empty input are returned as is, so Decompress gets the same value back.
                return text;
            }

            //Get the bytes from the current string
            byte[] bytesData = System.Text.Encoding.UTF8.GetBytes(text);
            MemoryStream ms = new MemoryStream();

            //Compress the byte[] into the memoryStream 
            using (GZipStream cs = new GZipStream(ms, CompressionMode.Compress, true))
            {
                cs.Write(bytesData, 0, bytesData.Length);
            }

            // The GZip stream is left open on ms and must be disposed first so its last block is
            // flushed before ms is read back.
            ms.Position = 0;

            byte[] compressed = new byte[ms.Length];
            
            ms.Read(compressed, 0, compressed.Length);

            // The layout is a 4-byte uncompressed length in machine byte order followed by the
            // GZip data. For 100 UTF-8 bytes the first four bytes hold 100.
            byte[] gzBuffer = new byte[compressed.Length + 4];
            
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            
            //Save the original length
            System.Buffer.BlockCopy(BitConverter.GetBytes(bytesData.Length), 0, gzBuffer, 0, 4);

            return Convert.ToBase64String(gzBuffer);
        }


        /// <summary>
        /// Decompress a string
        /// </summary>
        /// <param name="compressedText">compressed string</param>
        /// <returns></returns>
        public static string Decompress(string compressedText)
        {
            //Return same string on a null or an empty string
            if ((compressedText == null) || (compressedText == String.Empty))
            {
                return compressedText;
            }

            //Get the bytes from the current string
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            
            using (MemoryStream ms = new MemoryStream())
            {
                //Get the original length
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);

                //Put the compressed text into the memoryStream
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                // The buffer is sized from the stored length, so the prefix must match the actual
                // decompressed size or the string is cut short or padded with zero bytes.
                byte[] buffer = new byte[msgLength];

                ms.Position = 0;
                using (GZipStream ds = new GZipStream(ms, CompressionMode.Decompress))
                {                    
                    //Decompress the compressed text (in the memoryStream) into the buffer
                    int offset = 0;
                    int read;
                    // One Read call may return fewer bytes than requested, so reading repeats
                    // until the buffer is full or the stream ends.
                    while (offset < buffer.Length && (read = ds.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
