/*
 * Reads and writes GoogleFeedTag rows through the shared DataAccess helpers, and every read query
 * left-joins GoogleFeedTagType so its rows also carry the type name. Save looks the tag up by ID
 * with GetOne and then, inside a DataTransactionScope, either inserts it and takes the new
 * identity or updates it. The list queries pass their sort text through CreateSortByText and map
 * rows with ConvertTableToList over an inclusive index range. The search method builds its WHERE
 * clause and parameters with SearchFilterHelperNew and pages the result in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;

namespace Torvalio.Data
{
    public class GoogleFeedTagRepositoryNoCache: IGoogleFeedTagRepository
    {
        /// <summary>
        /// Spaces at both ends let the list sit between "SELECT " and "FROM" unpadded.
        /// GoogleFeedTagTypeID is qualified because both joined tables have that column.
        /// TagTypeName comes from the join and is not read by CreateOneFromRow.
        /// </summary>
        private const string AllGoogleTagField = " GoogleFeedTagID, TagName, GoogleFeedTag.GoogleFeedTagTypeID, TagTypeName ";


        private GoogleFeedTag Create( GoogleFeedTag googleFeedTag )
        {
            string createSql = "INSERT INTO GoogleFeedTag "+
                "( TagName, GoogleFeedTagTypeID ) " +
                "VALUES ( @TagName, @GoogleFeedTagTypeID );" +
                "SELECT @@Identity; ";


            string GoogleTagID = DataAccess.ExecuteScalar( createSql, 
                   DataAccess.CreateParameterString( googleFeedTag.TagName ),
                   DataAccess.CreateParameterString( googleFeedTag.GoogleFeedTagTypeID ));

            googleFeedTag.GoogleFeedTagID = GoogleTagID;

            return googleFeedTag;
        }

        /// <summary>
        /// Rewrites the name and type of the row with the object's ID and returns the same object.
        /// Arguments follow the order of the placeholders in the statement.
        /// </summary>
        private GoogleFeedTag Update( GoogleFeedTag googleFeedTag )
        {
            string updateSql = "UPDATE GoogleFeedTag SET " +
                             "TagName = @TagName, "+
                             "GoogleFeedTagTypeID = @GoogleFeedTagTypeID " +
                             "WHERE GoogleFeedTagID = @GoogleFeedTagID; ";

            int rowAffected = DataAccess.ExecuteNonQuery( updateSql, 
                              DataAccess.CreateParameterString( googleFeedTag.TagName ),
                              DataAccess.CreateParameterString( googleFeedTag.GoogleFeedTagTypeID ),
                              DataAccess.CreateParameterString( googleFeedTag.GoogleFeedTagID ));

            return googleFeedTag;
        }

        /// <summary>
        /// Counts every tag with no filter applied.
        /// </summary>
        private int GetGoogleFeedTagCount()
        {
            // Uses the same LEFT JOIN as the list queries, so tags without a matching type row are
            // still counted.
            object result = DataAccess.ExecuteScalar( 
                "SELECT COUNT (GoogleFeedTagID) AS [RowCount] " +
                "FROM GoogleFeedTag " +
                "LEFT JOIN " +
                "    (SELECT * FROM GoogleFeedTagType) L " +
                "    ON GoogleFeedTag.GoogleFeedTagTypeID = L.GoogleFeedTagTypeID " );

            return ConvertUtilities.ToInt32( result );
        }
        /// <summary>
        /// Reads only the tag's own three columns. ToString turns a DBNull value into an empty
        /// string.
        /// </summary>
        private GoogleFeedTag CreateOneFromRow( DataRow row )
        {
            GoogleFeedTag googleFeedTag = new GoogleFeedTag();

            googleFeedTag.GoogleFeedTagID = row["GoogleFeedTagID"].ToString();
            googleFeedTag.TagName = row["TagName"].ToString();
            googleFeedTag.GoogleFeedTagTypeID = row["GoogleFeedTagTypeID"].ToString();

            return googleFeedTag;
        }

        /// <summary>
        /// Copies rows startIndex through endIndex inclusive and stops at the table's end. With 25
        /// rows, (10, 19) gives 10 tags, (20, 29) gives the last 5, and a start past index 24 gives
        /// an empty list.
        /// </summary>
        private IList<GoogleFeedTag> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<GoogleFeedTag> list = new List<GoogleFeedTag>();
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Passes only a comma list of names made of word characters, dots and square brackets,
        /// each optionally followed by ASC or DESC in any case. "TagName desc, [GoogleFeedTagID]"
        /// passes, and text with a semicolon, quote or parenthesis fails.
        /// </summary>
        private bool IsSafeSortBy( string sortBy )
        {
            return Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase );
        }

        /// <summary>
        /// Null, blank or pattern-failing text yields "", so the query runs unsorted instead of
        /// failing. "TagName DESC" becomes "ORDER BY TagName DESC ", whose trailing space keeps it
        /// apart from the caller's semicolon.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !IsSafeSortBy( sortBy ) )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "GoogleFeedTagID" ) ) 
                return "ORDER BY GoogleFeedTag." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// The match ignores case, so "googleFeedTagTypeId" is also qualified with GoogleFeedTag,
        /// which avoids clashing with the joined type table's column. Other names come back in
        /// their original casing, and a null name throws at ToLower.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            string returnString = fieldName.ToLower();
            switch ( returnString )
            {
                case "googlefeedtagtypeid":
                    return "GoogleFeedTag.GoogleFeedTagTypeID";
                default:
                    return fieldName;
            }
        }
        
        #region Public Methods

        /// <summary>
        /// The IsNull flag of GetOne's result chooses insert or update. The lookup runs before the
        /// scope opens, and Complete is reached only if the write did not throw.
        /// </summary>
        public GoogleFeedTag Save( GoogleFeedTag googleFeedTag )
        {
            GoogleFeedTag returnGoogleFeedTag = GetOne( googleFeedTag.GoogleFeedTagID );

            using ( DataTransactionScope tranScope = new DataTransactionScope() )
            {
                if ( returnGoogleFeedTag.IsNull )
                    returnGoogleFeedTag = Create( googleFeedTag );
                else
                    returnGoogleFeedTag = Update( googleFeedTag );
                tranScope.Complete();
            }
            return returnGoogleFeedTag;
        }

        /// <summary>
        /// WHERE 1 = 0 returns no rows, but the table still carries the joined columns that are
        /// turned into schema items.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            string sql = "SELECT " + AllGoogleTagField + "FROM GoogleFeedTag " +
                        "LEFT JOIN " +
                        "    (SELECT * FROM GoogleFeedTagType) L " +
                        "    ON GoogleFeedTag.GoogleFeedTagTypeID = L.GoogleFeedTagTypeID " +
                        "WHERE 1 = 0 ";

            DataTable table = DataAccess.ExecuteSelect( sql );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// Takes the first matching row, or returns GoogleFeedTag.Null, which Save tests with
        /// IsNull.
        /// </summary>
        public GoogleFeedTag GetOne( string googleFeedTagID )
        {
            string sql = "SELECT " + AllGoogleTagField + "FROM GoogleFeedTag " +
                        "LEFT JOIN " +
                        "    (SELECT * FROM GoogleFeedTagType) L " +
                        "    ON GoogleFeedTag.GoogleFeedTagTypeID = L.GoogleFeedTagTypeID " +
                        "WHERE GoogleFeedTagID = @GoogleFeedTagID;";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( googleFeedTagID ) );
           
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return GoogleFeedTag.Null;
        }

        public IList<GoogleFeedTag> GetAll()
        {
            return GetAll( String.Empty );
        }

        public IList<GoogleFeedTag> GetAll( string sortBy )
        {
            string sql = "SELECT " + AllGoogleTagField + "FROM GoogleFeedTag " +
                        "LEFT JOIN " +
                        "    (SELECT * FROM GoogleFeedTagType) L " +
                        "    ON GoogleFeedTag.GoogleFeedTagTypeID = L.GoogleFeedTagTypeID " +
                        CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( sql );
           

            // Passing Rows.Count as the inclusive end is harmless: the bound check in
            // ConvertTableToList stops at the last row.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        public IList<GoogleFeedTag> GetAllByTagTypeID( string googleFeedTagTypeID )
        {
            return GetAllByTagTypeID( googleFeedTagTypeID, String.Empty );
        }

        public IList<GoogleFeedTag> GetAllByTagTypeID( string googleFeedTagTypeID, string sortBy )
        {
            string sql = "SELECT " + AllGoogleTagField + "FROM GoogleFeedTag " +
                        "LEFT JOIN " +
                        "    (SELECT * FROM GoogleFeedTagType) L " +
                        "    ON GoogleFeedTag.GoogleFeedTagTypeID = L.GoogleFeedTagTypeID " +
                        "WHERE GoogleFeedTag.GoogleFeedTagTypeID = @GoogleFeedTagTypeID " +
                        CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( googleFeedTagTypeID ));
           
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Loads every tag matching the filter, then slices startIndex..endIndex in memory. For
        /// example, 0 and 9 give at most 10 tags, while howManyItems counts all matches.
        /// </summary>
        public IList<GoogleFeedTag> SearchGoogleFeedTag( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList list = new ArrayList();
            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            // The helper fills list with the values its WHERE text refers to, and these become the
            // query parameters. A null searchFilter throws here.
            string fieldName = ConvertFieldName( searchFilter.FieldName );
            string commandWhereText = helper.CreateCommandWithWhere( searchFilter, fieldName, list );

            DataTable table = DataAccess.ExecuteSelect( 
                "SELECT " + AllGoogleTagField + "FROM GoogleFeedTag " +
                "LEFT JOIN " +
                "    (SELECT * FROM GoogleFeedTagType) L " +
                "    ON GoogleFeedTag.GoogleFeedTagTypeID = L.GoogleFeedTagTypeID " + 
                commandWhereText +  
                CreateSortByText(sortBy) + "; ", 
                DataAccess.ConvertArrayListToDbParameters(list));

            // howManyItems is the number of rows this filtered query returned.
            howManyItems = table.Rows.Count;

            table.PrimaryKey = new DataColumn[] { table.Columns["GoogleFeedTagID"] };

            return ConvertTableToList( table, startIndex, endIndex );
        }

        /// <summary>
        /// Complete is reached only when the DELETE did not throw.
        /// </summary>
        public void Delete( string googleFeedTagID )
        {
            using ( DataTransactionScope tranScope = new DataTransactionScope() ) 
            {
                string deleteSql = "DELETE FROM GoogleFeedTag WHERE GoogleFeedTagID = @GoogleFeedTagID;";
                DataAccess.ExecuteNonQuery( deleteSql, DataAccess.CreateParameterString( googleFeedTagID ) );
        
                tranScope.Complete();
            }
        }
        #endregion
    }
}
