using System;

namespace Garlario.UserManagement.Security
{
    /// <summary>
    /// A user known to the user management.
    /// </summary>
    [Serializable]
    public class MembershipUser
    {
        private readonly string _userName;

        public MembershipUser(string userName)
        {
            _userName = userName;
        }

        public string UserName
        {
            get { return _userName; }
        }
    }
}
