/*
 * Holds one instrument's name, list of sizes and log paths. Each setter checks the new value and
 * throws ArgumentException when it is rejected. The assignment comes only after the check, so a
 * rejected value never replaces the stored one. Properties that were never set return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;


namespace Garlario.IoT.Client.Common.Contracts
{
    public class InstrumentInfo
    {
        private const int MAX_COUNT_OF_INSTRUMENT_SIZES = 30;
        private List<int> _instrumentSize;
        private string _defaultLogPath;
        private string _applicationLogPath;
        private string _name;

        /// <summary>
        /// A name starts with a letter or underscore, followed by 1 to 29 word characters, so it is
        /// 2 to 30 characters in total: "ab" passes, while "a" and "1ab" throw.
        /// </summary>
        private readonly Regex _instrumentNameRegex = new Regex("^[a-zA-Z_]\\w{1,29}$");

        public List<int> InstrumentSizes
        {
            get
            {
                return _instrumentSize;
            }

            set
            {
                // A null list or one with more than 30 entries throws, and exactly 30 is accepted.
                // The list is stored by reference, not copied.
                if (value != null && value.Count <= MAX_COUNT_OF_INSTRUMENT_SIZES)
                    _instrumentSize = value;
                else
                    throw new ArgumentException(string.Format("Instrument size {0} is too long. Max 30 characters are allowed.", value));

            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_instrumentNameRegex.IsMatch(value))
                    _name = value;
                else
                    throw new ArgumentException("Instrument name " + value + " is invalid.");
            }
        }

        public string DefaultLogPath
        {
            get
            {
                return _defaultLogPath;
            }
            set
            {
                try
                {
                    // Called only to validate the path: its result is discarded, and any exception
                    // it throws is rethrown as ArgumentException. A relative path such as "logs"
                    // gets past this step but then fails the rooted check.
                    Path.GetFullPath(value);
                }
                catch
                {
                    throw new ArgumentException("Default Log path " + value + " is invalid");
                }

                if (!Path.IsPathRooted(value))
                    throw new ArgumentException("Default Log path " + value + " is invalid");
                _defaultLogPath = value;
            }
        }

        public string ApplicationLogPath
        {
            get
            {
                return _applicationLogPath;
            }
            set
            {
                // An empty string skips validation and is stored. Any other value must resolve and
                // be rooted, as DefaultLogPath must.
                if (value != string.Empty)
                {
                    try
                    {
                        Path.GetFullPath(value);
                    }
                    catch
                    {
                        throw new ArgumentException("Application Log path " + value + " is invalid.");
                    }

                    if (!Path.IsPathRooted(value))
                        throw new ArgumentException("Application Log path " + value + " is invalid.");
                }
                _applicationLogPath = value;
            }
        }
    }
}
