using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Specialized;
using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	/// <summary>
	/// This class represents tabpages within the configurationform.
	/// The form is called when th instrument is added to a EVOWare
	/// Scriptfile. This class handles the ini-fileI/0 for the parameters.
	/// </summary>
	public abstract class ConfigurationPage : System.Windows.Forms.TabPage
	{
		protected string 	iniFileName;
		/// <summary>
		/// Set only by PageChange and cleared only by PostWriteIniVars; while false, both Pre and
		/// Post leave the file and its checksum untouched.
		/// </summary>
		protected bool 		mustWrite;
	
		public ConfigurationPage( string filename )
		{
			iniFileName = filename;
			mustWrite	= false;
		}
    
		/// <summary>
		/// Return true if the Fields of the TabPage have valid values
		/// False, if not => Form prevents from closing
		/// </summary>
		/// <param name="errorText">errorText to display if false</param>
		/// <param name="control">The faulty control</param>
		public abstract bool IsOKToSave(ref string errorText, ref Control control);

		/// <summary>
		/// Must be called if any Field in any TabPage has been changed
		/// </summary>
		protected void PageChange()
		{
			mustWrite = true;
		}

		/// <summary>
		/// Read in the inifile, ignore comments.
		/// </summary>
		protected void PreWriteIniVars()
		{
			// An unchanged page never rewrites the file, so its checksum stays as it was.
			if ( mustWrite == true )
			{
				StringCollection lines = new StringCollection();

				try
				{
					using ( StreamReader sr = new StreamReader( iniFileName ) )
					{
						string zeile;
					
						while ( (zeile = sr.ReadLine()) != null )
						{

							// Ignore hidden comments in trac.c
							// Any directory lines will start with a colon.  Only skip this record if it is the first character.
							char[] hiddenC=new char[0];
							hiddenC = zeile.ToCharArray();
							// Empty lines fail the length test and are dropped too; only a colon
							// in the very first column hides a line.
							if((hiddenC.Length>0) && (hiddenC[0]!=':'))
							{
								lines.Add( zeile );
							}
						}
					}
				}

				catch ( Exception e )
				{
					string text = String.Format( Instrument.resManager.GetString( "ERR_DriverPage9" ), iniFileName, e.Message );
					MessageBox.Show( text );
					// Returning before Delete leaves the original file in place when it cannot be
					// read.
					return;
				}

				try
				{
					// From here until the writer below finishes, the content exists only in lines.
					System.IO.File.Delete( iniFileName );
				}
				catch ( System.Exception ex )
				{
					MessageBox.Show( String.Format( Instrument.resManager.GetString( "ERR_DriverPage8" ), iniFileName, ex.Message ) );
					return;
				}

				try
				{
					using ( StreamWriter sw = new StreamWriter( iniFileName ) )
					{
						foreach (string token in lines)
						{
							sw.WriteLine( token );
						}
					}
				}
				catch ( Exception e )
				{
					MessageBox.Show( String.Format( Instrument.resManager.GetString( "ERR_DriverPage7" ), iniFileName, e.Message ) );
					return;
				}
			}
		}
	

		/// <summary>
		/// Read data from all ConfigurationPages into Inifile
		/// and write inifile
		/// </summary>
		public virtual void WriteIniVars()
		{
		}

    
		/// <summary>
		/// Patch DLL and INI-File after calling WriteIniVars()
		/// </summary>
		protected void PostWriteIniVars()
		{
			if ( mustWrite == true )
			{
				// Cleared before patching, so a repeat call does nothing until the next
				// PageChange.
				mustWrite = false;

				IChecksum checksum = new CheckSumFacts(iniFileName);
				// Must run after WriteIniVars so the checksum covers the final content.
				checksum.PatchFile();
			}
		}
	}
}
