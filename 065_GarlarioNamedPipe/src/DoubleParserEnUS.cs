using System.Globalization;

namespace Garlario.NamedPipe
{
    /// <summary>
    /// Class DoubleParserEnUS converts doubles to and from strings using the en-US
    /// number format, independent of the current culture.
    /// </summary>
    public class DoubleParserEnUS
    {
        private NumberFormatInfo _numberFormatInfo;
        private NumberFormatInfo NumberFormatInfo
        {
            get { return _numberFormatInfo; }
        }

        public DoubleParserEnUS()
        {
            // Creating a new en-US culture, rather than using the current one, keeps the decimal
            // point as "." and the group separator as "," on every machine.
            CultureInfo cultureInfo = new CultureInfo("en-US");
            _numberFormatInfo = cultureInfo.NumberFormat;
        }

        /// <summary>
        /// Method Parse return the double representation of the string doubleStr
        /// </summary>
        /// <param name="doubleStr">A string in the en-US number format.</param>
        /// <returns>A double derived from the numerical string.</returns>
        public double Parse(string doubleStr)
        {
            // A null string or text that is not a number in en-US format makes double.Parse throw.
            double doubleValue = double.Parse(doubleStr, _numberFormatInfo);
            return doubleValue;
        }

        public string ToStringEnUS(double valueToPrint)
        {
            // With the en-US format, 1234.5 prints as "1234.5" even where the regional settings
            // use a decimal comma.
            string stringRepresentationOfDoubleValue = valueToPrint.ToString(_numberFormatInfo);
            return stringRepresentationOfDoubleValue;
        }

    }
}
