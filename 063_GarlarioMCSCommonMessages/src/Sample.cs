/*
 * Sample holds one sample's alias, id, volume, concentration and position. Setting Position
 * rewrites the text so its non-digit characters come first and its digits follow as one number
 * padded to at least three places. The two private helpers do this: each character is tested on
 * its own for being a digit, then the digit part is reformatted.
 */
using System;
using System.Globalization;

namespace Garlario.MCS.CommonMessages
{
    /// <summary>
    /// Describes a sample
    /// </summary>
    public sealed class Sample
    {
        private string _sampleAlias;
        private string _sampleId;
        private double _volume;
        private string _position;
        private double _concentration;

        /// <summary>
        /// The Sample alias, generated from well id, starting with 1 (4 = DWP)
        /// </summary>
        public string SampleAlias
        {
            get { return this._sampleAlias; }
            set { this._sampleAlias = value; }
        }

        /// <summary>
        /// The Sample identification, for example barcode
        /// </summary>
        public string SampleId
        {
            get { return this._sampleId; }
            set { this._sampleId = value; }
        }

        /// <summary>
        /// The Sample volume in μl
        /// </summary>
        public double Volume
        {
            get { return this._volume; }
            set { this._volume = value; }
        }
        
        /// <summary>
        /// The Sample position, for example A01
        /// </summary>
        public string Position
        {
            get { return this._position; }
            // The stored value is the rewritten form, so reading Position back after setting "A1"
            // gives "A001", not "A1".
            set { this._position = GetPositionWith3ColumnPlaces(value); }
        }

        /// <summary>
        /// The Sample Concentration
        /// </summary>
        public double Concentration
        {
            get { return this._concentration; }
            set { this._concentration = value; }
        }

        private string GetPositionWith3ColumnPlaces(string position)
        {
            string num = string.Empty;
            string str = string.Empty;
            // Characters are split into two groups, each kept in order, so "A1B2" gives letters
            // "AB" and digits "12", giving "AB012".
            foreach (char val in position.ToCharArray())
            {
                if (this.IsUnsignedInt32(val, CultureInfo.InvariantCulture.NumberFormat))
                    num += val.ToString();
                else
                    str = str + val;
            }
            // With no digits, num stays empty and Convert.ToInt32 throws a FormatException.
            // Padding never truncates: "A1234" stays "A1234".
            return str + Convert.ToInt32(num).ToString("000", CultureInfo.InvariantCulture.NumberFormat);
        }
        private bool IsUnsignedInt32(object val, NumberFormatInfo numberFormatInfo)
        {
            bool flag = false;
            double result = 0.0;
            // A single character is parsed, so a lone sign or space holds no digit and fails.
            flag = Double.TryParse(Convert.ToString(val, numberFormatInfo), NumberStyles.Integer, numberFormatInfo, out result);
            if (result > 2147483647.0 || result < 0.0)
                flag = false;
            return flag;
        }
    }
}
