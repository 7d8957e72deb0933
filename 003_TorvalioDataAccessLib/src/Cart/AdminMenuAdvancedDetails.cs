/*
 * Plain data holder for one admin menu entry. It combines the base key, parent key, page name,
 * sort order and enabled flag with the culture-specific name and description.
 * AdminMenuAdvancedAccess.GetDetails fills it from a query row, or returns it unfilled when
 * nothing matches.
 */
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public class AdminMenuAdvancedDetails
    {
        /// <summary>
        /// On an object returned for a missing key the strings stay null, so checking MenuKey tells
        /// an empty result from a real entry.
        /// </summary>
        private string _menuKey;
        private string _parentMenuKey;
        private string _pageName;
        /// <summary>
        /// Defaults to 0, and _isEnabled to false, when no row was found.
        /// </summary>
        private int _sortOrder;
        private bool _isEnabled;
        private string _menuName;
        private string _menuDescription;

        public string MenuKey
        {
            get { return _menuKey; }
            set { _menuKey = value; }
        }

        public string ParentMenuKey
        {
            get { return _parentMenuKey; }
            set { _parentMenuKey = value; }
        }

        public string PageName
        {
            get { return _pageName; }
            set { _pageName = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
    
        public string MenuName
        {
            get { return _menuName; }
            set { _menuName = value; }
        }

        public string MenuDescription
        {
            get { return _menuDescription; }
            set { _menuDescription = value; }
        }
    }
}
