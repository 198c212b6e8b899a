using System;
using System.IO;
using System.Text;

namespace Garlario.Utilities.Misc
{
	/// <summary>
	/// Informations for a pipetting validation csv file of evoware.
	/// </summary>
	public sealed class PipettingCsvFile
	{
		// attributes
		private string					_outputDirectory = null;
		private EvowareBroker			_evoBroker = null;
		private uint					_evowareMajorVersion = 0;
		private uint					_evowareMinorVersion = 0;
		private uint					_evowareSubminorVersion = 0;

		/// <summary>
		/// Empty contstructor for the Lgc Construction
		/// </summary>
		public PipettingCsvFile()
		{
			_evoBroker = EvowareBroker.GetInstance();
			_outputDirectory = _evoBroker.EvowareOutputDirectory;
			// determine the version of evoware
			string[] evowareVersionArray = _evoBroker.GetEvowareVersionValue().Split(".".ToCharArray());
			// The version string must have at least three dot-separated numeric parts; fewer
			// throws IndexOutOfRangeException and non-numeric parts throw FormatException from
			// this constructor.
			_evowareMajorVersion = Convert.ToUInt32(evowareVersionArray[0]);
			_evowareMinorVersion = Convert.ToUInt32(evowareVersionArray[1]);
			_evowareSubminorVersion = Convert.ToUInt32(evowareVersionArray[2]);
		}
		
		public void WriteCsvFileContent(string relativeCsvFilename, string content)
		{
			StreamWriter sw = null;
			try
			{
				// The output directory is concatenated without a separator, so the filename is
				// appended directly to it. The file is overwritten, and write errors are
				// passed on to the caller.
				sw = new StreamWriter(_outputDirectory + relativeCsvFilename, false, Encoding.UTF8);
				sw.Write(content);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (sw != null)
				{
					sw.Flush();
					sw.Close();
				}
			}
		}

		public string GetCsvFileContentString(string labwareLabel, string labwareType, uint numberOfWells, DateTime timeToUse)
		{
			uint stepNr = 1;
			uint pipType = 1;
			uint actualVolumeCol = 1;
			string newLine = Environment.NewLine;
			StringBuilder fileSb = new StringBuilder();
			fileSb.Append(@"""Position"", ""TubeID"", ""ScanError"", ""SRCRack"", ""SRCPos"", ""SRCTubeID"", ""Volume"", ""Error"", ""SRCRackID"", ""GridPos"", ""SiteOnGrid"", ""TipNumber"", ""DetectVol"", ""Time""");
			fileSb.Append(newLine);
			// The second line is a single data row whose first field is empty and whose second
			// field carries the version as "Version major, minor, subminor, 0", quoted so the
			// commas stay inside one field.
			fileSb.Append(@", ""Version " + _evowareMajorVersion + ", " + _evowareMinorVersion + ", " + _evowareSubminorVersion + @", 0"","""",");
			fileSb.Append(@"""" + labwareType + @""",");
			fileSb.Append(stepNr + "," + numberOfWells + ",");
			fileSb.Append(@"1.00,"); //1.00=DetectVol
			fileSb.Append(@"0,"); //0=Error = no error
			fileSb.Append(@"""" + labwareLabel + @""",");
			fileSb.Append(pipType + "," + actualVolumeCol + @",");
			fileSb.Append(@"ohno,");
			fileSb.Append(@",");		
			// Only the date is written, as month/day/year without leading zeros, e.g. 3/7/2024;
			// the formatting is not culture-invariant.
			fileSb.Append(timeToUse.ToString("M/d/yyyy"));
			string returnString = fileSb.ToString();
			return returnString;
		}
	}
}
