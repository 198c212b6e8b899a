using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;


namespace Garlario.Utils.CheckSums
{

	// ###########################################################################

	/// <summary>
	/// Class that computes a checksum based on the 32 Bit CRC algorithm
	/// </summary>
	public class CheckSumGemini : IChecksum
	{

		/// <summary>
		/// Holds the filename relative to this object
		/// </summary>
		public string Filename { get {return m_fileName;} }

		/// <summary>
		/// Filename of the file which is beeing processed
		/// </summary>
		private string m_fileName=string.Empty;


		/// <summary>
		/// 32 Bit CRS Table
		/// </summary>
		private uint[] m_pdwCrc32Table= new uint[256];


		/// <summary>
		/// Standard Ctor
		/// </summary>
		public CheckSumGemini(string file)
		{
			// The table must be built before any checksum call, since every CRC step indexes into
			// it.
			InitializeTable();
			m_fileName = file;

		}// Ctor


		/// <summary>
		/// Generate the CRC-32 Table
		/// </summary>
		private void InitializeTable()
		{
			// Reflected CRC-32 polynomial; bits are processed least significant first, so the
			// shift goes right.
			uint dwPolynomial= 0xEDB88320;
			m_pdwCrc32Table = new uint[256];
			uint i,j,dwCrc;

			for (i=0;i<256;i++) 
			{
				dwCrc = i;
				for (j=8;j>0;j--) 
				{
					if ((dwCrc & 1)==1)   
						dwCrc = (dwCrc >> 1) ^ dwPolynomial;
					else                     
						dwCrc >>= 1;
				}
				m_pdwCrc32Table[i] = dwCrc;
			}

		}// InitializeTable


		/// <summary>
		/// Generate the CRC Checksum from a Byte (32 BIT)
		/// </summary>
		private void CalcCrc32(byte b, ref uint dwCrc32)
		{
			// Table-driven step: the low byte of the running value XOR the input byte picks the
			// table entry, then the remaining 24 bits shift down.
			dwCrc32 = ((dwCrc32) >> 8) ^ m_pdwCrc32Table[(b) ^ ((dwCrc32) & 0x000000FF)];
		}


		// *******************************************************


		/// <summary>
		/// Calc the checksum for a given text string
		/// </summary>
		private void StringChecksum(string szString, ref uint dwCrc32)
		{
			byte[] pszBuffer = Encoding.Default.GetBytes(szString);
			
			for ( int ii = 0 ; ii < pszBuffer.Length ; ii++ )
			{
				CalcCrc32(pszBuffer[ii], ref dwCrc32);
			}
		
		}


		// *******************************************************


		/// <summary>
		/// Calc the Checksum for a given buffer
		/// </summary>
		private void BufferChecksum(byte[] pBuffer, ref uint dwCrc,bool bTextMode)
		{

			// surrogate for unsigned long length
			for (int n=0;n<pBuffer.Length;n++) 
			{
				// In text mode a bare LF is counted as CR LF; every call shown passes false, so
				// bytes are hashed exactly as stored.
				if ((true==bTextMode) && (pBuffer[n]==0x0A))
				{
					CalcCrc32(0x0D,ref dwCrc);
				}
				CalcCrc32((pBuffer[n]), ref dwCrc);
			}
		}


		// *******************************************************


		/// <summary>
		/// Calcs a checksum for a textfile
		/// (this is exactly the same procedure like DelphiGarlario (SatbilTools)
		/// </summary>
		private bool FileChecksum(string szFilename, ref uint dwCrc32, long lStart)
		{
			System.IO.FileStream stFile=null;
			try
			{
				stFile = new System.IO.FileStream(szFilename,FileMode.Open,FileAccess.Read);
				return FileChecksum(stFile,ref dwCrc32,lStart);
			}
			catch
			{
				return false;
			} //try
			finally
			{
				if (null!=stFile) stFile.Close();
			}

		}



		
		private bool FileChecksum(FileStream stFile, ref uint dwCrc32, long lStart)
		{
			bool bReturn = false;
			// Starts at all ones and is never inverted at the end, so the result differs from the
			// usual CRC-32 output.
			dwCrc32 = uint.MaxValue;
			BinaryReader binReader = null;

			try
			{
				stFile.Seek(lStart,SeekOrigin.Begin);
				binReader = new BinaryReader(stFile,Encoding.Default);
				byte[] pBuffer = binReader.ReadBytes(1024); //1Kib Buffer
				while (pBuffer.Length>0)
				{
					BufferChecksum(pBuffer, ref dwCrc32,false);
					// A short read means end of stream, which saves one extra empty ReadBytes
					// call.
					if (pBuffer.Length<1024) break; //break at last buffer
					pBuffer = binReader.ReadBytes(1024); //1Kib Buffer
				}
				bReturn = true;
			}
			finally // make sure to close BinaryReader (even if there is an ecception)
			{
				if (null!=binReader) binReader.Close();
			}
			return bReturn;
		}// FileChecksum

