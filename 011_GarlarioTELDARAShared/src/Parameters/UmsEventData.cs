/*
 * Describes a user-login event as a login name and a reason. The parameterless constructor leaves
 * the name empty and the reason at Unknown, the first enum member. The two-argument constructor
 * rejects a null or empty name, while the property setters accept any value.
 */
using System;

namespace Garlario.TELDARA.Shared.Parameters
{
    [Serializable()]
    public class UmsEventData
    {
        /// <summary>
        /// Unknown is the first member, so it is the value of a reason that was never set.
        /// </summary>
        public enum EventReason
        {
            Unknown,
            LoginBlocked,
            LoginTakenOver,
            UserLoggedIn
        }
        //***********************
        private string _userLoginName = string.Empty;
        private EventReason _reason;
        //********* properties********************
        public EventReason Reason
        {
            get { return this._reason; }
            set { _reason = value; }
        }
        public string UserLoginName
        {
            get { return this._userLoginName; }
            set { this._userLoginName = value; }
        }
        //***********************
        public UmsEventData()
        {}//..ctor
        public UmsEventData(string userLoginName, EventReason reason)
        {
            // Empty is rejected as well as null, so a name set through this constructor is never
            // blank.
            if(string.IsNullOrEmpty(userLoginName))
            {
                string msg = "Parameter 'userLoginName' must not be null or empty.";
                throw new ArgumentException(msg);
            }
            _reason = reason;
            _userLoginName = userLoginName;
        }//..ctor
    }//class UmsEventData
}
