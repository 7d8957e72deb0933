// Stand-in for the ASP.NET role store (SqlRoleProvider), which opens SQL Server itself and so
// can't run here. Roles and their members live in the running process only; adding a user to a
// role that is not there yet creates it. The configuration entry's "roles" attribute
// ("role:user,user;...") gives the members a process starts with. Members that no caller uses
// are not supported.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.Security;

namespace MembershipStandIn
{
    public class StandInRoleProvider : RoleProvider
    {
        private static readonly Dictionary<string, HashSet<string>> _roles =
            new Dictionary<string, HashSet<string>>( StringComparer.OrdinalIgnoreCase );

        public override string ApplicationName { get; set; }

        public override void Initialize( string name, NameValueCollection config )
        {
            string roles = config[ "roles" ];
            config.Remove( "roles" );
            base.Initialize( name, config );
            if ( String.IsNullOrEmpty( roles ) )
                return;
            foreach ( string entry in roles.Split( new[] { ';' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                string[] role = entry.Split( new[] { ':' }, 2 );
                AddUsersToRoles( role[ 1 ].Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ), new[] { role[ 0 ].Trim() } );
            }
        }

        public override void AddUsersToRoles( string[] usernames, string[] roleNames )
        {
            lock ( _roles )
            {
                foreach ( string roleName in roleNames )
                {
                    HashSet<string> members;
                    if ( !_roles.TryGetValue( roleName, out members ) )
                    {
                        members = new HashSet<string>( StringComparer.OrdinalIgnoreCase );
                        _roles[ roleName ] = members;
                    }
                    // A user already in the role is passed over here; SqlRoleProvider throws a
                    // ProviderException instead.
                    members.UnionWith( usernames );
                }
            }
        }

        public override bool IsUserInRole( string username, string roleName )
        {
            lock ( _roles )
            {
                HashSet<string> members;
                return _roles.TryGetValue( roleName, out members ) && members.Contains( username );
            }
        }

        public override string[] GetRolesForUser( string username )
        {
            lock ( _roles )
                return _roles.Where( role => role.Value.Contains( username ) ).Select( role => role.Key ).ToArray();
        }

        public override bool RoleExists( string roleName )
        {
            lock ( _roles )
                return _roles.ContainsKey( roleName );
        }

        internal static void RemoveUser( string username )
        {
            lock ( _roles )
            {
                foreach ( HashSet<string> members in _roles.Values )
                    members.Remove( username );
            }
        }

        public override void CreateRole( string roleName )
        { throw new NotSupportedException(); }
        public override bool DeleteRole( string roleName, bool throwOnPopulatedRole )
        { throw new NotSupportedException(); }
        public override string[] FindUsersInRole( string roleName, string usernameToMatch )
        { throw new NotSupportedException(); }
        public override string[] GetAllRoles()
        { throw new NotSupportedException(); }
        public override string[] GetUsersInRole( string roleName )
        { throw new NotSupportedException(); }
        public override void RemoveUsersFromRoles( string[] usernames, string[] roleNames )
        { throw new NotSupportedException(); }
    }
}