		// *******************************************************


		/// <summary>
		/// Gets a checksum for a given string
		/// </summary>
		private bool StringChecksum(string sBuffer, out uint dwCrc32,long lStart)
		{
			dwCrc32 = uint.MaxValue;
			byte[] pBuffer = Encoding.Default.GetBytes(sBuffer);
			// An empty string returns false and leaves the value at uint.MaxValue.
			if (pBuffer.Length > 0)
			{
				BufferChecksum(pBuffer, ref dwCrc32,false);
				return true;
			}
			return false;
		}


		// *******************************************************


		/// <summary>
		/// Sensitive procedure.
		/// Patches an existing file with a valid checksum to the top of the file.
		/// </summary>
		public bool PatchFile()
		{
			// Computed before the file is opened, over the bytes from offset 10 on, so an existing
			// 8-digit header plus CR LF is left out.
			string szChecksum = this.ToString();
			bool bReturn = false;
			StreamReader srFile=null;

			try 
			{
				// A valid header is exactly eight uppercase hex digits followed by CR LF at the
				// start of the file.
				Regex reHasChecksum = new Regex(@"^[0-9A-F]{8}\r\n", RegexOptions.Compiled|RegexOptions.Singleline);
				srFile = new StreamReader( m_fileName, Encoding.Default );
				string sFile = srFile.ReadToEnd();
				srFile.Close();
				string sWFile;
				if (reHasChecksum.IsMatch(sFile))
				{
					// Only the eight digits are replaced and the old CR LF is kept, so the header
					// stays 10 bytes long.
					sWFile = szChecksum + sFile.Substring(8); 
				}
				else
				{
					// Without a header, the whole file becomes the checksummed part once the header
					// is prepended.
					uint dwCrc32;
					StringChecksum(sFile, out dwCrc32, 0);
					szChecksum = String.Format("{0:X8}", dwCrc32);
					sWFile = szChecksum + "\r\n" + sFile; 
				}

				File.WriteAllBytes( m_fileName, Encoding.Default.GetBytes(sWFile) );
				bReturn = true;
			}
			finally
			{
				if (null != srFile) srFile.Close();
			}//try

			return bReturn;
		}


		// *******************************************************


		/// <summary>Create a debug file, containing the checksums for the matching file</summary>
		/// <param name="sDebugName">Output filename to create</param>
		/// <returns>True if the debug output was created</returns>
		public bool DebugFile(string sDebugName)
		{
			StreamWriter stWrite=null;
			StreamReader stRead=null;
			try
			{
				stRead = new StreamReader(this.m_fileName,Encoding.Default,true);
				stWrite = new StreamWriter(sDebugName,false,Encoding.Default);
				StringBuilder sb = new StringBuilder();
				uint dwChks;
				int lineNr=1;
				while (stRead.Peek() > -1)
				{
					string sLine = stRead.ReadLine();
					// Line 1 is taken to be the checksum header and is left out of the running
					// sums.
					if (lineNr>1)	// ignore checksum on first line (faculty)
					{
						sb.Append(sLine + "\r\n");
						// Each entry is the checksum of every line so far, which shows where a
						// running value first differs.
						StringChecksum(sb.ToString(), out dwChks,0);
						stWrite.WriteLine("{0:000} [{1:X8}] {2}",lineNr,dwChks,sLine);
					}
					++lineNr;
				}
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				if ((null!=stRead)) stRead.Close();
				if ((null!=stWrite)) stWrite.Close();
			}

		}


		// *******************************************************


		/// <summary>Verify that this checksum object matches the filename</summary>
		/// <returns>True if the checksum is correct</returns>
		public bool CheckSumOk()
		{
			StreamReader srFile=null;
			try
			{
				srFile = new StreamReader( m_fileName ,Encoding.Default,true);
				string sChecksum = srFile.ReadLine();
				srFile.Close();
				srFile = null;
				// Compares the first line as a string, so a lowercase or padded header fails; an
				// empty file gives a null line that is caught and returns false.
				return (sChecksum.CompareTo(this.ToString())==0);
			}
			catch
			{
				return false;
			}
			finally
			{
				if (null != srFile) srFile.Close();
			}
		}


		/// <summary>
		/// Returns the checksum for a file as a string
		/// </summary>
		/// <returns>A string representing the hexadecimal value</returns>
		public override string ToString()
		{
			uint dwCrc32=uint.MaxValue;
			// A failed read is ignored and gives "FFFFFFFF".
			FileChecksum(m_fileName,ref dwCrc32, 10);
			return String.Format("{0:X8}",dwCrc32);
		}


	}//CheckSumGemini
}
