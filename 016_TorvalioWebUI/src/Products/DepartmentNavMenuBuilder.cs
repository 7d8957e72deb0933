/*
 * Turns the department hierarchy into a tree of ASP.NET menu items. Each department becomes an
 * item whose link comes from the URL callback. A department with children gets its visible
 * children, loaded in sort order for the stored culture, added beneath it until the depth limit is
 * reached. The public entry point always starts the recursion at depth 1, so the depth overload
 * stays private.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Torvalio.Domain;
using Torvalio.Domain.Products;

namespace Torvalio.WebUI.Products
{
    public class DepartmentNavMenuBuilder
    {
        public delegate string GetDepartmentUrlFunc( object departmentID, object urlName );

        Culture _culture;
        GetDepartmentUrlFunc _getDepartmentUrl;
        int _maxNodeDepth;

        private void PopulateDepartments( int nodeDepth, MenuItem item, string parentDepartmentID )
        {
            IList<Department> departments = DataAccessContext.DepartmentRepository.GetByParentID( _culture, parentDepartmentID, "SortOrder", BoolFilter.ShowTrue);
            foreach ( Department department in departments )
            {
                item.ChildItems.Add( CreateMenuItemTree( nodeDepth, department ) );
            }
        }

        private MenuItem CreateMenuItemTree( int nodeDepth, Department department )
        {
            MenuItem menuItem = new MenuItem();

            menuItem.Text = department.Name;
            menuItem.Value = department.DepartmentID;
            // A leaf department gets its URL and no children, and no query for child departments
            // is made for it.
            if ( !DataAccessContext.DepartmentRepository.IsDepartmentIDNotLeaf( department.DepartmentID ) )
            {
                menuItem.NavigateUrl = _getDepartmentUrl( department.DepartmentID, department.UrlName );
            }
            else
            {
                menuItem.NavigateUrl = _getDepartmentUrl( department.DepartmentID, department.UrlName );
                // Example: with maxNodeDepth 3, items at depths 1 and 2 get children loaded, and
                // items at depth 3 stay without children because 3 < 3 fails.
                if ( nodeDepth < _maxNodeDepth )
                    PopulateDepartments( nodeDepth + 1, menuItem, department.DepartmentID );
            }
            return menuItem;
        }

        public DepartmentNavMenuBuilder( Culture culture, GetDepartmentUrlFunc getDepartmentUrl, int maxNodeDepth )
        {
            _culture = culture;
            _getDepartmentUrl = getDepartmentUrl;
            _maxNodeDepth = maxNodeDepth;
        }

        public MenuItem CreateMenuItemTree( Department department )
        {
            return CreateMenuItemTree( 1, department );
        }
    }
}
