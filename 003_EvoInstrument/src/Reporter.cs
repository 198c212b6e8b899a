/*
 * Writes timestamped lines to a report file named by the "Report" key of the INI section
 * "Communication". Until Open creates a stream, writes are dropped without error. Open, Close and
 * each write lock this instance, so a write never interleaves with reopening or closing.
 */
using System;
using System.IO;
using System.Threading;

namespace EvoInstrument
{
	public class Reporter : IReporter
	{
		#region Data
		protected StreamWriter	mStream;
		protected String 		mFileName;
		protected bool 			mOpenHasBeenCalled = false;
		#endregion

		public Reporter()
		{
		}

		#region IReporter Member
		public void Open(string pIniFileName)
		{
			mOpenHasBeenCalled = true;

			String fileName = IniFile.IniReadValue("Communication", "Report", pIniFileName);
			// Reopens only when the configured path changed or no stream exists; an empty path
			// closes any stream, leaving later writes as no-ops.
			if (fileName != mFileName || mStream == null)
			{
				Monitor.Enter(this);
				try
				{
					if (mStream != null)
					{
						mStream.Close();
						mStream = null;
					}

					if (fileName != "")
					{
						// The false argument overwrites any existing file instead of appending.
						mStream = new StreamWriter(fileName, false);
					}

					mFileName = fileName;
				}
				catch
				{}
				
				Monitor.Exit(this);
			}
		}

		public void Close()
		{
			Monitor.Enter(this);
			if (mStream != null)
			{
				mStream.Close();
				mStream = null;
			}
			Monitor.Exit(this);
		}

		private void InternalWriteToReportFile(string text)
		{
			Monitor.Enter(this);

			try
			{
				if (mStream != null && text != null)
				{
					string[] strItems = text.Split('\n');

					for (int i = 0; i < strItems.Length; i++)
					{
						string strReport;
						// Only the first line gets a 12-hour time stamp; so "a\nb" gives a stamped
						// "a" and a blank-prefixed "b".
						if (i == 0)
						{
							strReport = String.Format("{0:hh\\:mm\\:ss.fff}\t{1}", DateTime.Now, strItems[i]);
						}
						else
						{
							strReport = String.Format("            \t{0}", strItems[i]);
						}
					
						mStream.WriteLine(strReport);
					}

					// Flushing after each call puts the text in the file at once.
					mStream.Flush();
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void WriteToReportFile(string text)
		{
			InternalWriteToReportFile(text);
		}

		public void WriteToReportFile(string description, Object pValue)
		{
			InternalWriteToReportFile(description + ": " + pValue.ToString());
		}
		#endregion
	}
}
