/*
 * Declares category queries that return raw DataTable results rather than typed objects, alongside
 * a few commands for deleting, reordering and renaming. Most reads take a Culture first, then
 * narrow by parent, root, URL name, department or store, and often a sort key and a BoolFilter.
 * Several members share names with ICategoryRepository but return tables instead of Category
 * lists. Callers must read the returned columns themselves, so a column change in an
 * implementation reaches them directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataSources;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICategoryHelperRepository
    {
        void Delete( string categoryID );
        void DeleteLocalesByCultureID( string cultureID );
        /// <summary>
        /// Takes only category IDs, unlike the overload at the end of the interface, which also
        /// takes a category ID and sorted product IDs.
        /// </summary>
        void UpdateSortOrder( string[] sortedCategoryIDs );
        DataTable GetOne( Culture culture, String categoryID );
        DataTable GetOneByUrlName( Culture culture, String urlName );
        DataTable GetAll( Culture culture, String sortBy );
        DataTable GetAll( Culture culture, String sortBy, BoolFilter isEnabled );
        DataTable GetAllWithoutRootCategory( Culture culture, String sortBy );
        DataTable GetByParentID( Culture culture, String parentID, String sortBy, BoolFilter isEnabled );
        DataTable GetByParentIDAndRootID( Culture culture, String parentCategoryID, String rootID, String sortBy, BoolFilter isEnabled );
        DataTable GetByRootID( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        DataTable GetRootCategory( Culture culture, String sortBy, BoolFilter isEnabled );
        /// <summary>
        /// Takes start and end indexes but, unlike the ICategoryRepository method of the same name,
        /// declares no out parameter for a count.
        /// </summary>
        DataTable GetByParentUrlName( Culture culture, string parentName, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex );
        DataTable GetLocales( string ID );
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// IsLeaf and IsNotLeaf both take a parent ID and are declared separately, so an
        /// implementation could make them disagree.
        /// </summary>
        bool IsLeaf( string parentID );
        bool IsNotLeaf( string parentID );
        bool IsUrlNameNotLeaf( string parentCategoryUrlName );
        void RefreshUrlName( string categoryID, string name );
        bool HasItInDiscountGroup( string discountgroupID );
        DataTable SearchByRootID( Culture culture, String sortBy, SearchFilter searchFilter, String rootID );
        DataTable SearchRoot( Culture culture, String sortBy, SearchFilter searchFilter );
        /// <summary>
        /// Three overloads of the same query: this one adds isIncludeProductKit and index bounds,
        /// the next drops isIncludeProductKit, and the third also drops the bounds.
        /// </summary>
        DataTable GetByCategoryDepartmentID( Culture culture, string categorydepartmentID,
            string sortBy, BoolFilter isEnabled, bool isIncludeProductKit, string storeID, int startIndex, int endIndex );
        DataTable GetByCategoryDepartmentID( Culture culture, string categorydepartmentID,
            string sortBy, BoolFilter isEnabled, string storeID, int startIndex, int endIndex );
        DataTable GetByCategoryDepartmentID( Culture culture, string categorydepartmentID,
            string sortBy, BoolFilter isEnabled, string storeID );
        /// <summary>
        /// Takes a result count, a stock value, a flag for stock inventory control, store and root
        /// IDs, and a string passed as enabledListCondition.
        /// </summary>
        DataTable GetAllByBestSelling( Culture culture, int numberOfResult,
            int outOfStockValue, bool useStockInventoryControl, string storeID,
            string rootID, string enabledListCondition, bool isIncludeProductKit );
        /// <summary>
        /// Same parameter list as GetAllByBestSelling, with the count given as
        /// numberOfRandomProducts.
        /// </summary>
        DataTable GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue,
            bool useStockInventoryControl, string storeID, string rootID, string enabledListCondition, bool isIncludeProductKit );
        /// <summary>
        /// Overloads the earlier UpdateSortOrder; this form orders product IDs within one category
        /// rather than ordering categories themselves.
        /// </summary>
        void UpdateSortOrder( string categoryID, string[] sortedProductIDs );
    }
}
