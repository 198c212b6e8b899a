using System;
using System.IO;

namespace Garlario.MCS
{
    /// <summary>
    /// Where the XML schemas of the messages are, and whether received messages are validated
    /// against them.
    /// </summary>
    public class SchemaLocationProvider
    {
        private string _schemaLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas");
        private bool _useXMLValidating = true;

        public string SchemaLocation
        {
            get { return _schemaLocation; }
            set { _schemaLocation = value; }
        }

        public bool UseXMLValidating
        {
            get { return _useXMLValidating; }
            set { _useXMLValidating = value; }
        }
    }
}
