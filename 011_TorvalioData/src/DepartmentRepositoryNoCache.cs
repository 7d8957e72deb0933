/*
 * Stores and reads a tree of departments, each with one row in the Department table and one row
 * per culture in DepartmentLocale. Inserts and updates are built here as parameterized SQL and run
 * through DataAccess. Most reads, deletes and sort-order updates go to a CategoryHelperRepository
 * bound to the "Department" table; the DataTables it returns are turned into Department objects
 * row by row. Save sends a new department (ID "0") to Create and any other to Update, inside a
 * DataTransactionScope. Update first walks the parent chain to reject a cycle, then replaces all
 * locale rows. Most paged overloads load the whole list and then slice it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using System.Data.Common;
using Torvalio.Domain.Base;
using Torvalio.Base.Domain;
using Torvalio.DataAccessLib;

namespace Torvalio.Data
{
    /// <summary>
    /// Every department read here is built fresh from a database query, and no results are kept
    /// between calls.
    /// </summary>
    public class DepartmentRepositoryNoCache : IDepartmentRepository
    {
        private const string AllDepartmentFields = "Department.DepartmentID, ImageFile, ParentDepartmentID, Department.IsEnabled, SortOrder, DiscountGroupID, Other1, Other2, Other3, Other4, Other5, DepartmentListLayoutPath, ProductListLayoutPath, RootID, IsAnchor, IsShowNewArrival, NewArrivalAmount ";
        private const string AllDepartmentLocaleFields = "DepartmentID, CultureID, Name, Description, MetaKeyword, MetaDescription, ImageAlt, ImageTitle, UrlName ";
        private const string AllDepartmentFieldsWithLocale = "Department.DepartmentID, Name, Description, ImageFile, ParentDepartmentID, UrlName, Department.IsEnabled, SortOrder, DiscountGroupID, Other1, Other2, Other3, Other4, Other5, IsAnchor, IsShowNewArrival, NewArrivalAmount, DepartmentListLayoutPath, ProductListLayoutPath, RootID, MetaKeyword, MetaDescription, ImageAlt, ImageTitle ";
        /// <summary>
        /// This helper is bound to the "Department" table, and the methods below pass their work to
        /// it. It returns raw DataTables, which this class converts.
        /// </summary>
        private CategoryHelperRepository _categoryHelperRepository = new CategoryHelperRepository( "Department" );

        /// <summary>
        /// This one helper is shared by every instance. It builds URL names for locale rows in
        /// DepartmentLocale, keyed by DepartmentID, and InsertDepartmentLocales calls it each time
        /// it writes a locale.
        /// </summary>
        private static UrlNameAccessHelper _urlNameHelper = new UrlNameAccessHelper( "DepartmentLocale", "DepartmentID" );

        #region Private Methods

        private static string ConvertFieldName( string fieldName )
        {
            switch ( fieldName.ToLower() )
            {
                case "departmentid":
                    return "Department.DepartmentID";
                default:
                    return fieldName;
            }
        }

        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "departmentid" ) )
                return "ORDER BY Department." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "name" ) )
                return "ORDER BY L." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "sortorder" ) )
                return "ORDER BY Department." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }

        /// <summary>
        /// Deletes every locale row of the department, in all cultures. Update calls this just
        /// before InsertDepartmentLocales writes the current set back.
        /// </summary>
        private void DeleteDepartmentLocales( string departmentID )
        {
            string sqlCmd = "DELETE FROM DepartmentLocale " +
                            "WHERE DepartmentID = @DepartmentID; ";

            DbParameter[] paramArray =
            {
                DataAccess.CreateParameterString( departmentID)
            };

            DataAccess.ExecuteNonQuery( sqlCmd, paramArray );
        }

        /// <summary>
        /// Writes one DepartmentLocale row per entry in department.Locales, so
        /// department.DepartmentID must already hold the real ID. Create assigns it before calling
        /// this. With an empty Locales collection nothing is written.
        /// </summary>
        private void InsertDepartmentLocales( Department department )
        {
            foreach ( BaseCategoryLocale department_locale in department.Locales )
            {
                // Each locale's UrlName is rebuilt from its Name before the insert, and the
                // rebuilt value is stored on the locale object too. Any UrlName already set on the
                // locale is replaced.
                department_locale.UrlName = _urlNameHelper.CreateLocaleUrlName( department_locale.Name );

                string sqlCmd = "INSERT INTO DepartmentLocale " +
                                "( DepartmentID, CultureID, Name, Description, MetaKeyword, MetaDescription, ImageAlt, ImageTitle, UrlName ) " +
                                "VALUES " +
                                "( @DepartmentID, @CultureID, @Name, @Description, @MetaKeyword, @MetaDescription, @ImageAlt, @ImageTitle, @UrlName ); " +
                                "SELECT @@Identity; ";

                // The parameters are created without names, so their order must match the order of
                // the placeholders in the INSERT. Keep the two in step when adding a column.
                DbParameter[] paramArray =
                {
                     DataAccess.CreateParameterString(department.DepartmentID),
                     DataAccess.CreateParameterString(department_locale.CultureID),
                     DataAccess.CreateParameterString(department_locale.Name),
                     DataAccess.CreateParameterString(department_locale.Description),
                     DataAccess.CreateParameterString(department_locale.MetaKeyword),
                     DataAccess.CreateParameterString(department_locale.MetaDescription),
                     DataAccess.CreateParameterString(department_locale.ImageAlt),
                     DataAccess.CreateParameterString(department_locale.ImageTitle),
                     DataAccess.CreateParameterString(department_locale.UrlName)
                };

                // The command runs with ExecuteNonQuery, so the identity value selected at the end
                // of the statement is never read.
                DataAccess.ExecuteNonQuery( sqlCmd, paramArray );
            }
        }

        /// <summary>
        /// Inserts a new Department row, reads back its generated identity as the DepartmentID, and
        /// then writes the locales. It returns the same object it was given, now carrying its ID
        /// and the rebuilt locale URL names.
        /// </summary>
        private Department Create( Department department )
        {
            // Counts the existing siblings under the same parent and root. That count becomes the
            // new row's SortOrder.
            string cmdGetSortOrder = "SELECT COUNT(*) FROM Department WHERE ParentDepartmentID = @ParentDepartmentID and RootID = @RootID;";
            DbParameter[] paramArrayGetSortOrder = 
            {
                DataAccess.CreateParameterString(department.ParentDepartmentID),
                DataAccess.CreateParameterString(department.RootID)
            };
            // The scalar comes back as a string and is parsed, so it must be an integer.
            int sortOrder = int.Parse( DataAccess.ExecuteScalar( cmdGetSortOrder, paramArrayGetSortOrder ) );

            string sqlCmd = "INSERT INTO Department " +
                            "( ImageFile, ParentDepartmentID, SortOrder, DiscountGroupID, IsEnabled,  Other1, Other2, Other3, Other4, Other5, DepartmentListLayoutPath, ProductListLayoutPath, RootID, IsAnchor, IsShowNewArrival, NewArrivalAmount ) " +
                            "VALUES " +
                            "( @Image, @ParentDepartmentID, @SortOrder, @DiscountGroupID, @IsEnabled,  @Other1, @Other2, @Other3, @Other4, @Other5, @DepartmentListLayoutPath, @ProductListLayoutPath, @RootID, @IsAnchor, @IsShowNewArrival, @NewArrivalAmount); " +
                            "SELECT @@Identity; ";

            // The order here follows the placeholder order in the INSERT. The post-increment
            // passes the value from before it adds one, so with three existing siblings the new
            // department gets SortOrder 3.
            DbParameter[] paramArray =
            {
                DataAccess.CreateParameterString( department.ImageFile ),
                DataAccess.CreateParameterString( department.ParentDepartmentID ),
                DataAccess.CreateParameterInt32( sortOrder++ ),
                DataAccess.CreateParameterInt32( department.DiscountGroupID ),
                DataAccess.CreateParameterBool( department.IsEnabled ),
                DataAccess.CreateParameterString( department.Other1 ),
                DataAccess.CreateParameterString( department.Other2 ),
                DataAccess.CreateParameterString( department.Other3 ),
                DataAccess.CreateParameterString( department.Other4 ),
                DataAccess.CreateParameterString( department.Other5 ),
                DataAccess.CreateParameterString( department.DepartmentListLayoutPath ),
                DataAccess.CreateParameterString( department.ProductListLayoutPath ),
                DataAccess.CreateParameterString( department.RootID ),
                DataAccess.CreateParameterBool( department.IsAnchor ),
                DataAccess.CreateParameterBool( department.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( department.NewArrivalAmount )
            };

            // The scalar is the result of "SELECT @@Identity" at the end of the batch. It must be
            // stored on the department before InsertDepartmentLocales runs, because every locale
            // row takes this ID.
            string departmentID = DataAccess.ExecuteScalar( sqlCmd, paramArray );
            department.DepartmentID = departmentID;

            InsertDepartmentLocales( department );

            return ( department );
        }

        /// <summary>
        /// Works like Create, except that the caller's DepartmentID is inserted as the identity
        /// value and no ID is read back. SortOrder is again the current sibling count under the
        /// same parent and root.
        /// </summary>
        private Department CreateWithIdentity( Department department )
        {
            string cmdGetSortOrder = "SELECT COUNT(*) FROM Department WHERE ParentDepartmentID = @ParentDepartmentID and RootID = @RootID;";
            DbParameter[] paramArrayGetSortOrder = 
            {
                DataAccess.CreateParameterString(department.ParentDepartmentID),
                DataAccess.CreateParameterString(department.RootID)
            };
            int sortOrder = int.Parse( DataAccess.ExecuteScalar( cmdGetSortOrder, paramArrayGetSortOrder ) );
            
            // IDENTITY_INSERT is switched on only for this batch so that an explicit value can go
            // into the DepartmentID column. It is switched off again at the end.
            string sqlCmd = "SET IDENTITY_INSERT [dbo].[Department] ON " +
                            "INSERT INTO Department " +
                            "( DepartmentID, ImageFile, ParentDepartmentID, SortOrder, DiscountGroupID, IsEnabled,  Other1, Other2, Other3, Other4, Other5, DepartmentListLayoutPath, ProductListLayoutPath, RootID, IsAnchor, IsShowNewArrival, NewArrivalAmount ) " +
                            "VALUES " +
                            "( @DepartmentID, @Image, @ParentDepartmentID, @SortOrder, @DiscountGroupID, @IsEnabled,  @Other1, @Other2, @Other3, @Other4, @Other5, @DepartmentListLayoutPath, @ProductListLayoutPath, @RootID, @IsAnchor, @IsShowNewArrival, @NewArrivalAmount); " +
                            "SET IDENTITY_INSERT [dbo].[Department] OFF ";

            // DepartmentID comes first here, matching @DepartmentID as the first placeholder. The
            // remaining order is the same as in Create.
            DbParameter[] paramArray =
            {
                DataAccess.CreateParameterString( department.DepartmentID ),
                DataAccess.CreateParameterString( department.ImageFile ),
                DataAccess.CreateParameterString( department.ParentDepartmentID ),
                DataAccess.CreateParameterInt32( sortOrder++ ),
                DataAccess.CreateParameterInt32( department.DiscountGroupID ),
                DataAccess.CreateParameterBool( department.IsEnabled ),
                DataAccess.CreateParameterString( department.Other1 ),
                DataAccess.CreateParameterString( department.Other2 ),
                DataAccess.CreateParameterString( department.Other3 ),
                DataAccess.CreateParameterString( department.Other4 ),
                DataAccess.CreateParameterString( department.Other5 ),
                DataAccess.CreateParameterString( department.DepartmentListLayoutPath ),
                DataAccess.CreateParameterString( department.ProductListLayoutPath ),
                DataAccess.CreateParameterString( department.RootID ),
                DataAccess.CreateParameterBool( department.IsAnchor ),
                DataAccess.CreateParameterBool( department.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( department.NewArrivalAmount )
            };

            // The batch returns no value, so the result of ExecuteScalar is discarded. The
            // department keeps the ID the caller gave it.
            DataAccess.ExecuteScalar( sqlCmd, paramArray );


            InsertDepartmentLocales( department );

            return ( department );
        }
        
        /// <summary>
        /// This is a linear search by exact string comparison of DepartmentID. When nothing matches
        /// it returns the Department.Null sentinel rather than null, so callers test IsNull.
        /// </summary>
        private Department FindByDepartmentID( IList<Department> allCategories, string departmentID )
        {
            foreach( Department department in allCategories )
            {
                if ( department.DepartmentID == departmentID )
                    return department;
            }

            return Department.Null;
        }

        /// <summary>
        /// Climbs from childID through ParentDepartmentID links until it reaches parentID or the
        /// root marker "0". It returns true only if parentID was reached. For example, with 1→0,
        /// 2→1 and 3→2, IsChildOf(all, "3", "1") visits 3 and then 2, and returns true when it
        /// arrives at 1.
        /// </summary>
        private bool IsChildOf( IList<Department> allCategories, string childID, string parentID )
        {
            string currentChildID = childID;
            int count = 0;

            // When childID already equals parentID the loop never runs, and the method returns
            // true.
            while ( ( currentChildID != parentID ) && ( currentChildID != "0" ) )
            {
                Department department = FindByDepartmentID( allCategories, currentChildID );

                // A missing link in the chain is an error and is not taken as false. The whole
                // walk depends on allCategories holding every department.
                if ( department.IsNull )
                {
                    throw new DataAccessException( "Cannot find department with a department ID "+ currentChildID + "." );
                }

                count++;

                // One step is counted per department visited, and a valid chain can never be
                // longer than the list. Once the count passes allCategories.Count, the links must
                // loop back on themselves, so the walk stops with an exception rather than running
                // forever.
                if ( count > allCategories.Count )
                    throw new DataAccessException( "Invalid parent-child department relationship. Possibly a circular list" );

                currentChildID = department.ParentDepartmentID.ToString();
            }

            if ( currentChildID == parentID )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Rejects a parent that would create a cycle, then updates the Department row and replaces
        /// all of its locale rows. SortOrder and RootID are left out of the UPDATE, so they keep
        /// their stored values.
        /// </summary>
        private Department Update( Department department )
        {
            // Every department is loaded in the default culture so that IsChildOf can follow
            // parent links in memory.
            IList<Department> allCategories = GetAll( department.DefaultCulture, "DepartmentID" );

            // The arguments are reversed on purpose. This asks whether the proposed parent is the
            // department itself or one of its descendants. For example, if 5 has child 8 and 8 is
            // chosen as the new parent of 5, the walk 8→5 succeeds and the update is refused. A
            // parent of "0" ends the walk at once and passes.
            if ( IsChildOf( allCategories, department.ParentDepartmentID, department.DepartmentID ) )
            {
                Department parentCategory = FindByDepartmentID( allCategories, department.ParentDepartmentID );

                throw new DataAccessException( "Department '" + department.Name + "' is already the parent of department '" +
                    parentCategory.Name + "'. Cannot be chosen as the parent." );
            }

            string sqlCmd = "UPDATE Department SET ImageFile = @ImageFile," +
                            " ParentDepartmentID = @ParentDepartmentID, " +
                            "    DiscountGroupID = @DiscountGroupID, IsEnabled = @IsEnabled, " +
                            "    Other1 = @Other1, Other2 = @Other2, Other3 = @Other3, Other4 = @Other4, Other5 = @Other5, " +
                            "    DepartmentListLayoutPath = @DepartmentListLayoutPath, ProductListLayoutPath = @ProductListLayoutPath " +
                            ", IsAnchor = @IsAnchor, IsShowNewArrival = @IsShowNewArrival, NewArrivalAmount = @NewArrivalAmount" +
                            " WHERE DepartmentID = @DepartmentID; ";

            // The order follows the placeholders in the UPDATE, with DepartmentID last to match
            // the WHERE clause.
            DbParameter[] paramArray = 
            {
                DataAccess.CreateParameterString( department.ImageFile ),
                DataAccess.CreateParameterString( department.ParentDepartmentID ),
                DataAccess.CreateParameterInt32( department.DiscountGroupID ),
                DataAccess.CreateParameterBool( department.IsEnabled ),
                DataAccess.CreateParameterString( department.Other1 ),
                DataAccess.CreateParameterString( department.Other2 ),
                DataAccess.CreateParameterString( department.Other3 ),
                DataAccess.CreateParameterString( department.Other4 ),
                DataAccess.CreateParameterString( department.Other5 ),
                DataAccess.CreateParameterString( department.DepartmentListLayoutPath ),
                DataAccess.CreateParameterString( department.ProductListLayoutPath ),
                DataAccess.CreateParameterBool( department.IsAnchor ),
                DataAccess.CreateParameterBool( department.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( department.NewArrivalAmount ),
                DataAccess.CreateParameterString( department.DepartmentID )
            };

            int result = DataAccess.ExecuteNonQuery( sqlCmd, paramArray );
            // If no rows are affected, no department has this ID. That is reported as an
            // exception, not as a silent no-op.
            if ( result == 0 )
            {
                throw new DataAccessException( "Department Update Failed. Not Found department with ID: " + department.DepartmentID + ", Name: " + department.Name );
            }

            // Locales.Load() is called before the old locale rows are deleted, and the delete and
            // re-insert then rebuild the rows from the object's Locales collection.
            department.Locales.Load();

            // delete department locales from database
            DeleteDepartmentLocales( department.DepartmentID );

            // insert department locales
            InsertDepartmentLocales( department );

            return ( department );
        }

        /// <summary>
        /// Maps one joined row to a Department. The row must carry the locale columns (Name,
        /// Description, UrlName and the rest) as well as the Department columns, or the DataRow
        /// indexer throws for the missing column.
        /// </summary>
        private Department CreateOneDepartmentFromRow( Culture defaultCulture, DataRow row )
        {
            Department department = new Department( defaultCulture );

            department.DepartmentID = row["DepartmentID"].ToString();
            department.ImageFile = row["ImageFile"].ToString();
            department.ParentDepartmentID = row["ParentDepartmentID"].ToString();
            // These direct casts throw if the column holds DBNull. The string fields use ToString,
            // which turns DBNull into an empty string.
            department.DiscountGroupID = (int)row["DiscountGroupID"];
            department.IsEnabled = (bool)row["IsEnabled"];
            department.Other1 = row["Other1"].ToString();
            department.Other2 = row["Other2"].ToString();
            department.Other3 = row["Other3"].ToString();
            department.Other4 = row["Other4"].ToString();
            department.Other5 = row["Other5"].ToString();
            department.DepartmentListLayoutPath = ConvertUtilities.ToString( row["DepartmentListLayoutPath"] );
            department.ProductListLayoutPath = ConvertUtilities.ToString( row["ProductListLayoutPath"] );
            department.RootID = row["RootID"].ToString();
            department.IsAnchor = (bool)row["IsAnchor"];
            department.IsShowNewArrival = (bool)row["IsShowNewArrival"];
            department.NewArrivalAmount = (int)row["NewArrivalAmount"];

            // These locale values are copied onto the Department itself, so each department object
            // carries the text of the single locale row returned with it.
            department.Name = row["Name"].ToString();
            department.Description = row["Description"].ToString();
            department.MetaKeyword = row["MetaKeyword"].ToString();
            department.MetaDescription = row["MetaDescription"].ToString();
            department.ImageAlt = row["ImageAlt"].ToString();
            department.ImageTitle = row["ImageTitle"].ToString();
            department.UrlName = row["UrlName"].ToString();

            return ( department );
        }

        /// <summary>
        /// Maps one DepartmentLocale row. DepartmentID is not copied onto the locale, so callers
        /// must already know which department the rows belong to.
        /// </summary>
        private DepartmentLocale CreateOneDepartmentLocaleFromRow( DataRow row )
        {
            DepartmentLocale locale = new DepartmentLocale();

            locale.CultureID = row["CultureID"].ToString();
            locale.Name = row["Name"].ToString();
            locale.Description = row["Description"].ToString();
            locale.MetaKeyword = row["MetaKeyword"].ToString();
            locale.MetaDescription = row["MetaDescription"].ToString();    
            locale.ImageAlt = row["ImageAlt"].ToString();
            locale.ImageTitle = row["ImageTitle"].ToString();
            locale.UrlName = row["UrlName"].ToString();

            return locale;
        }

        private List<ILocale> ConvertDepartmentLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> localeList = new List<ILocale>();
            foreach ( DataRow row in localeTable.Rows )
                localeList.Add( CreateOneDepartmentLocaleFromRow( row ) );

            return localeList;
        }

        /// <summary>
        /// Builds one Department per row, in the row order of the table. Any ordering comes from
        /// the query's sortBy, and an empty table gives an empty list.
        /// </summary>
        private IList<Department> ConvertDepartmentTableToList( Culture defaultCulture, DataTable table )
        {
            IList<Department> departmentList = new List<Department>();

            foreach ( DataRow row in table.Rows )
            {
                departmentList.Add( CreateOneDepartmentFromRow( defaultCulture, row ) );
            }

            return ( departmentList );
        }

        /// <summary>
        /// Takes the items from startIndex to endIndex, including both ends. For example, with 25
        /// items and a range of 10 to 19 it returns ten items; with 15 items the same range returns
        /// items 10 to 14. A start past the end, or a start above endIndex, gives an empty list. A
        /// negative start makes the list indexer throw.
        /// </summary>
        private IList<Department> GetOnlyIndex( IList<Department> departmentList, int startIndex, int endIndex )
        {
            IList<Department> result = new List<Department>();

            for ( int i = startIndex; i <= endIndex && i < departmentList.Count; ++i )
            {
                result.Add( departmentList[i] );
            }

            return result;
        }
        #endregion

        #region IDepartmentRepository Members

        /// <summary>
        /// Runs in a DataTransactionScope, and Complete is reached only when Create or Update
        /// returns without throwing. A cycle, an unknown ID or a failed insert therefore leaves the
        /// scope uncompleted.
        /// </summary>
        public Department Save( Department department )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                Department result;

                // This Creates or Updates the department.  If it is New, it will create one.
                if ( department.DepartmentID == "0" )
                    result = Create( department );
                else
                    result = Update( department );

                scope.Complete();

                return ( result );
            }
        }

        /// <summary>
        /// Used when the caller supplies the DepartmentID to insert. It always creates a row and
        /// never updates one.
        /// </summary>
        public Department SaveWithIdentity( Department department )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                Department result = CreateWithIdentity( department );

                scope.Complete();

                return ( result );
            }
        }

        public void Delete( string departmentID )
        {            
            _categoryHelperRepository.Delete( departmentID );
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _categoryHelperRepository.DeleteLocalesByCultureID( cultureID );
        }

        /// <summary>
        /// Puts departmentID last in its parent's order. The current children are read in SortOrder
        /// order, and the new ID is added at the end. For example, siblings A, B and C plus D give
        /// [A, B, C, D], which is passed to UpdateSortOrder. The array is one slot longer than the
        /// sibling list to hold the appended ID.
        /// </summary>
        public void ReArrangeSortOrder( Culture culture, string parentDepartmentID, string departmentID, BoolFilter isEnabled )
        {
            // The read goes through DataAccessContext.DepartmentRepository, not this instance, so
            // the configured repository answers it.
            IList<Department> allDepartmentByParentID = DataAccessContext.DepartmentRepository.GetByParentID( culture, parentDepartmentID, "SortOrder", isEnabled );

            int counter = 0;
            string[] sortedDepartmentIDs = new string[allDepartmentByParentID.Count + 1];

            foreach ( Department department in allDepartmentByParentID )
            {
                sortedDepartmentIDs[counter] = department.DepartmentID;
                counter++;
            }

            sortedDepartmentIDs[counter] = departmentID;

            DataAccessContext.DepartmentRepository.UpdateSortOrder( sortedDepartmentIDs );
        }

        /// <summary>
        /// Compacts the sort order under one parent. It reads the children in their current
        /// SortOrder order and passes the same IDs, in the same order, to UpdateSortOrder.
        /// </summary>
        public void ReArrangeSortOrderByParentDepartmentID( Culture culture, string parentDepartmentID, BoolFilter isEnabled )
        {
            IList<Department> allDepartmentByParentID = DataAccessContext.DepartmentRepository.GetByParentID( culture, parentDepartmentID, "sortOrder", isEnabled );
            string[] newSortDepartmentIDs = new string[allDepartmentByParentID.Count];
            int counter = 0;

            foreach ( Department department in allDepartmentByParentID )
            {
                newSortDepartmentIDs[counter] = department.DepartmentID;
                counter++;
            }

            DataAccessContext.DepartmentRepository.UpdateSortOrder( newSortDepartmentIDs );
        }

        /// <summary>
        /// The position of each ID in the array sets its new order. The numbering itself is done by
        /// the helper.
        /// </summary>
        public void UpdateSortOrder( string[] sortedDepartmentIDs )
        {
            _categoryHelperRepository.UpdateSortOrder( sortedDepartmentIDs );
        }


        /// <summary>
        /// Returns Department.Null when no row is found. When the helper returns several rows, only
        /// the first is used.
        /// </summary>
        public Department GetOne( Culture culture, string departmentID )
        {
            DataTable dt = _categoryHelperRepository.GetOne( culture, departmentID );

            if ( dt.Rows.Count > 0 )
                return ( CreateOneDepartmentFromRow( culture, dt.Rows[0] ) );
            else
                return Department.Null;
        }

        /// <summary>
        /// Looks up a department by URL name in the given culture. It returns Department.Null when
        /// no row is found, and otherwise maps the first row.
        /// </summary>
        public Department GetOneByUrlName( Culture culture, string urlName )
        {
            DataTable dt = _categoryHelperRepository.GetOneByUrlName( culture, urlName );

            if ( dt.Rows.Count > 0 )
                return ( CreateOneDepartmentFromRow( culture, dt.Rows[0] ) );
            else
                return Department.Null;
        }

        public IList<Department> GetByParentID(
            Culture culture,
            string parentDepartmentID,
            string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetByParentID(
                culture,
                parentDepartmentID,
                sortBy,
                isEnabled );

            // Setting PrimaryKey adds a unique constraint on DepartmentID, so a result with
            // repeated or null IDs raises an exception here and never becomes a list with
            // duplicates. The same step appears in the other readers below.
            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> GetByParentIDAndRootID(
            Culture culture,
            string parentDepartmentID,
            string rootID,
            string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetByParentIDAndRootID(
                culture,
                parentDepartmentID,
                rootID,
                sortBy,
                isEnabled );
            
            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        /// <summary>
        /// This paged overload loads every child and sets howManyItems to the full count, then
        /// slices with GetOnlyIndex. The total therefore counts all matches, not just the page.
        /// </summary>
        public IList<Department> GetByParentID(
            Culture culture,
            string parentDepartmentID,
            string sortBy,
            BoolFilter isEnabled,
            int startIndex,
            int endIndex,
            out int howManyItems )
        {
            IList<Department> list = GetByParentID( culture, parentDepartmentID, sortBy, isEnabled );
            
            howManyItems = list.Count;
            return GetOnlyIndex( list, startIndex, endIndex );
        }

        /// <summary>
        /// Unlike the overloads around it, this one does not set a primary key, so rows come
        /// through as the helper returns them.
        /// </summary>
        public IList<Department> GetByRootID(
            Culture culture,
            string rootID,
            string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetByRootID( culture, rootID, sortBy, isEnabled );

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> GetByRootIDLeafOnly(
            Culture culture,
            string rootID,
            string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetByRootIDLeafOnly( culture,
                                                                          rootID,
                                                                          sortBy,
                                                                          isEnabled );

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> GetByRootIDNotLeaf(
            Culture culture,
            string rootID,
            string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetByRootIDNotLeaf(
                culture,
                rootID,
                sortBy,
                isEnabled );

            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> GetByRootIDNoProduct(
            Culture culture,
            string rootID,
            string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetByRootIDNoProduct(
                culture,
                rootID,
                sortBy,
                isEnabled );

            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        /// <summary>
        /// Paged over the full root list in memory, with howManyItems set to the total before
        /// slicing.
        /// </summary>
        public IList<Department> GetByRootID(
            Culture culture,
            string rootID,
            string sortBy,
            BoolFilter isEnabled,
            int startIndex,
            int endIndex,
            out int howManyItems )
        {
            IList<Department> list = GetByRootID( culture, rootID, sortBy, isEnabled );

            howManyItems = list.Count;
            return GetOnlyIndex( list, startIndex, endIndex );
        }

        /// <summary>
        /// Returns the top-level departments through the helper's GetRootCategory, with the same
        /// primary-key check as the other readers.
        /// </summary>
        public IList<Department> GetRootDepartment( Culture culture, 
            string sortBy, 
            BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetRootCategory(
                culture,
                sortBy,
                isEnabled);

            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt) );
        }

        /// <summary>
        /// Paged over the full root list in memory, with howManyItems set to the total before
        /// slicing.
        /// </summary>
        public IList<Department> GetRootDepartment( Culture culture,
            string sortBy, 
            BoolFilter isEnabled,
            int startIndex, 
            int endIndex,
            out int howManyItems )
        {
            IList<Department> list = GetRootDepartment( culture, sortBy, isEnabled );

            howManyItems = list.Count;
            return GetOnlyIndex( list, startIndex, endIndex );
        }

        /// <summary>
        /// Unlike the other paged overloads, this one passes the range to the helper. It makes a
        /// second call for the total count, so the page and the count come from two separate
        /// queries.
        /// </summary>
        public IList<Department> GetByParentUrlName(
            Culture culture,
            string parentDepartmentName,
            string sortBy,
            BoolFilter isEnabled,
            int startIndex,
            int endIndex,
            out int howManyItems )
        {
            DataTable dtDepartment = _categoryHelperRepository.GetByParentUrlName(
                culture,
                parentDepartmentName,
                sortBy,
                isEnabled,
                startIndex,
                endIndex );

            howManyItems = _categoryHelperRepository.GetCountByParentUrlName(
                culture,
                parentDepartmentName,
                sortBy,
                isEnabled );

            return ( ConvertDepartmentTableToList( culture, dtDepartment ) );
        }

        /// <summary>
        /// The plain GetAll sets no primary key. Update relies on this overload, which is called
        /// with the DepartmentID sort, to get every department for its cycle check.
        /// </summary>
        public IList<Department> GetAll( Culture culture, string sortBy )
        {
            DataTable dt = _categoryHelperRepository.GetAll( culture, sortBy );
            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> GetAllLeafDepartment( Culture culture, string sortBy )
        {
            DataTable dt = _categoryHelperRepository.GetAllLeafOnly( culture, sortBy );
            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> GetAll( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            DataTable dt = _categoryHelperRepository.GetAll( culture, sortBy, isEnabled );

            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        /// <summary>
        /// Slices the unfiltered GetAll in memory. howManyItems holds the count before slicing.
        /// </summary>
        public IList<Department> GetAll( Culture culture, string sortBy, int startIndex, int endIndex, out int howManyItems )
        {
            IList<Department> list = GetAll( culture, sortBy );
            howManyItems = list.Count;
            return GetOnlyIndex( list, startIndex, endIndex );
        }

        public IList<Department> GetAllWithoutRootDepartment( Culture culture, string sortBy )
        {
            DataTable dt = _categoryHelperRepository.GetAllWithoutRootCategory( culture, sortBy );

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        /// <summary>
        /// Returns every culture's locale for the department, using the DepartmentLocale mapping
        /// above.
        /// </summary>
        public IList<ILocale> GetLocales( string departmentID )
        {
            DataTable locale = _categoryHelperRepository.GetLocales( departmentID );
            return ConvertDepartmentLocaleTableToList( locale );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            return ( _categoryHelperRepository.GetTableSchema() );
        }

        public bool IsLeaf( string departmentID )
        {
            return ( _categoryHelperRepository.IsLeaf( departmentID ) );
        }

        public bool IsDepartmentIDNotLeaf( string parentDepartmentID )
        {
            return ( _categoryHelperRepository.IsNotLeaf( parentDepartmentID ) );
        }

        public bool IsUrlNameNotLeaf( string parentDepartmentUrlName )
        {
            return( _categoryHelperRepository.IsUrlNameNotLeaf( parentDepartmentUrlName ) );
        }

        public void RefreshUrlName( string departmentID, string name )
        {
            _categoryHelperRepository.RefreshUrlName( departmentID, name );
        }

        public IList<Department> SearchDepartment( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            DataTable dt = _categoryHelperRepository.Search( culture, sortBy, searchFilter );

            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> SearchDepartmentByRootID( Culture culture, string sortBy, SearchFilter searchFilter, string rootID )
        {
            DataTable dt = _categoryHelperRepository.SearchByRootID( culture, sortBy, searchFilter, rootID );
            
            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        public IList<Department> SearchRootDepartment( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            DataTable dt = _categoryHelperRepository.SearchRoot( culture, sortBy, searchFilter );

            DataColumn[] primaryColumn =
            {
                dt.Columns["DepartmentID"]
            };
            dt.PrimaryKey = primaryColumn;

            return ( ConvertDepartmentTableToList( culture, dt ) );
        }

        /// <summary>
        /// Collects into list the IDs of the leaf departments under parentDepartmentID, and returns
        /// the same list. A leaf passed in is added as itself. Otherwise its direct children are
        /// added, and each child that is not a leaf is removed and replaced by its own leaves
        /// through a recursive call.
        /// </summary>
        public IList<string> GetLeafFromDepartmentID( string parentDepartmentID, IList<string> list )
        {
            if ( _categoryHelperRepository.IsNotLeaf( parentDepartmentID ) )
            {
                DbParameter[] paramArray =
                {
                    DataAccess.CreateParameterString( parentDepartmentID )
                };

                // This query reads the direct children straight from the Department table, without
                // the helper and without any locale or enabled filter.
                DataTable dt = DataAccess.ExecuteSelect(" SELECT * FROM Department " + 
                                                        "WHERE ParentDepartmentID = @ParentDepartmentID", paramArray );

                foreach ( DataRow row in dt.Rows )
                    list.Add( row[ "DepartmentID" ].ToString() );

                // The loop checks the whole shared list, including entries the caller added
                // earlier, and the list grows during the loop as the recursive calls append to it.
                // For example, if 5 has children 7 (a leaf) and 8 (whose children are 9 and 10),
                // the list goes from [7, 8] to [7], then to [7, 9, 10].
                for ( int i = 0; i <= list.Count - 1; i++ )
                {
                    string strDepartmentID = list[i];

                    if ( _categoryHelperRepository.IsNotLeaf( strDepartmentID ) ) 
                    {
                        list.RemoveAt( i );
                        // The recursion goes through DataAccessContext.DepartmentRepository and
                        // passes the same list, so the leaves are appended in place.
                        DataAccessContext.DepartmentRepository.GetLeafFromDepartmentID( strDepartmentID, list );
                    }
                }
            }
            else
            {
                list.Add( parentDepartmentID );
            }

            return list;
        }

        /// <summary>
        /// Reports whether any department uses the given discount group.
        /// </summary>
        public bool HasDepartmentInDiscountGroup( string discountgroupID )
        {
            return _categoryHelperRepository.HasItInDiscountGroup( discountgroupID );
        }

        public int GetCountAllWithoutRootDepartment()
        {
            return _categoryHelperRepository.GetCountAllWithoutRootCategoryDepartment();
        }

        #endregion
    }
}
