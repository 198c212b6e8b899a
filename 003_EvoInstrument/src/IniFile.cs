using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace EvoInstrument
{
	/// <summary>
	/// This class handles I/O of IniFiles
	/// The function to Read Values can also be called with a default value
	/// for the case that the inivalue does not exist. This saves Instruments
	/// to write to inifile, thus not changing the checksum
	/// </summary>
	public partial class IniFile
	{
		// The profile functions (kernel32 on Windows) are in IniFileProfile.cs.

		/// <summary>
		/// Any write changes the file and so its checksum; reading with a default avoids writing
		/// one.
		/// </summary>
		public static void IniWriteValue( string Section, string Key, string Value, string fileName )
		{
			WritePrivateProfileString( Section, Key, Value, fileName );
		}
		
		public static string IniReadValue( string Section, string Key, string fileName )
		{
			// Values longer than 254 characters come back cut off, since the 255-char buffer also
			// holds the terminating null.
			System.Text.StringBuilder sb = new System.Text.StringBuilder( 255 );

			// A missing key yields an empty string, the same as a key set to nothing.
			GetPrivateProfileString( Section, Key, "", sb, 255, fileName );
			return sb.ToString();
		}
		

		public static string	IniReadValue( string Section, string Key, string def, string fileName )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder( 255 );
			GetPrivateProfileString( Section, Key, def, sb, 255, fileName );
			return sb.ToString();
		}

  
		public static int		IniReadIntValue( string Section, string Key, int def, string fileName )
		{
			// A missing key returns def without touching the file.
			return GetPrivateProfileInt( Section, Key, def, fileName );
		}
  
		/**********************************************************
			Reads an entire INI section into a string collection
		**********************************************************/
		public static StringCollection GetINISection( string filename, string section )
		{
			StringCollection col = new StringCollection();
  
			// The whole section must fit in 32 KB; entries beyond that are lost.
			byte[]  sectionCollection = new byte[ 32768 ];
			System.Text.StringBuilder sb;
			int 	num = 0;
    
    
			// The buffer holds each "key=value" entry followed by a zero byte.
			num		= GetPrivateProfileSection( section, sectionCollection, sectionCollection.GetUpperBound(0), filename );

			if ( num > 0 )
			{
				sb = new System.Text.StringBuilder();
				for ( int i = 0; i < num; i++ )
				{
					// Each byte becomes one char, so only single-byte text comes through
					// unchanged.
					if ( sectionCollection[i] != 0 )
					{
						sb.Append( (char) sectionCollection[i] );
					}
					else
					{
						// Consecutive zero bytes add nothing, so empty entries never appear.
						if ( sb.Length > 0 )
						{
							col.Add( sb.ToString() );
							sb = new System.Text.StringBuilder();
						}
					}
				}
			}

			// An empty or missing section gives an empty collection, never null.
			return col;
		}
	}

}
