/*
 * Issues session tickets for the web service. It first checks the site license and then, unless
 * bypass mode was requested at construction, the caller's credentials. Login returns a ticket from
 * WcfSessionPool that later requests present, and Logout removes that ticket from the pool.
 */
using System;
using Torvalio.Domain;
using Torvalio.WebAppLib;
using Torvalio.Shared.DataAccess;

namespace Torvalio.WebServices.Security
{
    public class SecurityServices : ISecurityService
    {
        /// <summary>
        /// When true, Login skips the role, password and configured-user checks. The parameterless
        /// constructor leaves it false.
        /// </summary>
        private bool _isByPass = false;

        public SecurityServices( bool byPass )
        {
            _isByPass = byPass;
        }

        public SecurityServices() { }

        private bool IsAuthenticateUser( string userName )
        {
            if ( System.Web.Security.Roles.IsUserInRole( userName, "Administrators" ) )
                return true;

            return false;
        }

        public string Login( string UserName, string Password )
        {
            try
            {
                // The license check runs even in bypass mode, so an unlicensed site never receives
                // a ticket.
                if ( !Torvalio.Deluxe.Domain.KeyUtilities.IsDeluxeLicense( DataAccessHelper.DomainRegistrationkey, DataAccessHelper.DomainName ) )
                    return string.Empty;

                if ( !_isByPass )
                {
                    // All three checks must pass: membership of the Administrators role, a valid
                    // password, and a case-insensitive match with the WebServiceAdminUser setting.
                    if ( !IsAuthenticateUser( UserName ) ||
                        !System.Web.Security.Membership.ValidateUser( UserName, Password ) ||
                        DataAccessContext.Configurations.GetValue( "WebServiceAdminUser" ).ToLower() != UserName.ToLower() )
                    {
                        return string.Empty;
                    }
                }

                string ticket = Security.WcfSessionPool.CreateSession();
                return ticket;
            }
            catch ( Exception )
            {
                // Every failure, including an exception, comes back as an empty string, so callers
                // test for empty rather than catching.
                return string.Empty;
            }
        }

        public void Logout( string Ticket )
        {
            WcfSessionPool.DeleteSession( Ticket );
        }
    }
}
