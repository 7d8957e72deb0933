/*
 * Models a department that links to its parent through ParentDepartmentID and carries localized
 * text in the locale collection it inherits from BaseCategory. Path text, breadcrumbs and the
 * parent-visibility check all climb the parent chain with one repository lookup per level. The two
 * path walks stop at "0" or the inherited RootID, the breadcrumb walk stops only at "0", and the
 * visibility check stops at the given root ID. Meta text starts from a store-wide configuration
 * template, gets department values filled in by SeoVariable, and is then passed to the base
 * overloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Torvalio.Domain.Base;
using Torvalio.Domain.Configurations;

namespace Torvalio.Domain.Products
{
    public class Department : BaseCategory
    {
        // Privates

        private string _departmentID = "0";
        /// <summary>
        /// "0" is the value that ends every upward walk in this class, so a new department with no
        /// parent yields empty paths and a one-item breadcrumb.
        /// </summary>
        private string _parentDepartmentID = "0";
        private string _departmentListLayoutPath = String.Empty;

        // Constructors

        public Department( Culture defaultCulture )
            : base( defaultCulture )
        {
        }

        public Department()
            : base()
        {
        }

        // Static

        public static Department Null
        {
            get { return NullDepartment.Instance; }
        }

        // Properties

        public string DepartmentID
        {
            get { return _departmentID; }
            set { _departmentID = value; }
        }

        public string ParentDepartmentID
        {
            get { return _parentDepartmentID; }
            set { _parentDepartmentID = value; }
        }

        public string DepartmentListLayoutPath
        {
            get { return _departmentListLayoutPath; }
            set { _departmentListLayoutPath = value; }
        }

        // Methods

        public override object Clone()
        {
            // MemberwiseClone copies the fields shallowly. The next line gives the copy its own
            // locale collection object, so editing the copy's localized text does not go through
            // the original's collection.
            Department result = (Department) MemberwiseClone();
            result._locales = (LocaleCollection<BaseCategoryLocale>) Locales.Clone();

            return result;
        }

        //method CreateParentDepartmentPathList will return full path without last department
        public string CreateParentDepartmentPathList()
        {
            string departmentPathList = string.Empty;

            string topParentID = RootID;
            string parentID = ParentDepartmentID;

            // Walks up from the immediate parent and leaves out both this department and the root.
            // With the chain C → B → A, where A's parent ID equals RootID, C returns "B - A - ".
            // Names are appended nearest first, and each is followed by " - ".
            while ( parentID != topParentID && parentID != "0" )
            {
                Department parentDepartment = DataAccessContext.DepartmentRepository.GetOne( DefaultCulture, parentID );

                if ( parentDepartment != null )
                {
                    departmentPathList += parentDepartment.Name + " - ";
                    parentID = parentDepartment.ParentDepartmentID;
                }
            }

            return departmentPathList;
        }

        // Overrides

        public override IList<ILocale> GetLocales()
        {
            List<ILocale> list = new List<ILocale>();
            // Each call asks the repository for this department's locales by DepartmentID and
            // copies them into a new list typed as ILocale.
            foreach ( DepartmentLocale locale in DataAccessContext.DepartmentRepository.GetLocales( DepartmentID ) )
                list.Add( locale );

            return list;
        }

        public override bool IsParentsEnable()
        {
            // The department's own RootID and DefaultCulture go to the recursive check, so only
            // ancestors from the same tree count.
            if ( IsParentDepartmentVisible( this, RootID, DefaultCulture ) )
                return true;
            else
                return false;
        }

        /// <summary>
        /// A department passes only if its RootID matches, it is enabled, and either its parent is
        /// rootID or that parent, loaded through CategoryRepositoryHelper for this object's runtime
        /// type, passes the same check. One disabled ancestor therefore makes the result false.
        /// </summary>
        private bool IsParentDepartmentVisible( IBaseCategory inDepartment, string rootID, Culture culture )
        {
            Department department = (Department) inDepartment;
            // Departments from another tree are rejected before their enabled flag is looked at.
            if (department.RootID != rootID)
                return false;
                
            if ( department.IsEnabled )
            {
                if ( department.ParentDepartmentID != rootID )
                {
                    CategoryRepositoryHelper repository = new CategoryRepositoryHelper( this.GetType() );
                    Department parentDepartment = (Department) repository.GetOne( culture, department.ParentDepartmentID );
                    if ( IsParentDepartmentVisible( parentDepartment, rootID, culture ) )
                        return true;
                }
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Linear search by DepartmentID. When nothing matches, the out value is a new empty
        /// Department in the given culture, so callers receive a non-null object either way and
        /// must rely on the return value.
        /// </summary>
        private bool GetDepartmentInList( Culture culture, IList<Department> departmentList, string departmentID, out Department department )
        {
            foreach ( Department inDepartment in departmentList )
            {
                if ( inDepartment.DepartmentID == departmentID )
                {
                    department = inDepartment;
                    return true;
                }
            }
            department = new Department( culture );
            return false;
        }

        /// <summary>
        /// Determines whether the department is a leaf department. This method might have performance issues. GetAllDepartments( string
        /// storeID, CachingOption cachingOption ) might be a better alternative if used multiple times within the same page on a production
        /// site.
        /// </summary>
        public bool IsLeafDepartment()
        {
            return DataAccessContext.DepartmentRepository.IsLeaf( DepartmentID );
        }

        /// <summary>
        /// Checks against a list that is already loaded instead of querying the repository. It
        /// returns false as soon as any department names this one as its parent. An empty list
        /// gives true.
        /// </summary>
        public bool IsLeafDepartment( IList<Department> allDepartments )
        {
            foreach ( Department inDepartment in allDepartments )
            {
                if ( inDepartment.ParentDepartmentID == DepartmentID )
                    return false;
            }
            return true;
        }

        public string CreateFullDepartmentPath()
        {
            return CreateFullDepartmentPathWithEndText( Name );
        }

        public string CreateFullDepartmentPathParentOnly()
        {
            return CreateFullDepartmentPathWithEndText( "" );
        }

        /// <summary>
        /// Prepends each ancestor's name with " &gt;&gt; ". For the chain C → B → A, with A's
        /// parent ID equal to RootID, endText "C" gives "A &gt;&gt; B &gt;&gt; C" and "" gives "A
        /// &gt;&gt; B &gt;&gt; ".
        /// </summary>
        private string CreateFullDepartmentPathWithEndText( string endText )
        {
            string categoryPath = endText;

            string topParentID = RootID;
            string parentID = ParentDepartmentID;

            while ( parentID != topParentID && parentID != "0" )
            {
                Department parentDepartment = DataAccessContext.DepartmentRepository.GetOne( DefaultCulture, parentID );

                if ( parentDepartment != null )
                {
                    categoryPath = parentDepartment.Name + " >> " + categoryPath;
                    parentID = parentDepartment.ParentDepartmentID;
                }
            }

            return categoryPath;
        }

        public override IList<IBaseCategory> GetBreadcrumb()
        {
            IList<IBaseCategory> breadcrumb = new List<IBaseCategory>();
            // The breadcrumb begins with this department, and each ancestor is inserted at index 0
            // ahead of it, so the finished list runs from the top down to this one.
            breadcrumb.Insert( 0, this );

            string parentID = ParentDepartmentID;
            // This loop stops only at "0", not at RootID, so it includes every ancestor up to the
            // one with no parent.
            while ( parentID != "0" )
            {
                IBaseCategory parent = DataAccessContext.DepartmentRepository.GetOne( DefaultCulture, parentID );
                breadcrumb.Insert( 0, parent );
                Department temp = (Department) parent;
                parentID = temp.ParentDepartmentID;
            }

            return breadcrumb;
        }

        public string GetMetaDescription( Culture culture )
        {
            // The department is reloaded in the requested culture rather than taken from this
            // instance, so the variables come from that culture's locale.
            Department department = DataAccessContext.DepartmentRepository.GetOne( culture, DepartmentID );
            // The template is the culture's "DefaultDepartmentMetaDescription" setting for the
            // current store.
            string defaultMetaDescription =
                DataAccessContext.Configurations.GetValue( culture.CultureID, "DefaultDepartmentMetaDescription", DataAccessContext.StoreRepository.GetOne( DataAccessContext.StoreRetriever.GetCurrentStoreID() ) );
            string custommetaDescription =
                SeoVariable.ReplaceDepartmentVariable( department, culture, defaultMetaDescription );

            return GetMetaDescription( culture, custommetaDescription );
        }

        /// <summary>
        /// Follows the same steps as GetMetaDescription, using the "DefaultDepartmentMetaKeyword"
        /// template, and passes the filled text to the two-argument overload inherited from the
        /// base class.
        /// </summary>
        public string GetMetaKeyword( Culture culture )
        {
            Department department = DataAccessContext.DepartmentRepository.GetOne( culture, DepartmentID );
            string defaultMetaKeyword =
                DataAccessContext.Configurations.GetValue( culture.CultureID, "DefaultDepartmentMetaKeyword", DataAccessContext.StoreRepository.GetOne( DataAccessContext.StoreRetriever.GetCurrentStoreID() ) );
            string custommetaKeyword =
                SeoVariable.ReplaceDepartmentVariable( department, culture, defaultMetaKeyword );

            return GetMetaKeyword( culture, custommetaKeyword );
        }
    }
}
