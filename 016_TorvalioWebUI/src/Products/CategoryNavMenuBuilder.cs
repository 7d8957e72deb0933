/*
 * Builds a tree of ASP.NET menu items from the category hierarchy. CreateMenuItemTree makes an
 * item for one category. For a category that has children, it calls PopulateCategories, which
 * loads the visible children in sort order and calls CreateMenuItemTree again for each. The
 * culture, URL callback and depth limit set in the constructor are shared by every level of this
 * recursion.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Torvalio.Domain;
using Torvalio.Domain.Products;

namespace Torvalio.WebUI.Products
{
    public class CategoryNavMenuBuilder
    {
        public delegate string GetCategoryUrlFunc( object categoryID, object urlName );

        Culture _culture;
        GetCategoryUrlFunc _getCategoryUrl;
        int _maxNodeDepth;

        private void PopulateCategories( int nodeDepth, MenuItem item, string parentCategoryID )
        {
            IList<Category> categories = DataAccessContext.CategoryRepository.GetByParentID( _culture, parentCategoryID, "SortOrder", BoolFilter.ShowTrue );
            foreach ( Category category in categories )
            {
                item.ChildItems.Add( CreateMenuItemTree( nodeDepth, category ) );
            }
        }

        public CategoryNavMenuBuilder( Culture culture, GetCategoryUrlFunc getCategoryUrl, int maxNodeDepth )
        {
            _culture = culture;
            _getCategoryUrl = getCategoryUrl;
            _maxNodeDepth = maxNodeDepth;
        }

        /// <summary>
        /// The caller chooses the starting depth, and it counts toward the limit. Every item gets
        /// its URL from the callback, but only a category with children can have items added
        /// beneath it.
        /// </summary>
        public MenuItem CreateMenuItemTree( int nodeDepth, Category category )
        {
            MenuItem menuItem = new MenuItem();

            menuItem.Text = category.Name;
            menuItem.Value = category.CategoryID;
            if ( !DataAccessContext.CategoryRepository.IsCategoryIDNotLeaf( category.CategoryID ) )
            {
                menuItem.NavigateUrl = _getCategoryUrl( category.CategoryID, category.UrlName );
            }
            else
            {
                menuItem.NavigateUrl = _getCategoryUrl( category.CategoryID, category.UrlName );
                // Children are loaded only below the limit. Example: with maxNodeDepth 2 and a
                // start depth of 1, the children are added at depth 2, and they are not expanded
                // because 2 < 2 fails.
                if ( nodeDepth < _maxNodeDepth )
                    PopulateCategories( nodeDepth + 1, menuItem, category.CategoryID );
            }
            return menuItem;
        }
    }
}
