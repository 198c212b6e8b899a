/*
 * Pairs a membership user with an image file name and a preferred locale for serialization. The
 * constructors that take a user reject a null user or a null file name, and the one-argument form
 * uses an empty file name. The parameterless constructor and the setters accept null values.
 */
using System;
using Garlario.UserManagement.Security;

namespace Garlario.TELDARA.Shared.Parameters
{
	[Serializable]
	public class UserInfo
	{
		private MembershipUser _umsUser = null;
		private string _imageFilename = String.Empty;
        /// <summary>
        /// Empty until set; nothing here checks its format.
        /// </summary>
        private string _preferredLocale = String.Empty;

		#region Constructors
		public UserInfo()
		{}

		public UserInfo(MembershipUser userInfo, string fileName)
		{
			if (userInfo == null)
			{
				throw new ArgumentNullException("Parameter 'userInfo' must not be null.");
			}

			if (fileName == null)
			{
				throw new ArgumentNullException("Parameter 'fileName' must not be null.");
			}

			_umsUser = userInfo;
			_imageFilename = fileName;
		}

		public UserInfo(MembershipUser userInfo) 
			: this(userInfo, String.Empty) 
		{}
		#endregion Constructors

		#region Properties
		public string ImageFilename 
		{
			get { return _imageFilename; }
			set { _imageFilename = value; }
		}

		public MembershipUser UmsUser 
		{
			get {return _umsUser; }
			set { _umsUser = value; }
		}

        public string PreferredLocale
        {
            get { return _preferredLocale;  }
            set { _preferredLocale = value; }
        }

		#endregion Properties
	}
}
