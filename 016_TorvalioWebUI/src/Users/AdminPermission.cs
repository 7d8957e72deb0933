/*
 * Decides whether an admin may view or modify an admin page given by URL. The URL is cut down to
 * its lower-cased file name. Names in the always-accessible list pass with no lookup. Any other
 * page is looked up in the admin's cached permission rows. A page without a row of its own takes
 * its parent's permission from the English menu-page table, moving up the tree until a row is
 * found or the page is unknown. CanViewPage and CanModifyPage differ only in the column they read:
 * ViewMode or ModifyMode.
 */
using System;
using System.Data;
using Torvalio;
using Torvalio.WebUI.DataAccessCache;
using Torvalio.WebAppLib;
using Torvalio.Shared.Utilities;

namespace Torvalio.WebUI.Users
{
	public class AdminPermission
	{
        /// <summary>
        /// These are bare names with no extension, and the match ignores case, so "default.aspx"
        /// matches "Default".
        /// </summary>
        string[] _alwaysAccessiblePages = new string[]{
            "Default", "GenericError", "AdminError", "AdminMessage", "AdminConfig", "SecurityWarning", "Help" };

		string _adminID;

        /// <summary>
        /// Cuts at the first dot, so "a.b.aspx" becomes "a".
        /// </summary>
        string RemoveFileExtension( string fileName )
        {
            int index;

            index = fileName.IndexOf( '.' );
            if ( index == -1 )
                return fileName;
            return fileName.Substring( 0, index );
        }

        /// <summary>
        /// Keeps the text after the last slash, lower-cases it and drops the query string. For
        /// example, "/Admin/Default.aspx?id=3" gives "default.aspx".
        /// </summary>
        string GetPageName( string url )
        {
            string fullpath;
            string[] pathResult;
            int lastindex;
            char[] delimiter = new char[ 1 ];

            string pageName;
            string[] paramResult;

            fullpath = url;

            delimiter[ 0 ] = '/';
            pathResult = fullpath.Split( delimiter );

            lastindex = pathResult.GetUpperBound( 0 );
            pageName = pathResult[ lastindex ].ToString().ToLower();

            delimiter[ 0 ] = '?';
            paramResult = pageName.Split( delimiter );

            return paramResult[ 0 ];
        }

        bool PageRequiresPermission( string url )
        {
            foreach ( string pageName in _alwaysAccessiblePages )
            {
                if ( string.Compare( pageName, RemoveFileExtension( GetPageName( url ) ), true ) == 0 )
                    return false;
            }

            return true;
        }

        bool GetPermissionByMenuPageName( string menuPageName, string attributeName )
        {
            DataTable dt = AdminMenuPermissionAccessCache.Instance.GetAllByAdminID( _adminID );
            DataTable menu = AdminMenuPageAccessCache.Instance.GetAll( CultureIDs.English );
            DataRow[] dr;
            DataRow[] menuRow;

            // Permission and menu rows hold .ascx names, so "productlist.aspx" is looked up as
            // "productlist.ascx".
            menuPageName = menuPageName.Replace( ".aspx", ".ascx" );
            // Apostrophes are doubled so that the name stays one quoted literal in the Select
            // filter.
            string filterName = menuPageName.Replace( "'", "''" );
            dr = dt.Select( string.Format( "MenuPageName = '{0}'", filterName ) );

            if ( dr.Length > 0 )
            {
                return ConvertUtilities.ToBoolean( dr[ 0 ][ attributeName ] );
            }
            else
            {
                menuRow = menu.Select( string.Format( "MenuPageName = '{0}'", filterName ) );
                if ( menuRow.Length > 0 )
                {
                    // With no permission row, the page inherits its parent's value. If the parent
                    // has no row either, the grandparent's value is used, and so on up the tree.
                    return GetPermissionByMenuPageName( menuRow[ 0 ][ "ParentMenuPageName" ].ToString(), attributeName );
                }
                else
                {
                    // A page found in neither table is denied.
                    return false;
                }
            }
        }

        bool GetPermissionAttribute( string url, string attributeName )
        {
            if ( PageRequiresPermission( url ) )
            {
                return GetPermissionByMenuPageName( GetPageName( url ), attributeName );
            }
            else
            {
                return true;
            }
        }


		public AdminPermission( string adminID )
		{
			_adminID = adminID;
		}

        public bool CanViewPage( string url )
        {
            return GetPermissionAttribute( url, "ViewMode" );
        }

        public bool CanModifyPage( string url )
        {
            return GetPermissionAttribute( url, "ModifyMode" );
        }
	}
}
