/*
 * Parses and formats doubles with fixed en-US number rules, so the period is the decimal separator
 * whatever the thread culture is. For example, "1,234.5" parses to 1234.5 and 0.5 prints as "0.5".
 */
using System;
using System.Globalization;

namespace Garlario.Utilities.Misc
{
	public class DoubleParserEnUS
	{
		#region Properties for testing
		
		private NumberFormatInfo _numberFormatInfo;
		private NumberFormatInfo NumberFormatInfo
		{
			get
			{
				return _numberFormatInfo;
			}
		}
		
		#endregion
	
		public DoubleParserEnUS()
		{
			CultureInfo currentCulture = new CultureInfo("en-US");

			_numberFormatInfo = currentCulture.NumberFormat;
		}
		
		public double Parse(String doubleStr)
		{
			double doubleValue = double.Parse(doubleStr, _numberFormatInfo);
			return doubleValue;
		}
		
		public String ToStringEnUS(double valueToPrint)
		{
			string valueStrEnUS = valueToPrint.ToString(_numberFormatInfo);
			return valueStrEnUS;

		}


	}
}
