/*
 * Holds who last changed a record and when, used by Hardware and Software.
 */
using System;

namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class Audit
    {
        public string ModifiedBy { get; set; }
        public DateTime LastModified { get; set; }
    }
}
