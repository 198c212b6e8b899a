/*
 * Parses the [TipSize] section of an ini file into a standard capacity and a dictionary of named
 * tip types, each with a minimum and maximum volume. All parsing happens in the constructor, which
 * reads the file once and stops at the next section header. The DITIS= line creates the
 * dictionary, and later DITI<name>= lines fill in ranges for the names it lists. The two derived
 * properties scan that dictionary for the largest maxVol, returning 0 or an empty string when it
 * was never created.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Garlario.Utilities.SOE
{
    public sealed class SOETipDefinition
    {
        private string _iniFileName;
        /// <summary>
        /// Stays 0 when the section has no STANDARD line.
        /// </summary>
        private uint _standardCapacity;
        /// <summary>
        /// Keyed by the names from the DITIS= line; stays null when no such line is found, which is
        /// why both derived properties check for null.
        /// </summary>
        private Dictionary<string, TipData> _soeDiTis;

        // "the big three" tokens
        private const string STANDARD_TIP_TOKEN  = "STANDARD";
        private const string DITI_NAMES_TOKEN    = "DITIS";
        private const string DITI_NAME_PREFIX_TOKEN = "DITI";

        public string IniFileName
        {
            get { return _iniFileName; }
        }

        public uint StandardCapacity
        {
            get { return _standardCapacity; }
        }

        public Dictionary<string, TipData> SOEDiTis
        {
            get { return _soeDiTis; }
        }

        /// <summary>
        /// Largest maxVol among all tip types, or 0 when the dictionary is missing or empty.
        /// </summary>
        public uint MaxDiTiCapacity
        {
            get
            {
                uint maxTipVol = 0;

                if ( SOEDiTis == null )
                {
                    return maxTipVol;
                }

                foreach ( var item in SOEDiTis.Values )
                {
                    if ( item.maxVol > maxTipVol )
                    {
                        maxTipVol = item.maxVol;
                    }
                }

                return maxTipVol;
            }
        }

        /// <summary>
        /// Only a strictly larger maxVol replaces the current name, so a tie keeps whichever entry
        /// the dictionary enumerates first, and all-zero capacities give an empty string.
        /// </summary>
        public string NameOfDiTiWithHighestCapacity
        {

            get
            {
                var name = string.Empty;
                var maxTipVol = 0u;

                if ( SOEDiTis == null )
                {
                    return name;
                }

                foreach ( var ditiType in SOEDiTis.Keys )
                {
                    if ( SOEDiTis[ditiType].maxVol > maxTipVol )
                    {
                        maxTipVol = SOEDiTis[ditiType].maxVol;
                        name = ditiType;
                    }
                }

                return name;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="iniFileName">full path to the ini file</param>
        public SOETipDefinition( string iniFileName )
        {
            _iniFileName = iniFileName;

            var foundTipDef = false;

            // Lines before the [TipSize] header are skipped, and parsing stops at the first line
            // after it that starts with '['.
            using ( var sr = new StreamReader( _iniFileName ) )
            {
                var stringLine = sr.ReadLine();
                stringLine = stringLine.TrimEnd();
                // Each line is kept in two forms: stringLine, trimmed only at its end, and a copy
                // with no spaces or tabs. The header and DITIS= tests use the copy, while the
                // STANDARD and DITI prefix tests use stringLine, so those tokens must start in the
                // first column.
                var stringLineNoWhiteSpaces = RemoveWhitespaces( stringLine );

                // The header test ignores case and inner blanks, so '[ Tip Size ]' also matches;
                // the line after it is read at once and handled in the same pass, so the header
                // itself is never parsed as data.
                while ( stringLine != null )
                {
                    // search for "TipSize" String
                    if ( stringLineNoWhiteSpaces.ToUpper() == "[TIPSIZE]" )
                    {
                        stringLine = sr.ReadLine();

                        if ( stringLine != null )
                        {
                            stringLine = stringLine.TrimEnd();
                            stringLineNoWhiteSpaces = RemoveWhitespaces( stringLine );
                        }
                        
                        foundTipDef = true;
                    }
                    
                    // A following section ends parsing, so a second [TipSize] section is never
                    // read.
                    if ( foundTipDef && stringLine.StartsWith( "[" ) )
                    {
                        foundTipDef = false;
                        break;
                    }

                    if ( foundTipDef )
                    {
                        if ( stringLine.ToUpper().StartsWith( STANDARD_TIP_TOKEN ) )
                        {
                            // Takes everything after the first '-', e.g. 'STANDARD=10-200' gives
                            // 200; Convert.ToUInt32 accepts surrounding blanks, and a line without
                            // '-' passes the whole text and throws.
                            _standardCapacity = Convert.ToUInt32( stringLine.Substring( stringLine.IndexOf( '-' ) + 1 ) );
                        }
                        else if ( stringLineNoWhiteSpaces.ToUpper().StartsWith( "DITIS=" ) )
                        {
                            string searchString = stringLine.Substring( stringLine.IndexOf( '=' ) + 1 );
                            searchString = searchString.TrimStart();
                            searchString = searchString.TrimEnd();
                            // Names are split on commas only, so 'A, B' yields the keys 'A' and '
                            // B'; a repeated name makes Dictionary.Add throw.
                            string[] names = searchString.Split( ',' );

                            // A second DITIS= line replaces the dictionary and drops the ranges
                            // read so far.
                            _soeDiTis = new Dictionary<string, TipData>( names.Length );

                            for ( int i = 0; i < names.Length; i++ )
                            {
                                _soeDiTis.Add( names[i], new TipData() );
                            }
                        }
                        else if ( !stringLineNoWhiteSpaces.ToUpper().StartsWith( "DITIS=" ) && stringLine.ToUpper().StartsWith( DITI_NAME_PREFIX_TOKEN ) )
                        {
                            // The key is the text between the prefix and '=', e.g. 'DITI50=5-50'
                            // gives key '50' with min 5 and max 50; the prefix test ignores case,
                            // but the key keeps its case and must match a DITIS= name exactly.
                            var key = stringLine.Substring( DITI_NAME_PREFIX_TOKEN.Length, stringLine.IndexOf( '=' ) - DITI_NAME_PREFIX_TOKEN.Length );

                            var range = stringLine.Substring( stringLine.IndexOf( '=' ) + 1 );
                            // A range without '-' makes endPoints[1] throw.
                            var endPoints = range.Split( '-' );
                            var minVol = endPoints[0].Trim();
                            var maxVol = endPoints[1].Trim();

                            // Ranges for names not listed in an earlier DITIS= line are dropped,
                            // so DITIS= must come before the DITI lines.
                            if ( _soeDiTis != null && _soeDiTis.ContainsKey( key ) )
                            {
                                var aTip = new TipData();
                                aTip.minVol = Convert.ToUInt32( minVol );
                                aTip.maxVol = Convert.ToUInt32( maxVol );
                                _soeDiTis[key] = aTip;
                            }
                        }
                    }
                    
                    stringLine = sr.ReadLine();

                    if ( stringLine != null )
                    {
                        stringLine = stringLine.TrimEnd();
                        stringLineNoWhiteSpaces = RemoveWhitespaces( stringLine );
                    }
                }
            }
        }

        /// <summary>
        /// Removes only spaces and tabs; other whitespace characters stay in the result.
        /// </summary>
        private string RemoveWhitespaces( string pStringToProcess )
        {
            var result = pStringToProcess.Replace( " ", string.Empty );
            result = result.Replace( '\t'.ToString(), string.Empty );
            return result;
        }
    }
}
