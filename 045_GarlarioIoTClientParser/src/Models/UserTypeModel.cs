using System.Collections.Generic;

namespace Garlario.IoT.Client.Parser.Models
{
    /// <summary>
    /// Answer of the user type query: one row per entity, read for its RegistrationType.
    /// </summary>
    public class UserTypeModel
    {
        public List<UserTypeRow> rows { get; set; }
    }

    public class UserTypeRow
    {
        public string RegistrationType { get; set; }
    }
}
