using System;
using System.Data;
using System.Xml;

namespace Garlario.Utilities.SOE
{
	/// <summary>
	/// Stamps a PLA XML file with a checksum computed over its own content.
	/// </summary>
	public class SOEChecksum
	{
		public SOEChecksum()
		{
		}

		//
		// FileName			: The path including file name and extension of the file name (i.e. PLA file)
		//
		public static void GenerateCRCXml(string FileName)
		{
			System.IO.StreamWriter srWriter;

			String sFileName =FileName;
			DataRow dRow = null;
			String sParameters = String.Empty;

			//
			// PLA files can be read with any file readen, i.e. XmlDocument ...
			//
			XmlDocument xmldoc =new XmlDocument();
					
			xmldoc.Load(FileName);
			XmlNode root = xmldoc.DocumentElement;

			System.Data.DataSet objDataSet = new System.Data.DataSet("SOEWizardData");
					
			//
			// PLA files are written in XML format, so they can be read in Dataset
			//
			objDataSet.ReadXml(FileName.Trim());
					
			// Expects a CheckSumTable in the file schema; if the table is missing this is null and
			// the next line throws.
			System.Data.DataTable objDataTable = objDataSet.Tables["CheckSumTable"];
					
			//
			// Add a dummy record, if we are dealing with a PLA file which has 
			// not been written by this tool. When we finally compute the checksum 
			// the record is updated with the computed value
			//			
			if (objDataTable.Rows.Count.Equals(0))
			{
				dRow = objDataTable.NewRow();
				dRow["CheckSum"] = "DUMMY_CHECKSUM";
				objDataTable.Rows.Add(dRow);
			}
			else 
			{				
				//
				// First time updated during the first save (next time when it is loaded the CheckSum field will 
				// be updated as well)
				//
				objDataTable.Rows[0].BeginEdit();
				objDataTable.Rows[0]["CheckSum"] = "DUMMY_CHECKSUM";
				objDataTable.Rows[0].AcceptChanges();						
			}

			sParameters = objDataSet.GetXml();
					
			CheckSumFile CS = new CheckSumFile();
			string sChecksum;
			CS.GetStringChecksum(sParameters, out sChecksum);
					
			//
			// Second time, updated the CheckSum field with the new computed value (will be valid if performing another checksum)
			//
			objDataTable = objDataSet.Tables["CheckSumTable"];
			objDataTable.Rows[0].BeginEdit();
			objDataTable.Rows[0]["CheckSum"] = sChecksum;
			objDataTable.Rows[0].AcceptChanges();		
					
			// The file is overwritten with the DataSet XML, so content that DataSet cannot
			// represent is dropped.
			srWriter = new System.IO.StreamWriter(sFileName);
			srWriter.Write(objDataSet.GetXml());
			srWriter.Flush();
			srWriter.Close();			
		}
				
		public static string GetTimeStamp()
		{
			String sRet = string.Empty;
			// Seventeen digits, year down to milliseconds, so timestamps sort as text in time
			// order.
			sRet = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
			return sRet;
		}
	}
}
