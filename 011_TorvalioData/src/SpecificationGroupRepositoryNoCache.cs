/*
 * Reads and writes specification groups and their per-culture display text with direct SQL. The
 * SpecificationGroup table holds the name, and SpecificationGroupLocale holds one DisplayName and
 * Description per culture. Reads LEFT JOIN the requested culture's locale rows onto the group
 * rows, so a group with no text in that culture is still returned. Save and Delete run inside a
 * DataTransactionScope, and Update replaces a group's locales by deleting them all and inserting
 * the current list. Search field names and sort text pass through ConvertFieldName and
 * CreateSortByText, which prefix the SpecificationGroupID column that both joined tables share
 * with its table name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using System.Data.Common;
using Torvalio;
using Torvalio.DataAccessLib.Cart;
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;

namespace Torvalio.Data
{
    public class SpecificationGroupRepositoryNoCache : ISpecificationGroupRepository
    {
        /// <summary>
        /// Locale column list with spaces at both ends, so it can sit between "SELECT" and "FROM"
        /// with no extra padding.
        /// </summary>
        private const string AllOptionGroupLocaleFields = " SpecificationGroupID , CultureID, DisplayName, Description   ";

        /// <summary>
        /// Sort text must be comma-separated names built from word characters and dots, each with
        /// an optional ASC or DESC. "Name DESC, DisplayName" passes, while text with quotes,
        /// semicolons or spaces inside a name does not.
        /// </summary>
        private static readonly Regex SafeSortByPattern = new Regex(
            @"^[\w\.]+(\s+(ASC|DESC))?(\s*,\s*[\w\.]+(\s+(ASC|DESC))?)*$", RegexOptions.IgnoreCase );

        #region Private functions

        /// <summary>
        /// Fills only the culture and text fields; the SpecificationGroupID column selected by
        /// GetLocales is not copied onto the locale.
        /// </summary>
        private SpecificationGroupLocale CreateOneLocaleFromRow( DataRow row )
        {
            SpecificationGroupLocale locale = new SpecificationGroupLocale();
            locale.CultureID = row["CultureID"].ToString();
            locale.DisplayName = row["DisplayName"].ToString();
            locale.Description = row["Description"].ToString();

            return locale;
        }

        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> list = new List<ILocale>();
            foreach ( DataRow row in localeTable.Rows )
                list.Add( CreateOneLocaleFromRow( row ) );

            return list;
        }

        private SpecificationGroup Create( SpecificationGroup specificationGroup )
        {
            string sqlCommand = "INSERT INTO SpecificationGroup ( Name ) VALUES ( @Name );SELECT @@Identity; ";

            string specificationGroupId = DataAccess.ExecuteScalar( sqlCommand,
                DataAccess.CreateParameterString( specificationGroup.Name ) );
            specificationGroup.SpecificationGroupID = specificationGroupId;

            InsertLocales( specificationGroup );

            return specificationGroup;
        }

        private SpecificationGroup Update( SpecificationGroup specificationGroup )
        {
            string sqlCommand = "UPDATE SpecificationGroup SET Name = @Name WHERE SpecificationGroupID = @SpecificationGroupID; ";

            int result = DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterString( specificationGroup.Name ),
                DataAccess.CreateParameterString( specificationGroup.SpecificationGroupID ) );

            // Locales are replaced wholesale: all rows for the group are deleted, then one row is
            // inserted per entry in Locales. An entry removed from the list therefore disappears
            // from the table, and an empty list leaves the group with no locale text.
            DeleteLocales( specificationGroup.SpecificationGroupID );
            InsertLocales( specificationGroup );

            return specificationGroup;
        }

        private void DeleteLocales( string specificationGroupID )
        {
            string sqlCommand = "DELETE FROM SpecificationGroupLocale WHERE SpecificationGroupID  = @SpecificationGroupID ; ";

            DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterString( specificationGroupID ) );
        }

        private void InsertLocales( SpecificationGroup specificationGroup )
        {
            // The foreach casts each item to SpecificationGroupLocale, and an empty Locales list
            // inserts nothing. The group ID is bound to the placeholder named @OptionGroupID.
            foreach ( SpecificationGroupLocale locale in specificationGroup.Locales )
            {
                string sqlCommand = 
                    "INSERT INTO SpecificationGroupLocale (SpecificationGroupID , CultureID, DisplayName , Description  ) " +
                    "VALUES (@OptionGroupID, @CultureID, @DisplayName, @Description );";

                DataAccess.ExecuteNonQuery( sqlCommand,
                    DataAccess.CreateParameterString( specificationGroup.SpecificationGroupID ),
                    DataAccess.CreateParameterString( locale.CultureID ),
                    DataAccess.CreateParameterString( locale.DisplayName ),
                    DataAccess.CreateParameterString( locale.Description ) );
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// DisplayName and Description come from the LEFT JOINed locale row. When the group has no
        /// row in that culture they are DBNull, and DBNull.ToString() gives an empty string.
        /// </summary>
        private SpecificationGroup CreateOneFromRow( Culture culture, DataRow row )
        {
            SpecificationGroup specificationGroup = new SpecificationGroup( culture );
            specificationGroup.SpecificationGroupID = row["SpecificationGroupID"].ToString();
            specificationGroup.Name = row["Name"].ToString();
            specificationGroup.DisplayName = row["DisplayName"].ToString();
            specificationGroup.Description = row["Description"].ToString();

            return specificationGroup;
        }

        private void CopySpecificationGroupLocales( SpecificationGroup specificationGroup, IList<ILocale> locales )
        {
            // The foreach casts each ILocale to SpecificationGroupLocale, so the list may hold
            // only that type, which is what ConvertLocaleTableToList produces.
            foreach ( SpecificationGroupLocale item in locales )
            {
                specificationGroup.Locales.Add( item );
            }
        }

        /// <summary>
        /// Both joined tables have a SpecificationGroupID column, so sort text starting with that
        /// name, in any letter case, is prefixed with the table name. "specificationGroupID desc"
        /// becomes "ORDER BY SpecificationGroup.specificationGroupID desc ". Only the start of the
        /// text is checked, and empty or pattern-failing input gives no ORDER BY.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !SafeSortByPattern.IsMatch( sortBy.Trim() ) )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "specificationgroupid" ) )
                return "ORDER BY SpecificationGroup." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Inclusive, zero-based slice that also stops at the row count: startIndex 0 and endIndex
        /// 9 yield up to ten groups.
        /// </summary>
        private IList<SpecificationGroup> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<SpecificationGroup> list = new List<SpecificationGroup>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( culture, table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// A SpecificationGroupID field name, matched case-insensitively, is prefixed with its
        /// table name for the same reason as the sort text; every other field name comes back
        /// unchanged. A null field name throws on ToLower.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch ( fieldName.ToLower() )
            {
                case "specificationgroupid":
                    return "SpecificationGroup.SpecificationGroupID";
            }
            return fieldName;
        }
        #endregion

        public SpecificationGroup Save( SpecificationGroup specificationGroup )
        {
            SpecificationGroup result;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // Only the exact string "0" selects Create; any other ID, including an empty one,
                // goes to Update.
                if ( specificationGroup.SpecificationGroupID == "0" )
                    result = Create( specificationGroup );
                else
                    result = Update( specificationGroup );
                // Reached only when the group write and the locale writes finished without
                // throwing.
                scope.Complete();
            }

            return result;
        }

        public IList<ILocale> GetLocales( string specificationGroupID )
        {
            string sqlCommand;

            // Returns the group's locale rows for every culture, not just one.
            sqlCommand = @"SELECT " + AllOptionGroupLocaleFields +"FROM SpecificationGroupLocale WHERE SpecificationGroupID  = @SpecificationGroupID ; ";

            DataTable localeTable = DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.CreateParameterString( specificationGroupID ) );

            return ConvertLocaleTableToList( localeTable );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows, but the result still carries the joined column set,
            // which becomes the schema list.
            DataTable dataTable = DataAccess.ExecuteSelect(
                @"SELECT SpecificationGroup.SpecificationGroupID, Name, DisplayName, Description
                        FROM SpecificationGroup LEFT JOIN
                                (SELECT * FROM SpecificationGroupLocale) AS L
                                ON SpecificationGroup.SpecificationGroupID = L.SpecificationGroupID
                                WHERE 1 = 0 " );
            return RepositoryUtilities.ConvertTableToSchemaItemList( dataTable );
        }

        public void Delete( string specificationGroupID )
        {
            // The group row and all of its locale rows are deleted in one scope, with
            // DeleteLocales running after the group delete.
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string sqlCommand = "DELETE FROM SpecificationGroup WHERE SpecificationGroupID = @SpecificationGroupID;";

                DataAccess.ExecuteNonQuery( sqlCommand,
                    DataAccess.CreateParameterString( specificationGroupID ) );

                DeleteLocales( specificationGroupID );

                scope.Complete();
            }
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            // Removes one culture's text from every group at once, outside any transaction scope.
            string sqlCommand = "DELETE FROM SpecificationGroupLocale WHERE CultureID = @CultureID; ";

            DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterString( cultureID ) );
        }

        public SpecificationGroup GetOne( Culture culture, string specificationGroupID )
        {
            // The culture filter sits inside the joined subquery, not in the outer WHERE, so the
            // group row is returned even when it has no locale text in that culture.
            string sqlCommand = @"SELECT SpecificationGroup.SpecificationGroupID, Name, DisplayName, Description 
FROM SpecificationGroup 
LEFT JOIN     
    (SELECT * FROM SpecificationGroupLocale WHERE CultureID = @CultureID) AS L     
    ON SpecificationGroup.SpecificationGroupID = L.SpecificationGroupID 
WHERE SpecificationGroup.SpecificationGroupID = @SpecificationGroupID;";

            DataTable dataTable = DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( specificationGroupID ) );

            // On a hit, the one culture's text goes into the group's own fields, and a second
            // query loads all of the group's locales, for every culture, into Locales. A miss
            // returns SpecificationGroup.Null.
            if ( dataTable.Rows.Count > 0 )
            {
                SpecificationGroup specificationGroup = CreateOneFromRow( culture, dataTable.Rows[0] );
                CopySpecificationGroupLocales( specificationGroup, GetLocales( specificationGroupID ) );
                return specificationGroup;
            }
            else
                return SpecificationGroup.Null;
        }

        public IList<SpecificationGroup> GetAll( Culture culture )
        {
            return GetAll( culture, string.Empty );
        }

        public IList<SpecificationGroup> GetAll( Culture culture, string sortBy )
        {
            // Lists only groups whose ID appears in SpecificationItem, so a group with no items is
            // left out.
            string sqlCommand = @"SELECT SpecificationGroup.SpecificationGroupID, Name, DisplayName, Description 
FROM SpecificationGroup 
LEFT JOIN     
    (SELECT * FROM SpecificationGroupLocale WHERE CultureID = @CultureID) AS L     
    ON SpecificationGroup.SpecificationGroupID = L.SpecificationGroupID 
WHERE SpecificationGroup.SpecificationGroupID in (SELECT DISTINCT SpecificationGroupID FROM SpecificationItem) " + CreateSortByText( sortBy ) + "; ";

            DataTable dataTable = DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            // Rows.Count as the inclusive end index converts every row, because the loop also
            // stops at the last row.
            return ConvertTableToList( culture, dataTable, 0, dataTable.Rows.Count );
        }

        public IList<SpecificationGroup> SearchSpecificationGroup( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex,
            out int howManyItems )
        {
            ArrayList parameterValues = new ArrayList();
            // The culture parameter is added first, before the filter helper appends its own,
            // matching @CultureID as the first placeholder in the query.
            parameterValues.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            string fieldName = ConvertFieldName( searchFilter.FieldName );
            string filterText = filterHelper.CreateCommandWithWhere( searchFilter, fieldName, parameterValues );

            DataTable dataTable = DataAccess.ExecuteSelect(
@"SELECT SpecificationGroup.SpecificationGroupID, Name, DisplayName, Description 
FROM SpecificationGroup 
LEFT JOIN     
    (SELECT * FROM SpecificationGroupLocale WHERE CultureID = @CultureID) AS L     
    ON SpecificationGroup.SpecificationGroupID = L.SpecificationGroupID " +
     filterText +
     CreateSortByText( sortBy ) + "; ",
            DataAccess.ConvertArrayListToDbParameters( parameterValues ) );

            // The whole filtered result is fetched, so howManyItems is the total match count,
            // while only the inclusive startIndex..endIndex slice is returned.
            howManyItems = dataTable.Rows.Count;
            dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns["SpecificationGroup.SpecificationGroupID"] };
            return ConvertTableToList( culture, dataTable, startIndex, endIndex );
        }
    }
}
