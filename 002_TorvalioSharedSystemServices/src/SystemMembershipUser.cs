/*
 * Wraps an ASP.NET MembershipUser so callers can unlock the account, reset its password or check a
 * password through the configured membership provider.
 */
using System.Web.Security;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Shared.SystemServices
{
    public class SystemMembershipUser : IMembershipUser
    {
        private MembershipUser _user;

        public SystemMembershipUser( MembershipUser user )
        {
            // SystemMembership wraps only users it found; a null user makes every member throw
            // NullReferenceException.
            _user = user;
        }

        #region IMembershipUser Members

        public void UnlockUser()
        {
            _user.UnlockUser();
        }

        public string ResetPassword()
        {
            // Returns the new password generated by the membership provider.
            return _user.ResetPassword();
        }
        
        public bool VerifyPassword( string password )
        {
            // Checks by user name through the static Membership provider rather than the wrapped
            // object, so the answer comes from the stored credentials.
            return Membership.ValidateUser( _user.UserName, password );
        }

        #endregion
    }
}
