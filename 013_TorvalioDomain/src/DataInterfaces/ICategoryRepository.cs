/*
 * Declares typed storage for Category objects arranged as a tree with parents, roots and leaves.
 * Writes come in two save forms plus delete, locale cleanup, reordering and URL-name refresh.
 * Reads take a Culture and return Category lists, filtered by parent, root, URL name or leaf
 * status, usually with a sort key and a BoolFilter. Paged overloads add start and end indexes and
 * return a second value through out howManyItems.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICategoryRepository
    {
        Category Save( Category category );
        /// <summary>
        /// A second save path beside Save; the declaration alone does not say how the two differ.
        /// </summary>
        Category SaveWithIdentity( Category category );
        void Delete( string categoryID );
        void DeleteLocalesByCultureID( string cultureID );
        /// <summary>
        /// Reorders within one parent for a given category, while the next method takes only the
        /// parent ID; both take a Culture and a BoolFilter.
        /// </summary>
        void ReArrangeSortOrder( Culture culture, string parentCategoryID, string categoryID, BoolFilter isEnabled );
        void ReArrangeSortOrderByParentCategoryID( Culture culture, string parentCategoryID, BoolFilter isEnabled );
        void UpdateSortOrder( string[] sortedCategoryIDs );
        Category GetOne( Culture culture, string categoryID );
        Category GetOneByUrlName( Culture culture, string urlName );
        IList<Category> GetAll( Culture culture, String sortBy );
        IList<Category> GetAll( Culture culture, String sortBy, BoolFilter isEnabled );
        /// <summary>
        /// Paged form of GetAll; the non-paged overloads above have no out count.
        /// </summary>
        IList<Category> GetAll( Culture culture, String sortBy, int startIndex, int endIndex, out int howManyItems );
        IList<Category> GetAllWithoutRootCategory( Culture culture, String sortBy );
        IList<Category> GetAllLeafCategory( Culture culture, String sortBy );
        int GetCountAllWithoutRootCategory();
        IList<Category> GetByParentID( Culture culture, String parentCategoryID, String sortBy, BoolFilter isEnabled );
        IList<Category> GetByParentID( Culture culture, String parentCategoryID, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<Category> GetByParentIDAndRootID( Culture culture, String parentCategoryID, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Category> GetByRootID( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        /// <summary>
        /// Three variants of GetByRootID, named for leaf-only, not-leaf and no-product selections,
        /// all with the same parameter list.
        /// </summary>
        IList<Category> GetByRootIDLeafOnly( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Category> GetByRootIDNotLeaf( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Category> GetByRootIDNoProduct( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Category> GetByRootID( Culture culture, String rootID, String sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<Category> GetRootCategory( Culture culture, String sortBy, BoolFilter isEnabled );
        IList<Category> GetRootCategory( Culture culture, String sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<Category> GetByParentUrlName( Culture culture, string parentCategoryName, String sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<ILocale> GetLocales( string categoryID );
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// Takes a parent category ID and an existing string list, and returns a string list.
        /// </summary>
        IList<string> GetLeafFromCategoryID( string parentCategoryID, IList<string> list );
        /// <summary>
        /// IsLeaf takes a category ID, while the two tests after it take a parent ID and a parent
        /// URL name.
        /// </summary>
        bool IsLeaf( string categoryID );
        bool IsCategoryIDNotLeaf( string parentCategoryID );
        bool IsUrlNameNotLeaf( string parentCategoryUrlName );
        void RefreshUrlName( string categoryID, string name );
        /// <summary>
        /// Answers whether a discount group, given by its ID, is linked to any category.
        /// </summary>
        bool HasCategoryInDiscountGroup( string discountgroupID );
        /// <summary>
        /// Three searches by SearchFilter: across all categories, within one root, and among root
        /// categories; none of them is paged.
        /// </summary>
        IList<Category> SearchCategory( Culture culture, String sortBy, SearchFilter searchFilter );
        IList<Category> SearchCategoryByRootID( Culture culture, string sortBy, SearchFilter searchFilter, string rootID );
        IList<Category> SearchRootCategory( Culture culture, String sortBy, SearchFilter searchFilter );
    }
}
