/*
 * Plain data holder for one admin menu page: its name, parent page, enabled flag, the page it
 * relies on, and its breadcrumb name.
 */
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public class AdminMenuPageDetails
    {
        private string _menuPageName;
        /// <summary>
        /// The property is MenuParentPageName while the table column is ParentMenuPageName, so any
        /// mapping code has to pair them by hand.
        /// </summary>
        private string _menuParentPageName;
        private bool _isEnabled;
        private string _reliantOn;
        private string _breadcrumbName;

        public string MenuPageName
        {
            get { return _menuPageName; }
            set { _menuPageName = value; }
        }

        public string MenuParentPageName
        {
            get { return _menuParentPageName; }
            set { _menuParentPageName = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public string ReliantOn
        {
            get { return _reliantOn; }
            set { _reliantOn = value; }
        }

        public string BreadcrumbName
        {
            get { return _breadcrumbName; }
            set { _breadcrumbName = value; }
        }
    }
}
