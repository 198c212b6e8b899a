namespace Garlario.UserManagement.Security
{
    /// <summary>
    /// Access to the logged-in users.
    /// </summary>
    public static class Membership
    {
        /// <summary>
        /// Takes over the login another application deposited under depositName; with
        /// removeDeposit the deposit is used up. Returns null when no login is deposited.
        /// </summary>
        public static MembershipUser TakeOverLogin(string depositName, bool removeDeposit)
        {
            string userName = LoginDeposit.Read(depositName);
            if (userName == null)
            {
                return null;
            }
            if (removeDeposit)
            {
                LoginDeposit.Remove(depositName);
            }
            return new MembershipUser(userName);
        }
    }
}
