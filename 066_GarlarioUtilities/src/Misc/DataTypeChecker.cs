namespace Garlario.Utilities.Misc
{
	using System;
    using System.Globalization;


    /// <summary>
    /// Helper class for the data type checks
    /// </summary>
    public sealed class DataTypeChecker
    {
        #region CTOR

        /// <summary>
        /// Utility class - cannot be instantiated.
        /// </summary>
        private DataTypeChecker()
        {
        }

        #endregion

        /// <summary>
        /// Checks if a value is of type "int32" (including sign)
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsInt32(
          object val,
          NumberFormatInfo numberFormatInfo)
        {
            bool retVal = false;
            double parsedValue = 0d;

            // The text is parsed as a double so that out-of-range integers still parse and the
            // range check below can reject them. NumberStyles.Integer allows surrounding white
            // space and a leading sign, but no decimal or group separator. For example,
            // "2147483648" parses to 2147483648.0, so the result is false.
            retVal = double.TryParse(Convert.ToString(val, numberFormatInfo), NumberStyles.Integer, numberFormatInfo, out parsedValue);

            // A failed parse leaves parsedValue at 0, which is in range, so retVal keeps the false
            // from TryParse.
            if (parsedValue > int.MaxValue || parsedValue < int.MinValue)
            {
                retVal = false;
            }

            return retVal;
        }


        /// <summary>
        /// Checks if a value is of type "unsigned int32" (signless)
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsUnsignedInt32(
          object val,
          NumberFormatInfo numberFormatInfo)
        {
            bool retVal = false;
            double parsedValue = 0d;

            retVal = double.TryParse(Convert.ToString(val, numberFormatInfo), NumberStyles.Integer, numberFormatInfo, out parsedValue);

            // The upper bound is int.MaxValue, not uint.MaxValue, so "3000000000" returns false.
            if (parsedValue > int.MaxValue || parsedValue < 0d)
            {
                retVal = false;
            }

            return retVal;
        }


        /// <summary>
        /// Checks if a value is of type "int32" (including sign) and greater 0
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsInt32GreaterZero(
          object val,
          NumberFormatInfo numberFormatInfo)
        {
            bool retVal = false;

            if (IsInt32(val, numberFormatInfo))
            {
                // This conversion runs only after IsInt32 succeeded, so the text is a whole number
                // within int range.
                if (Convert.ToInt32(val, numberFormatInfo) > 0)
                {
                    retVal = true;
                }
            }

            return retVal;
        }


        /// <summary>
        /// Checks if a value is of type "double" (including sign)
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsDouble(
          object val,
          NumberFormatInfo numberFormatInfo)
        {
            double myDouble = 0d;

            // NumberStyles.Float allows a decimal point and an exponent but no group separators.
            // The decimal separator comes from numberFormatInfo, so "1,5" may pass for one culture
            // and fail for another.
            return double.TryParse(Convert.ToString(val, numberFormatInfo), NumberStyles.Float, numberFormatInfo, out myDouble);
        }


        /// <summary>
        /// Checks if a value is of type "double" (including sign) and greater 0
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsDoubleGreaterZero(
          object val,
          NumberFormatInfo numberFormatInfo)
        {
            bool retVal = false;

            if (IsDouble(val, numberFormatInfo))
            {
                if (Convert.ToDouble(val, numberFormatInfo) > 0.0)
                {
                    retVal = true;
                }
            }

            return retVal;
        }


        /// <summary>
        /// Checks if a value is of type "DateTime"
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsDateTime(
            object val,
            DateTimeFormatInfo dateTimeFormatInfo)
        {
            bool retVal = false;

            try
            {
                DateTime myDateTime;
                // Dates are read with dateTimeFormatInfo's patterns and separators, so the same
                // text can pass for one culture and fail for another.
                retVal = DateTime.TryParse(val.ToString(), dateTimeFormatInfo, DateTimeStyles.None, out myDateTime);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return retVal;
        }


        /// <summary>
        /// Checks if a value is of type "Enum" (without path)
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsEnum(Type enumType, object val)
        {
            try
            {
                // Parsing ignores case and accepts names, comma-separated name lists and numeric
                // strings. "5" therefore returns true even if no member has the value 5.
                Enum.Parse(enumType, val.ToString(), true);
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if a string matches "bool" values
        /// </summary>
        /// <param name="val">value to check</param>
        public static bool IsBoolean(string val)
        {
            try
            {
                // A null val returns false through the ArgumentNullException branch.
                bool.Parse(val);
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }
    }
}
