// Stand-in for the ASP.NET membership store (SqlMembershipProvider), which opens SQL Server
// itself and so can't run here. Users live in the running process only; passwords are checked
// as given. The configuration entry's "users" attribute ("name:password;...") gives the users a
// process starts with. Members that no caller uses are not supported.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Security;

namespace MembershipStandIn
{
    public class StandInMembershipProvider : MembershipProvider
    {
        private class StoredUser
        {
            public string Email;
            public string Password;
            public bool LockedOut;
            public DateTime Created;
        }

        private static readonly Dictionary<string, StoredUser> _users =
            new Dictionary<string, StoredUser>( StringComparer.OrdinalIgnoreCase );

        public override string ApplicationName { get; set; }

        public override void Initialize( string name, NameValueCollection config )
        {
            string users = config[ "users" ];
            config.Remove( "users" );
            base.Initialize( name, config );
            if ( String.IsNullOrEmpty( users ) )
                return;
            foreach ( string entry in users.Split( new[] { ';' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                string[] user = entry.Split( new[] { ':' }, 2 );
                MembershipCreateStatus status;
                CreateUser( user[ 0 ].Trim(), user[ 1 ], "", null, null, true, null, out status );
            }
        }
        public override int MinRequiredPasswordLength { get { return 7; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 1; } }
        public override bool EnablePasswordReset { get { return true; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        public override int MaxInvalidPasswordAttempts { get { return 5; } }
        public override int PasswordAttemptWindow { get { return 10; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Clear; } }
        public override string PasswordStrengthRegularExpression { get { return ""; } }

        public override MembershipUser CreateUser( string username, string password, string email,
            string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey,
            out MembershipCreateStatus status )
        {
            lock ( _users )
            {
                // Only the length rule is applied here; SqlMembershipProvider also refuses a
                // password with fewer non-alphanumeric characters than
                // MinRequiredNonAlphanumericCharacters.
                if ( String.IsNullOrEmpty( username ) )
                    status = MembershipCreateStatus.InvalidUserName;
                else if ( password == null || password.Length < MinRequiredPasswordLength )
                    status = MembershipCreateStatus.InvalidPassword;
                else if ( _users.ContainsKey( username ) )
                    status = MembershipCreateStatus.DuplicateUserName;
                else
                {
                    StoredUser user = new StoredUser();
                    user.Email = email;
                    user.Password = password;
                    user.Created = DateTime.Now;
                    _users[ username ] = user;
                    status = MembershipCreateStatus.Success;
                    return ToMembershipUser( username, user );
                }
                return null;
            }
        }

        public override bool DeleteUser( string username, bool deleteAllRelatedData )
        {
            lock ( _users )
            {
                StandInRoleProvider.RemoveUser( username );
                return _users.Remove( username );
            }
        }

        public override MembershipUser GetUser( string username, bool userIsOnline )
        {
            lock ( _users )
            {
                StoredUser user;
                if ( username == null || !_users.TryGetValue( username, out user ) )
                    return null;
                return ToMembershipUser( username, user );
            }
        }

        public override bool ValidateUser( string username, string password )
        {
            lock ( _users )
            {
                StoredUser user;
                // Failures are not counted, so no user is ever locked out, and isApproved is
                // ignored. SqlMembershipProvider refuses unapproved users and locks a user out
                // after MaxInvalidPasswordAttempts failures.
                return username != null && _users.TryGetValue( username, out user ) &&
                    !user.LockedOut && user.Password == password;
            }
        }

        public override bool UnlockUser( string userName )
        {
            lock ( _users )
            {
                StoredUser user;
                if ( !_users.TryGetValue( userName, out user ) )
                    return false;
                user.LockedOut = false;
                return true;
            }
        }

        public override string ResetPassword( string username, string answer )
        {
            lock ( _users )
            {
                StoredUser user;
                if ( !_users.TryGetValue( username, out user ) )
                    throw new MembershipPasswordException( "The user " + username + " does not exist." );
                user.Password = Membership.GeneratePassword( 16, MinRequiredNonAlphanumericCharacters );
                return user.Password;
            }
        }

        private MembershipUser ToMembershipUser( string username, StoredUser user )
        {
            // The provider user key is the user name here; SqlMembershipProvider uses a Guid.
            return new MembershipUser( Name, username, username, user.Email, "", "", true, user.LockedOut,
                user.Created, user.Created, user.Created, user.Created, DateTime.MinValue );
        }

        public override bool ChangePassword( string username, string oldPassword, string newPassword )
        { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer( string username, string password,
            string newPasswordQuestion, string newPasswordAnswer )
        { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail( string emailToMatch, int pageIndex,
            int pageSize, out int totalRecords )
        { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName( string usernameToMatch, int pageIndex,
            int pageSize, out int totalRecords )
        { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers( int pageIndex, int pageSize, out int totalRecords )
        { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline()
        { throw new NotSupportedException(); }
        public override string GetPassword( string username, string answer )
        { throw new NotSupportedException(); }
        public override MembershipUser GetUser( object providerUserKey, bool userIsOnline )
        { return GetUser( providerUserKey as string, userIsOnline ); }
        public override string GetUserNameByEmail( string email )
        { throw new NotSupportedException(); }
        public override void UpdateUser( MembershipUser user )
        { throw new NotSupportedException(); }
    }
}
