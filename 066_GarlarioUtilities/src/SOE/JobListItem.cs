/*
 * Holds one job-list entry: a labware or sample ID, a LIMS test ID, a dilution schema name, a
 * position and a plate orientation, all set once in the constructor and exposed read-only.
 * Equality and hashing use all five values, so two items built from the same values match as
 * dictionary keys. ToString takes a template with %Name% placeholders and turns it into a
 * composite format through Compile, unless the caller says it is already compiled. It then fills
 * the format in invariant culture.
 */
using System;
using System.Globalization;

using Garlario.Utilities.Misc;

namespace Garlario.Utilities.SOE
{
    //maps to evoscript enum (SAMPLE = 1024, CONTROL = 512, ENDCONTROL = 2048)
    [Serializable]
    public enum SampleType { Sample = 1024, Control = 512, EndControl = 2048 };

    // do not change, HAS to be the same as in wizard script section 'PLATE'
    public enum JobListPlateOrientation { WellA1AtTopLeft = 1, WellA1AtTopRight = 2 };

    public class JobListItem
    {
        #region Fields

        /// <summary>
        /// Assigned only in the constructor and never changed afterwards, which keeps the hash code
        /// stable.
        /// </summary>
        private string _labwareOrSampleID;
        private string _limsTestID;
        private string _dilutionSchemaLIMSName;
        private string _position;
        private JobListPlateOrientation _plateOrientation;

        #endregion Fields

        #region Properties

        public string LabwareOrSampleID
        {
            get
            {
                return _labwareOrSampleID;
            }
        }

        public string LIMSTestID
        {
            get
            {
                return _limsTestID;
            }
        }

        public string DilutionSchemaLIMSName
        {
            get
            {
                return _dilutionSchemaLIMSName;
            }
        }

        public string Position
        {
            get
            {
                return _position;
            }
        }

        public JobListPlateOrientation PlateOrientation
        {
            get
            {
                return _plateOrientation;
            }
        }

        #endregion Properties

        #region Constructor

        public JobListItem(string labwareOrSampleID, string limsTestID, string dilutionSchemaLIMSName, string position, JobListPlateOrientation plateOrientation)
        {
            Tools.AssertNotNullOrEmpty("labwareOrSampleID", labwareOrSampleID);
            Tools.AssertNotNullOrEmpty("limsTestID", limsTestID);
            Tools.AssertNotNullOrEmpty("dilutionSchemaLIMSName", dilutionSchemaLIMSName);
            Tools.AssertNotNullOrEmpty("plateOrientation", plateOrientation.ToString());

            // position can be empty, is ok
            if (position == null)
            {
                // A null position is stored as empty, so Equals and GetHashCode can call methods
                // on it without a null check.
                position = string.Empty;
            }

            _labwareOrSampleID = labwareOrSampleID;
            _limsTestID = limsTestID;
            _dilutionSchemaLIMSName = dilutionSchemaLIMSName;
            _position = position;
            _plateOrientation = plateOrientation;
        }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            // Null and other types fall back to object.Equals, which compares references and so
            // gives false here.
            if (obj == null)
            {
                return base.Equals(obj);
            }
            if (!(obj is JobListItem))
            {
                return base.Equals(obj);
            }
            JobListItem item = (JobListItem)obj;

            // The string comparisons are ordinal and case-sensitive, so IDs that differ only in
            // case make different items.
            return (this.LabwareOrSampleID.Equals(item.LabwareOrSampleID)
                && this.LIMSTestID.Equals(item.LIMSTestID)
                && this.DilutionSchemaLIMSName.Equals(item.DilutionSchemaLIMSName)
                && this.Position.Equals(item.Position)
                && this.PlateOrientation.Equals(item.PlateOrientation));
        }

        public override int GetHashCode()
        {
            // XOR of the five hash codes; equal items give equal hashes because Equals compares
            // exactly these values.
            return this.LabwareOrSampleID.GetHashCode()
                ^ this.LIMSTestID.GetHashCode()
                ^ this.DilutionSchemaLIMSName.GetHashCode()
                ^ this.Position.GetHashCode()
                ^ this.PlateOrientation.GetHashCode();
        }

        public object Clone()
        {
            // Builds a new item through the constructor, so the same argument checks run again.
            return new JobListItem(LabwareOrSampleID, LIMSTestID, DilutionSchemaLIMSName, Position, PlateOrientation);
        }

        public string ToString(string format, bool compiled)
        {
            Tools.AssertNotNull("Format", format);
            // With compiled set to true, placeholder replacement is skipped, so the format must
            // already use {0} to {4}.
            string formatTouse = compiled ? format : JobListItem.Compile(format);

            // The orientation is written as its number; for example, WellA1AtTopRight gives 2. Any
            // literal brace in the template must be doubled, or string.Format throws
            // FormatException.
            return string.Format(CultureInfo.InvariantCulture, formatTouse
                                , this.LabwareOrSampleID
                                , this.LIMSTestID
                                , this.DilutionSchemaLIMSName
                                , this.Position
                                , Convert.ToInt32(PlateOrientation).ToString());
        }

        public static string Compile(string format)
        {
            Tools.AssertNotNull("Format", format);

            // Example: "%LabwareOrSampleID%;%Position%" becomes "{0};{3}", which ToString fills as
            // ID;position. Placeholders are case-sensitive, and unknown ones stay as plain text.
            return format.Replace("%LabwareOrSampleID%", "{0}")
                              .Replace("%LIMSTestID%", "{1}")
                              .Replace("%DilutionSchemaLIMSName%", "{2}")
                              .Replace("%Position%", "{3}")
                              .Replace("%PlateOrientation%", "{4}");
        }

        #endregion
    }
}
