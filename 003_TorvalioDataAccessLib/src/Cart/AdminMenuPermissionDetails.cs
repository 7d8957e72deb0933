/*
 * Holds one admin's permission on one menu page: the admin ID, the page name, and whether viewing
 * and modifying are allowed. AdminMenuPermissionAccess fills it from the first row found, or
 * leaves null strings and false flags when none matches.
 */
using System.Data.Common;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public class AdminMenuPermissionDetails
    {
        private string _adminID;
        private string _menuPageName;
        private bool _viewMode;
        private bool _modifyMode;

        public string AdminID
        {
            get { return _adminID; }
            set { _adminID = value; }
        }

        public string MenuPageName
        {
            get { return _menuPageName; }
            set { _menuPageName = value; }
        }

        public bool ViewMode
        {
            get { return _viewMode; }
            set { _viewMode = value; }
        }

        public bool ModifyMode
        {
            get { return _modifyMode; }
            set { _modifyMode = value; }
        }
    }
}
