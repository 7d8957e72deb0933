using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class SpecificationItemRepositoryNoCache : ISpecificationItemRepository
    {
        private ProductSpecificationAccess _productSpecificationAccess = new ProductSpecificationAccess();

        private GoogleSpecMappingAccess _googleSpecMappingAccess = new GoogleSpecMappingAccess();

        private const string AllSpecificationItemLocaleFields = " SpecificationItemID , CultureID, DisplayName, Description  ";

        private const string AllSpecificationFields =
            " SpecificationItem.SpecificationItemID, SpecificationItem.SpecificationGroupID, Name, " +
            "DisplayName, Description, Type, UseInFacetedSearch ";

        /// <summary>
        /// Accepts only a comma-separated list of plain or dotted identifiers, each optionally
        /// followed by ASC or DESC, such as "Name ASC, Type". Since the sort text is concatenated
        /// into SQL, anything else is turned into an empty ORDER BY by CreateSortByText.
        /// </summary>
        private static readonly Regex SortByPattern = new Regex(
            @"^\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?(\s*,\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?)*\s*$",
            RegexOptions.IgnoreCase );

        /// <summary>
        /// Create one SpecificationItem object
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <param name="row">Row Information from a data table</param>
        /// <returns>Return one SpecificationItem object</returns>
        private SpecificationItem CreateOneFromRow( Culture culture, DataRow row )
        {
            // Only the item columns are read here. DisplayName and Description from the joined
            // query are not copied, and locales are attached separately through
            // CopySpecificationItemLocales where needed.
            SpecificationItem result = new SpecificationItem( culture );

            result.SpecificationItemID = row["SpecificationItemID"].ToString();
            result.Name = row["Name"].ToString();
            result.SpecificationGroupID = row["SpecificationGroupID"].ToString();
            // Type is stored as the enum member name, as written by Create and Update. Enum.Parse
            // throws if the column holds text that is not a member of
            // SpecificationItemControlType.
            result.Type = (SpecificationItemControlType) Enum.Parse( typeof( SpecificationItemControlType ), row["Type"].ToString() );
            result.UseInFacetedSearch = ConvertUtilities.ToBoolean( row["UseInFacetedSearch"] );

            return result;
        }

        /// <summary>
        /// Create one SpecificationItemLocale
        /// </summary>
        /// <param name="row">Row Information from a data table</param>
        /// <returns>Return one SpecificationItemLocale</returns>
        private SpecificationItemLocale CreateOneLocaleFromRow( DataRow row )
        {
            SpecificationItemLocale result = new SpecificationItemLocale();

            result.CultureID = row["CultureID"].ToString();
            result.DisplayName = row["DisplayName"].ToString();
            result.Description = row["Description"].ToString();

            return result;
        }

        /// <summary>
        /// Locales are appended to the item's existing collection. Each element must be a
        /// SpecificationItemLocale, or the foreach cast throws.
        /// </summary>
        private void CopySpecificationItemLocales( SpecificationItem specificationItem, IList<ILocale> locales )
        {
            foreach( SpecificationItemLocale locale in locales )
            {
                specificationItem.Locales.Add( locale );
            }
        }

        /// <summary>
        /// Convert the Specification Item data table to a SpecificationItem List
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <param name="table">Data Table to convert</param>
        /// <returns>Return SpecificationItem list</returns>
        private IList<SpecificationItem> ConvertSpecificationItemTableToList( Culture culture, DataTable table )
        {
            IList<SpecificationItem> result = new List<SpecificationItem>();

            foreach( DataRow row in table.Rows )
                result.Add( CreateOneFromRow( culture, row ) );
            return result;
        }

        /// <summary>
        /// Both SpecificationItem and the joined locale table have a SpecificationItemID column, so
        /// that name must be qualified with the table to avoid an ambiguous-column error. Other
        /// names pass through unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch( fieldName.ToLower() )
            {
                // Associated with the exception handling: "Ambiguous Column names"
                case "specificationitemid":
                    return "SpecificationItem.SpecificationItemID";
            }
            // Default Returning the original field name
            return fieldName;
        }

        /// <summary>
        /// Create a sortByText
        /// </summary>
        /// <param name="sortBy">Sort By Object</param>
        /// <returns>Return one string</returns>
        private string CreateSortByText( string sortBy )
        {
            // Check the sortBy input
            if( sortBy == null || sortBy.Trim() == "" || !SortByPattern.IsMatch( sortBy ) )
                return "";
            // Adding to the front the command of the SQL.
            else if( sortBy.Trim().ToLower().StartsWith( "specificationitemid" ) )
                return "ORDER BY SpecificationItem." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Convert Locale Table to ILocale List
        /// </summary>
        /// <param name="localeTable">Locale Table to convert</param>
        /// <returns>Return ILocale list</returns>
        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> result = new List<ILocale>();

            foreach( DataRow row in localeTable.Rows )
                result.Add( CreateOneLocaleFromRow( row ) );
            return result;
        }

        /// <summary>
        /// Convert Table to list
        /// 
        /// <b>Startindex</b> is the starting data row index in the table. <i>(Start from 0)</i>
        /// <b>Endindex</b> is the ending data row index in the table. <i>(Start from 0)</i>
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <param name="table">Data Table to convert</param>
        /// <param name="startIndex">Starting index</param>
        /// <param name="endIndex">Ending index</param>
        /// <returns>Return one SpecificationItem List</returns>
        private IList<SpecificationItem> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<SpecificationItem> result = new List<SpecificationItem>();

            // Both bounds are inclusive, and the loop also stops at the last row of the table. For
            // example, start 0 and end 9 on a 4-row table yields 4 items.
            for( int i = startIndex; ( i <= endIndex ) && ( i < table.Rows.Count ); i++ )
                result.Add( CreateOneFromRow( culture, table.Rows[i] ) );
            return result;
        }

        /// <summary>
        /// Delete the locales of one specification item from Database
        /// </summary>
        /// <param name="specificationItemID">Specification Item ID</param>
        private void DeleteLocales( string specificationItemID )
        {
            string SQL = "DELETE FROM SpecificationItemLocale WHERE SpecificationItemID = @SpecificationItemID; ";

            DbParameter[] parameter = new DbParameter[1];
            parameter[0] = DataAccess.CreateParameterString( specificationItemID );

            DataAccess.ExecuteNonQuery( SQL, parameter );
        }

        /// <summary>
        /// Insert the specification item locale into the database
        /// </summary>
        /// <param name="specificationItem">SpecificationItem class object</param>
        private void InsertLocales( SpecificationItem specificationItem )
        {
            // One INSERT is issued per locale. An empty Locales collection inserts nothing.
            foreach( SpecificationItemLocale locale in specificationItem.Locales )
            {
                string SQL = "INSERT INTO SpecificationItemLocale ( SpecificationItemID, " +
                             " CultureID, DisplayName , Description) VALUES ( @SpecificationItemID, " +
                             " @CultureID, @DisplayName, @Description )";

                DbParameter[] parameter = new DbParameter[4];
                parameter[0] = DataAccess.CreateParameterString( specificationItem.SpecificationItemID );
                parameter[1] = DataAccess.CreateParameterString( locale.CultureID );
                parameter[2] = DataAccess.CreateParameterString( locale.DisplayName );
                parameter[3] = DataAccess.CreateParameterString( locale.Description );

                DataAccess.ExecuteNonQuery( SQL, parameter );
            }
        }

        /// <summary>
        /// Create a SpecificationItem class object data into Database
        /// </summary>
        /// <param name="specificationItem">SpecificationItem class object</param>
        /// <returns>Return a specificationItem object</returns>
        private SpecificationItem Create( SpecificationItem specificationItem )
        {
            // SELECT @@Identity returns the ID generated by the insert. It is stored on the object
            // before InsertLocales runs, because every locale row is keyed by that ID.
            string SQL = "INSERT INTO SpecificationItem ( SpecificationGroupID, Name, Type, UseInFacetedSearch ) " +
                         "VALUES ( @SpecificationGroupID, @Name, @Type, @UseInFacetedSearch);SELECT @@Identity;";
            string id;
            DbParameter[] parameter = new DbParameter[4];
            parameter[0] = DataAccess.CreateParameterString( specificationItem.SpecificationGroupID );
            parameter[1] = DataAccess.CreateParameterString( specificationItem.Name );
            parameter[2] = DataAccess.CreateParameterString( specificationItem.Type.ToString() );
            parameter[3] = DataAccess.CreateParameterBool( specificationItem.UseInFacetedSearch );

            id = DataAccess.ExecuteScalar( SQL, parameter );

            specificationItem.SpecificationItemID = id;

            InsertLocales( specificationItem );
            return specificationItem;
        }

        /// <summary>
        /// Update the SpecificationItem class object data into Database
        /// </summary>
        /// <param name="specificationItem">SpecificationItem class object</param>
        /// <returns>Return a specificationItem object</returns>
        private SpecificationItem Update( SpecificationItem specificationItem )
        {
            string SQL = "UPDATE SpecificationItem SET SpecificationGroupID = @SpecificationGroupID, " +
                      "Name = @Name,  Type = @Type, UseInFacetedSearch = @UseInFacetedSearch WHERE " +
                         "SpecificationItemID = @SpecificationItemID ;";

            DbParameter[] parameter = new DbParameter[5];
            parameter[0] = DataAccess.CreateParameterString( specificationItem.SpecificationGroupID );
            parameter[1] = DataAccess.CreateParameterString( specificationItem.Name );
            parameter[2] = DataAccess.CreateParameterString( specificationItem.Type.ToString() );
            parameter[3] = DataAccess.CreateParameterBool( specificationItem.UseInFacetedSearch );
            parameter[4] = DataAccess.CreateParameterString( specificationItem.SpecificationItemID );

            DataAccess.ExecuteNonQuery( SQL, parameter );

            // Locales are replaced as a whole: all existing rows for the item are removed and the
            // current Locales collection is inserted again. An item saved with an empty Locales
            // collection ends up with no locale rows.
            DeleteLocales( specificationItem.SpecificationItemID );
            InsertLocales( specificationItem );
            return specificationItem;
        }

        #region ISpecificationItemRepository Members

        /// <summary>
        /// Save a specification item 
        /// </summary>
        /// <param name="specificationItem">SpecificationItem class object</param>
        /// <returns>Return a specificationItem object</returns>
        public SpecificationItem Save( SpecificationItem specificationItem )
        {
            SpecificationItem specificationItemReturned;
            using( DataTransactionScope scope = new DataTransactionScope() )
            {
                // Check the SpecificationItem ID to insert or update the specification item
                if( specificationItem.SpecificationItemID == "0" )
                    specificationItemReturned = Create( specificationItem );
                else
                    specificationItemReturned = Update( specificationItem );

                // Complete is reached only when every step above finishes without throwing, so the
                // item row and its locale rows are saved together.
                scope.Complete();
            }
            return specificationItemReturned;
        }

        /// <summary>
        /// Return a ILocale list by a specification item
        /// </summary>
        /// <param name="specificationItemID">Specification Item ID</param>
        /// <returns>Return a specificationItem ILocale list</returns>
        public IList<ILocale> GetLocales( string specificationItemID )
        {
            string SQL = "SELECT " + AllSpecificationItemLocaleFields +
                         "FROM SpecificationItemLocale " +
                         "WHERE SpecificationItemID  = @SpecificationItemID ; ";

            DbParameter[] parameter = new DbParameter[1];
            parameter[0] = DataAccess.CreateParameterString( specificationItemID );

            DataTable localeTable = DataAccess.ExecuteSelect( SQL, parameter );

            return ConvertLocaleTableToList( localeTable );
        }

        /// <summary>
        /// Return the Table Schema
        /// </summary>
        /// <returns>Return a Table Schema Item List</returns>
        public IList<TableSchemaItem> GetTableSchema()
        {
            // The WHERE 1 = 0 filter returns no rows, so only the column layout of the joined item
            // and locale tables comes back for building the schema list.
            DataTable table = DataAccess.ExecuteSelect( "SELECT SpecificationItem.SpecificationItemID,  " +
                                                  "Name, DisplayName, Description, Type, UseInFacetedSearch " +
                                                  "FROM SpecificationItem LEFT JOIN " +
                                                  "(SELECT * FROM SpecificationItemLocale) AS L " +
                                                  "ON SpecificationItem.SpecificationItemID = L.SpecificationItemID " +
                                                  "WHERE 1 = 0 ;" );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// Delete a SpecificationItem by specification item ID
        /// </summary>
        /// <param name="specificationItemID">Specification Item ID</param>
        public void Delete( string specificationItemID )
        {
            using( DataTransactionScope scope = new DataTransactionScope() )
            {
                // Linked specification values are removed first. The item row, the product
                // specification rows, the locales and the external mapping for this ID are then
                // removed in the same scope, so they all complete together.
                DataAccessContext.SpecificationItemValueRepository.DeleteBySpecificationItemID( specificationItemID );

                // The batch deletes both the item row and every product specification row that
                // refers to it.
                string SQL = "DELETE FROM SpecificationItem WHERE SpecificationItemID = @SpecificationItemID;" +
                             "DELETE FROM ProductSpecification WHERE SpecificationItemID = @SpecificationItemID;";

                DbParameter[] parameter = new DbParameter[2];
                parameter[0] = DataAccess.CreateParameterString( specificationItemID );
                parameter[1] = DataAccess.CreateParameterString( specificationItemID );

                DataAccess.ExecuteNonQuery( SQL, parameter );

                DeleteLocales( specificationItemID );
                _googleSpecMappingAccess.Delete( specificationItemID );

                scope.Complete();
            }
        }

        /// <summary>
        /// Delete specification items by specification group id
        /// </summary>
        /// <param name="specificationGroupID">Specification Group ID</param>
        public void DeleteBySpecificationGroupID( string specificationGroupID )
        {
            string SQL = "SELECT * FROM SpecificationItem WHERE SpecificationGroupID = @SpecificationGroupID;";

            DbParameter[] parameter = new DbParameter[1];
            parameter[0] = DataAccess.CreateParameterString( specificationGroupID );

            DataTable table = DataAccess.ExecuteSelect( SQL, parameter );
            
            // Delete specification item one by one
            foreach( DataRow row in table.Rows )
            {
                Delete( row["SpecificationItemID"].ToString() );
            }
        }

        /// <summary>
        /// Delete specification item locales by culture ID
        /// </summary>
        /// <param name="cultureID">Culture ID</param>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            // This removes the locale rows of this culture for every specification item, not just
            // for one item.
            string SQL = "DELETE FROM SpecificationItemLocale WHERE CultureID = @CultureID ;";

            DbParameter[] parameter = new DbParameter[1];
            parameter[0] = DataAccess.CreateParameterString( cultureID );

            DataAccess.ExecuteNonQuery( SQL, parameter );
        }

        /// <summary>
        /// Return all specification items by culture ID
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <returns>Return a GetAll Data Table</returns>
        public DataTable GetAll( Culture culture )
        {
            // The LEFT JOINs keep items that have no locale in the requested culture or no
            // matching group. For those items DisplayName, Description or GroupName come back as
            // DBNull.
            string SQL = "SELECT SpecificationItem.SpecificationItemID, " +
                         "SpecificationItem.SpecificationGroupID, SpecificationItem.Name, " +
                         "ItemLocale.DisplayName, ItemLocale.Description, SpecGroup.Name AS GroupName, " +
                         "SpecificationItem.Type, SpecificationItem.UseInFacetedSearch " +
                         "FROM SpecificationItem LEFT JOIN " +
                         "(SELECT * FROM SpecificationItemLocale WHERE CultureID = @CultureID) AS ItemLocale " +
                         "ON SpecificationItem.SpecificationItemID = ItemLocale.SpecificationItemID " +
                         "LEFT JOIN " +
                         "(select SpecificationGroup.Name, SpecificationGroup.SpecificationGroupID from SpecificationGroup  ) AS SpecGroup " +
                         "ON SpecificationItem.SpecificationGroupID = SpecGroup.SpecificationGroupID ORDER BY SpecificationItem.SpecificationGroupID ";

            DataTable table;
            DbParameter[] parameter = new DbParameter[1];
            parameter[0] = DataAccess.CreateParameterString( culture.CultureID );
            table = DataAccess.ExecuteSelect( SQL, parameter );
            return table;
        }

        /// <summary>
        /// Return all product specification values by specification item ID
        /// </summary>
        /// <param name="specificationItemID">Specification Item ID</param>
        /// <returns>Return ProductSpecification class object list</returns>
        public IList<ProductSpecification> GetAllProductSpecificationValueByItemID( string specificationItemID )
        {
            return _productSpecificationAccess.GetAllProductSpecificationValueByItemID( specificationItemID );
        }

        /// <summary>
        /// Return a ProductSpecification list filtered by specification item ID and specification item value
        /// </summary>
        /// <param name="specificationItemID">Specification Item ID</param>
        /// <param name="specificationItemValue">Specification Item Value</param>
        /// <returns>Returna ProductSpecification list</returns>
        public IList<ProductSpecification> GetAllProductSpecificationValueByItemIDAndValue( string specificationItemID, string specificationItemValue )
        {
            return _productSpecificationAccess.GetAllProductSpecificationValueByItemIDAndValue( specificationItemID, specificationItemValue );
        }

        /// <summary>
        /// Return a SpecificationItem object by its Culture class object and specification item ID
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <param name="specificationItemID">Specification Item ID</param>
        /// <returns>Return a SpecificationItem class object</returns>
        public SpecificationItem GetOne( Culture culture, string specificationItemID )
        {
            string SQL = "SELECT  SpecificationItem.SpecificationItemID, SpecificationItem.SpecificationGroupID, Name, " +
                         "DisplayName, Description, Type, UseInFacetedSearch " +
                         "FROM SpecificationItem LEFT JOIN " +
                         "    (SELECT * FROM SpecificationItemLocale WHERE CultureID = @CultureID) AS L " +
                         "ON SpecificationItem.SpecificationItemID = L.SpecificationItemID " +
                         "WHERE SpecificationItem.SpecificationItemID = @SpecificationItemID; ";

            DataTable table;
            SpecificationItem result;
            DbParameter[] parameter = new DbParameter[2];
            parameter[0] = DataAccess.CreateParameterString( culture.CultureID );
            parameter[1] = DataAccess.CreateParameterString( specificationItemID );

            table = DataAccess.ExecuteSelect( SQL, parameter );

            // When no item has this ID, the shared SpecificationItem.Null object is returned
            // instead of null. On success, the locales of every culture are attached, not only the
            // requested one.
            if( table.Rows.Count > 0 )
            {
                result = CreateOneFromRow( culture, table.Rows[0] );
                CopySpecificationItemLocales( result, GetLocales( specificationItemID ) );
                return result;
            }
            else
                return SpecificationItem.Null;
        }

        /// <summary>
        /// Return a SpecificationItem object by its Culture class object and specification item name
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <param name="name">Name</param>
        /// <returns>Return a SpecificationItem class object</returns>
        public SpecificationItem GetOneByName( Culture culture, string name )
        {
            // The name is matched without a group filter, so if several groups use the same name,
            // only the first returned row is used.
            string SQL = "SELECT  SpecificationItem.SpecificationItemID, SpecificationItem.SpecificationGroupID, Name, " +
                         "DisplayName, Description, Type, UseInFacetedSearch " +
                         "FROM SpecificationItem LEFT JOIN " +
                         "    (SELECT * FROM SpecificationItemLocale WHERE CultureID = @CultureID) AS L " +
                         "ON SpecificationItem.SpecificationItemID = L.SpecificationItemID " +
                         "WHERE Name = @Name; ";

            DataTable table;
            SpecificationItem result;
            DbParameter[] parameter = new DbParameter[2];
            parameter[0] = DataAccess.CreateParameterString( culture.CultureID );
            parameter[1] = DataAccess.CreateParameterString( name );

            table = DataAccess.ExecuteSelect( SQL, parameter );

            if( table.Rows.Count > 0 )
            {
                result = CreateOneFromRow( culture, table.Rows[0] );
                // The ID read from the row is used here, because the caller supplied only a name.
                CopySpecificationItemLocales( result, GetLocales( result.SpecificationItemID ) );
                return result;
            }
            else
                return SpecificationItem.Null;
        }

        /// <summary>
        /// Return the SpecificationItem objects by their Culture class object and specification group ID
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <param name="specificationGroupID">Specification Group ID</param>
        /// <returns>Return a SpecificationItem List</returns>
        public IList<SpecificationItem> GetBySpecificationGroupID( Culture culture, string specificationGroupID )
        {
            string SQL = "SELECT  SpecificationItem.SpecificationItemID, SpecificationItem.SpecificationGroupID, Name, " +
                         "DisplayName, Description, Type, UseInFacetedSearch " +
                         "FROM SpecificationItem LEFT JOIN " +
                         "    (SELECT * FROM SpecificationItemLocale WHERE CultureID = @CultureID) AS L " +
                         "ON SpecificationItem.SpecificationItemID = L.SpecificationItemID " +
                         "WHERE SpecificationGroupID = @SpecificationGroupID; ";

            DataTable table;
            DbParameter[] parameter = new DbParameter[2];
            parameter[0] = DataAccess.CreateParameterString( culture.CultureID );
            parameter[1] = DataAccess.CreateParameterString( specificationGroupID );
            table = DataAccess.ExecuteSelect( SQL, parameter );
            // Items without a locale in this culture are still returned, because the locale table
            // is LEFT JOINed.
            return ConvertSpecificationItemTableToList( culture, table );
        }

        /// <summary>
        /// Search a specificationItem object by some certain infomation, e.g Culture class object, Specification Group ID, Sort By, etc.
        /// </summary>
        /// <param name="culture">Culture class object</param>
        /// <param name="specificationGroupID">Specification Group ID</param>
        /// <param name="sortBy">Sort By</param>
        /// <param name="searchfilter">Search Filter Object</param>
        /// <param name="startIndex">Starting index</param>
        /// <param name="endIndex">Ending index</param>
        /// <param name="howManyItems">HowManyItems</param>
        /// <returns>Return a SpecificationItem List</returns>
        public IList<SpecificationItem> SearchSpecificationItem( Culture culture, string specificationGroupID, string sortBy, SearchFilter searchfilter, int startIndex, int endIndex, out int howManyItems )
        {
            string fieldName = ConvertFieldName( searchfilter.FieldName );

            // The parameter order matters. CultureID is added first, then the helper appends the
            // filter parameters, then the group ID, matching the order in which the placeholders
            // are used in the command.
            ArrayList cmdParameters = new ArrayList();
            cmdParameters.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );
            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            string where = helper.CreateCommandWithWhere( searchfilter, fieldName, cmdParameters );

            cmdParameters.Add( DataAccess.CreateParameterString( specificationGroupID ) );

            string sortByText = this.CreateSortByText( sortBy );
            if( sortByText == "" )
                sortByText = "ORDER BY SpecificationItem.SpecificationItemID ";

            // ROW_NUMBER numbers rows from 1 in the order given by sortByText, and the outer
            // query picks the page by that number. The text from the helper is followed directly
            // by "AND SpecificationGroupID", so the group filter is always added to whatever the
            // search filter produced.
            string commandInner =
                "SELECT ROW_NUMBER() over ( " +
                sortByText +
                ") as rownum, COUNT(*) over () as TotalCount, * FROM (SELECT SpecificationItem.SpecificationItemID, SpecificationGroupID, Name, Type, UseInFacetedSearch FROM SpecificationItem LEFT JOIN " +
                "(SELECT * FROM SpecificationItemLocale WHERE CultureID = @CultureID) AS L " +
                "ON SpecificationItem.SpecificationItemID = L.SpecificationItemID " +
                where +
                "AND SpecificationGroupID = @SpecificationGroupID ) AS SpecificationItem ";

            // The zero-based indexes are shifted to the one-based row numbers. For example,
            // startIndex 0 and endIndex 9 select rownum 1 to 10, and startIndex 20 and endIndex 29
            // select 21 to 30.
            string SQL =
                "with SearchResult as (" +
                commandInner +
                ")  select * from SearchResult where rownum between " +
                ( startIndex + 1 ).ToString() + " and " +
                ( endIndex + 1 ).ToString() + ";";

            DataTable table = DataAccess.ExecuteSelect( SQL, DataAccess.ConvertArrayListToDbParameters( cmdParameters ) );

            // This is the total number of matches across all pages, not only the rows in the
            // returned page.
            howManyItems = table.Rows.Count > 0 ? Convert.ToInt32( table.Rows[0]["TotalCount"] ) : 0;

            // The table already holds only the page, so it is read from row 0. The count endIndex
            // - startIndex + 1 covers the whole page, and ConvertTableToList stops early if fewer
            // rows came back.
            return ConvertTableToList( culture, table, 0, endIndex - startIndex );
        }

        public bool IsSpecificationItemNameExist( string name, string specificationGroupID )
        {
            // The check is limited to one group, so the same name may exist in other groups.
            string SQL = "SELECT SpecificationItemID FROM SpecificationItem " +
                         "WHERE SpecificationGroupID = @ID AND Name = @Name; ";

            DataTable table;
            DbParameter[] parameter = new DbParameter[2];
            parameter[0] = DataAccess.CreateParameterString( specificationGroupID );
            parameter[1] = DataAccess.CreateParameterString( name );

            table = DataAccess.ExecuteSelect( SQL, parameter );

            if( table.Rows.Count > 0 )
            {
                return true;
            }
            else
                return false;
        }

        #endregion
    }
}
