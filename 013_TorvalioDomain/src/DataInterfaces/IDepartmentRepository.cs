/*
 * Declares typed storage for Department objects in a parent, root and leaf tree, with the same set
 * of members as ICategoryRepository. Writes cover two save forms, delete, locale cleanup,
 * reordering and URL-name refresh. Reads take a Culture and return Department lists by parent,
 * root, URL name or leaf status, usually with a sort key and a BoolFilter. Paged overloads take
 * start and end indexes and return a second value through out howManyItems.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IDepartmentRepository
    {
        Department Save( Department department );
        /// <summary>
        /// A second save path beside Save; the declaration does not say how the two differ.
        /// </summary>
        Department SaveWithIdentity( Department department );
        void Delete( string departmentID );
        void DeleteLocalesByCultureID( string cultureID );
        /// <summary>
        /// Reorders within one parent for a given department, while the next method takes only the
        /// parent ID.
        /// </summary>
        void ReArrangeSortOrder( Culture culture, string parentDepartmentID, string departmentID, BoolFilter isEnabled );
        void ReArrangeSortOrderByParentDepartmentID( Culture culture, string parentDepartmentID, BoolFilter isEnabled );
        void UpdateSortOrder( string[] sortedDepartmentIDs );
        Department GetOne( Culture culture, string departmentID );
        Department GetOneByUrlName( Culture culture, string urlName );
        IList<Department> GetAll( Culture culture, String sortBy );
        IList<Department> GetAll( Culture culture, String sortBy, BoolFilter isEnabled );
        /// <summary>
        /// Paged form of GetAll; the two overloads above return whole lists with no count.
        /// </summary>
        IList<Department> GetAll( Culture culture, String sortBy, int startIndex, int endIndex, out int howManyItems );
        IList<Department> GetAllWithoutRootDepartment( Culture culture, String sortBy );
        IList<Department> GetAllLeafDepartment( Culture culture, String sortBy );
        int GetCountAllWithoutRootDepartment();
        IList<Department> GetByParentID( Culture culture, String parentDepartmentID, String sortBy, BoolFilter isEnabled );
        IList<Department> GetByParentID( Culture culture, String parentDepartmentID, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<Department> GetByParentIDAndRootID( Culture culture, String parentDepartmentID, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Department> GetByRootID( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        /// <summary>
        /// Leaf-only, not-leaf and no-product variants of GetByRootID share one parameter list.
        /// </summary>
        IList<Department> GetByRootIDLeafOnly( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Department> GetByRootIDNotLeaf( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Department> GetByRootIDNoProduct( Culture culture, String rootID, String sortBy, BoolFilter isEnabled );
        IList<Department> GetByRootID( Culture culture, String rootID, String sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<Department> GetRootDepartment( Culture culture, String sortBy, BoolFilter isEnabled );
        IList<Department> GetRootDepartment( Culture culture, String sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<Department> GetByParentUrlName( Culture culture, string parentDepartmentName, String sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems );
        IList<ILocale> GetLocales( string departmentID );
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// Takes a parent department ID and an existing string list, and returns a string list.
        /// </summary>
        IList<string> GetLeafFromDepartmentID( string parentDepartmentID, IList<string> list );
        /// <summary>
        /// IsLeaf takes a department ID; the two tests after it take a parent ID and a parent URL
        /// name.
        /// </summary>
        bool IsLeaf( string departmentID );
        bool IsDepartmentIDNotLeaf( string parentDepartmentID );
        bool IsUrlNameNotLeaf( string parentDepartmentUrlName );
        void RefreshUrlName( string departmentID, string name );
        /// <summary>
        /// Answers whether a discount group, given by its ID, is linked to any department.
        /// </summary>
        bool HasDepartmentInDiscountGroup( string discountgroupID );
        /// <summary>
        /// Three unpaged searches: across all departments, within one root, and among root
        /// departments.
        /// </summary>
        IList<Department> SearchDepartment( Culture culture, String sortBy, SearchFilter searchFilter );
        IList<Department> SearchDepartmentByRootID( Culture culture, string sortBy, SearchFilter searchFilter, string rootID );
        IList<Department> SearchRootDepartment( Culture culture, String sortBy, SearchFilter searchFilter );
    }
}
