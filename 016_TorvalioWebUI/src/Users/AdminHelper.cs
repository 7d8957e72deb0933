/*
 * Wraps page permission checks for one admin user. LoadByUserName looks up the admin ID for the
 * user name in the admin repository and builds an AdminPermission for that ID. CanViewPage and
 * CanModifyPage pass the URL on to that object.
 */
using System.Security.Principal;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.WebAppLib;
using Torvalio.WebUI.DataAccessCache;

namespace Torvalio.WebUI.Users
{
	public class AdminHelper
	{
		string _userName;
		string _adminID;

        AdminPermission _permission;

		/// <summary>
		/// This constructor leaves _permission null, so the page checks need a helper made by
		/// LoadByUserName.
		/// </summary>
		public AdminHelper()
		{
		}

		public static AdminHelper LoadByUserName( string userName )
		{
			AdminHelper helper = new AdminHelper();
			helper._userName = userName;
			helper._adminID = DataAccessContext.AdminRepository.GetIDFromUserName( userName );
			helper._permission = new AdminPermission( helper._adminID );
			return helper;
		}

        public bool CanModifyPage( string url )
        {
            return _permission.CanModifyPage( url );
        }

        public bool CanViewPage( string url )
        {
            return _permission.CanViewPage( url );
        }
	}
}
