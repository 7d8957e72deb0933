using System.Web.Security;
using Torvalio.Shared.Domain.SystemServices;

namespace Torvalio.Shared.SystemServices
{
    public class SystemMembership : IMembership
    {
        #region IMembership Members

        public IMembershipUser GetUser( string userName )
        {
            // Passing false leaves the user's last-activity time unchanged. An unknown name
            // returns null, which is passed on to the caller unwrapped.
            MembershipUser accountUser = Membership.GetUser(userName,false);
            if (accountUser == null)
            {
                return null;
            }

            return new SystemMembershipUser(accountUser);
        }

        #endregion
    }
}
