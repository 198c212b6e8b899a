using System;
using System.IO;
using System.Text;


namespace Garlario.Utils.CheckSums
{
	/// <summary>
	/// Summary description for CheckSumFacts.
	/// </summary>
	public class CheckSumFacts : IChecksum
	{
		/// <summary>
		/// Holds the filename relative to this object
		/// </summary>
		public string Filename { get {return m_fileName;} }


		/// <summary>
		/// Holds the filename for the checksum process
		/// </summary>
		private string m_fileName=string.Empty;


		/// <summary>
		/// Initialized the CheckSumFacts object with a valid filename
		/// </summary>
		/// <param name="fileName"></param>
		public CheckSumFacts(string fileName)
		{
			m_fileName = fileName;
		}


		/// <summary>
		/// Returns the running checksum after adding the given line.
		/// </summary>
		/// <returns></returns>
		private uint GetNextChecksum(string line, uint lastChecksum)
		{
			uint checksum=0;
			// Each character is weighted by its position, cycling 1 to 10, e.g. "AB" gives 65*1 +
			// 66*2 = 197, then 10*3 = 30 is added for the next weight.
			int len = line.Length;
			int i,j=1;
			for (int n=0;n<len;n++)
			{
				i= line[n];
				i*=j;
				j++;
				if (j>10) j=1;
				checksum += (uint)i; //checksum is unsigned !

			}// for each char in line
			checksum += (uint)(10 * j);
			// The previous sum is scaled by 1.5 and truncated, so line order affects the result;
			// additions wrap on overflow.
			checksum += (uint)(1.5 * lastChecksum);
			return checksum;
		}



		/// <summary>
		/// Calcs a checksum for a textfile
		/// (this is exactly the same procedure like DelphiGarlario (SatbilTools)
		/// </summary>
		private uint FileChecksum(string szFilename, out uint originalChecksum)
		{
			originalChecksum = uint.MaxValue;
			FileStream stFile=null;
			try
			{
				stFile = new FileStream(szFilename,FileMode.Open,FileAccess.Read);
				return FileChecksum(stFile,out originalChecksum);
			}
			catch
			{
				originalChecksum = uint.MaxValue;
				// An unreadable file gives 0 calculated and uint.MaxValue original, so CheckSumOk
				// returns false.
				return 0;
			} //try
			finally
			{
				if (null!=stFile) stFile.Close();
			}

		}



		private uint FileChecksum(FileStream stFile, out uint originalChecksum)
		{
			StreamReader srFile = null;
			uint calculatedChecksum = 0;
			originalChecksum = uint.MaxValue;

			try
			{
				stFile.Seek(0,SeekOrigin.Begin);
				srFile = new StreamReader(stFile,true);
				originalChecksum = 0;
				string ln;
				while (srFile.Peek() > -1)
				{
					ln = srFile.ReadLine();
					// Checksum lines are skipped when summing; if there are several, the last one
					// wins.
					if (ln.StartsWith(":"))
					{
						// A non-numeric value after ':' throws, and the caller catches it.
						originalChecksum = Convert.ToUInt32(ln.Substring(1));// "12345";
					}
					else
					{
						calculatedChecksum = GetNextChecksum(ln,calculatedChecksum);
					}
				}
			}
			finally // make sure to close StreamReader (even if there is an ecception)
			{
				if (null!=srFile) srFile.Close();
			}

			return calculatedChecksum;
		}// FileChecksum



		/// <summary>
		/// Returns the checksum for a file as a string
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			uint originalChecksum;
			uint calculatedChecksum = FileChecksum(m_fileName,out originalChecksum);
			// Pads to twelve decimal digits, which matches the ":" line written by PatchFile.
			return String.Format("{0:d12}",calculatedChecksum);
		}


		/// <summary>Verify that this checksum object matches the filename</summary>
		/// <returns>True if the checksum is correct</returns>
		public bool CheckSumOk()
			{
			uint originalChecksum;
			uint calculatedChecksum = FileChecksum(m_fileName,out originalChecksum);
				return (calculatedChecksum==originalChecksum);
			}


		/// <summary>
		/// Sensitive procedure.
		/// Patches an existing Magellan faculty file with a valid checksum to the bottom of the file.
		/// Any existing checksums are removed.
		/// The existing file has to cmply with the required file format of Magellan faculties
		/// </summary>
		/// <exception cref="System.IO.IOException"></exception>
		public bool PatchFile()
		{
			bool ok = false;
			StreamReader srFile = null;
			StreamWriter swFile = null;
			StringWriter sb = new StringWriter();

			uint calculatedChecksum = 0;
			uint originalChecksum=uint.MaxValue;
			try
			{
				srFile = new StreamReader(m_fileName,Encoding.Default,true);
				originalChecksum = uint.MaxValue;
				string ln;
				while (srFile.Peek() > -1)
				{
					ln = srFile.ReadLine();
					// Every ':' line is dropped and not summed, matching verification.
					if (ln.StartsWith(":"))
					{
						originalChecksum = Convert.ToUInt32(ln.Substring(1));// "12345";
					}
					else
					{
						sb.WriteLine(ln);
						calculatedChecksum = GetNextChecksum(ln,calculatedChecksum);
					}
				}
				// Read before closing so the rewrite keeps any encoding detected from a byte order
				// mark.
				Encoding enc = srFile.CurrentEncoding;
				srFile.Close();
				srFile = null;

				swFile = new StreamWriter(m_fileName,false,enc); 
				swFile.Write(sb.ToString());
				// The new checksum always goes on the last line, after all the kept content.
				swFile.WriteLine(":{0:d12}",calculatedChecksum);
				ok = true;
			}
			finally
			{
				if (null!=srFile) srFile.Close();
				if (null!=swFile) swFile.Close();
			}
			return ok;
		}


	}//CheckSumFacts
}
