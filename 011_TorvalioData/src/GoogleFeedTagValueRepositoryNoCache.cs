/*
 * Reads and writes GoogleFeedTagValue rows through the shared DataAccess helpers. Every read
 * left-joins GoogleFeedTag, so each row also carries its tag's name and type ID. Save checks for
 * the row with GetOne and then, inside a DataTransactionScope, inserts it and takes the new
 * identity or updates it. The list reads pass the caller's sort text through CreateSortByText and
 * map rows over an inclusive index range in ConvertTableToList. GoogleFeedTagValueRepository calls
 * this class whenever its cache misses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;

namespace Torvalio.Data
{
    public class GoogleFeedTagValueRepositoryNoCache: IGoogleFeedTagValueRepository
    {
        /// <summary>
        /// GoogleFeedTagID is qualified because the value table and the joined tag table both have
        /// it. TagName and GoogleFeedTagTypeID come from the join and are not read by
        /// CreateOneFromRow.
        /// </summary>
        private const string AllGoogleTagValueField = " GoogleFeedTagValueID, ValueName, GoogleFeedTagValue.GoogleFeedTagID, TagName, GoogleFeedTagTypeID ";

        private GoogleFeedTagValue Create( GoogleFeedTagValue googleFeedTagValue )
        {
            string createSql = "INSERT INTO GoogleFeedTagValue" +
                        "(ValueName, GoogleFeedTagID) " +
                        "VALUES ( @ValueName, @GoogleFeedTagID );" +
                        "SELECT @@Identity; ";

            string GoogleFeedTagID = DataAccess.ExecuteScalar( createSql,
                        DataAccess.CreateParameterString( googleFeedTagValue.ValueName ),
                        DataAccess.CreateParameterString( googleFeedTagValue.GoogleFeedTagID ) );

            googleFeedTagValue.GoogleFeedTagValueID = GoogleFeedTagID;

            return googleFeedTagValue;
        }

        /// <summary>
        /// Rewrites the value name and parent tag of the row with the object's value ID and returns
        /// the same object. Arguments follow placeholder order.
        /// </summary>
        private GoogleFeedTagValue Update( GoogleFeedTagValue googleFeedTagValue )
        {
            string updateSql = "UPDATE GoogleFeedTagValue SET " +
                             "ValueName = @ValueName, " +
                             "GoogleFeedTagID = @GoogleFeedTagID " +
                             "WHERE GoogleFeedTagValueID = @GoogleFeedTagValueID; ";

            int rowAffected = DataAccess.ExecuteNonQuery( updateSql,
                                    DataAccess.CreateParameterString( googleFeedTagValue.ValueName ),
                                    DataAccess.CreateParameterString( googleFeedTagValue.GoogleFeedTagID ),
                                    DataAccess.CreateParameterString( googleFeedTagValue.GoogleFeedTagValueID ) );

            return googleFeedTagValue;
        }

        /// <summary>
        /// Reads only the value table's own three columns. A DBNull value becomes an empty string
        /// through ToString.
        /// </summary>
        private GoogleFeedTagValue CreateOneFromRow( DataRow row )
        {
            GoogleFeedTagValue googleFeedTagValue = new GoogleFeedTagValue();

            googleFeedTagValue.GoogleFeedTagValueID = row["GoogleFeedTagValueID"].ToString();
            googleFeedTagValue.ValueName = row["ValueName"].ToString();
            googleFeedTagValue.GoogleFeedTagID = row["GoogleFeedTagID"].ToString();

            return googleFeedTagValue;
        }

        /// <summary>
        /// Takes rows startIndex through endIndex inclusive and stops at the table's end. With 8
        /// rows, (5, 10) yields rows 5, 6 and 7.
        /// </summary>
        private IList<GoogleFeedTagValue> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<GoogleFeedTagValue> list = new List<GoogleFeedTagValue>();
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        private bool IsSafeSortBy( string sortBy )
        {
            // Passes only a comma list of names made of word characters, dots and brackets, each
            // with an optional ASC or DESC. "ValueName ASC" passes, and "ValueName; x" fails.
            return Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase );
        }

        /// <summary>
        /// Null, blank or pattern-failing text gives "", and the query then runs unsorted.
        /// "ValueName DESC" gives "ORDER BY ValueName DESC ".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !IsSafeSortBy( sortBy ) )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "GoogleFeedTag" ) ) 
                return "ORDER BY GoogleFeedTagValue." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }
       
        #region Public Methods

        /// <summary>
        /// GetOne's IsNull result decides between insert and update. The lookup runs before the
        /// scope opens, and Complete is reached only if the write did not throw.
        /// </summary>
        public GoogleFeedTagValue Save( GoogleFeedTagValue googleFeedTagValue )
        {
            GoogleFeedTagValue returnGoogleFeedTagValue = GetOne( googleFeedTagValue.GoogleFeedTagValueID );

            using ( DataTransactionScope tranScope = new DataTransactionScope() )
            {
                if ( returnGoogleFeedTagValue.IsNull )
                    returnGoogleFeedTagValue = Create( googleFeedTagValue );
                else
                    returnGoogleFeedTagValue = Update( googleFeedTagValue );
                tranScope.Complete();
            }
            return returnGoogleFeedTagValue;
        }

        /// <summary>
        /// The WHERE column is qualified to the value table. The first matching row wins, and
        /// GoogleFeedTagValue.Null comes back when none matches, which Save relies on.
        /// </summary>
        public GoogleFeedTagValue GetOne( string googleFeedTagValueID )
        {
            string sql = "SELECT " + AllGoogleTagValueField + "FROM GoogleFeedTagValue " +
                        "LEFT JOIN " +
                        "    (SELECT * FROM GoogleFeedTag) L " +
                        "    ON GoogleFeedTagValue.GoogleFeedTagID = L.GoogleFeedTagID " +
                        "WHERE GoogleFeedTagValue.GoogleFeedTagValueID = @GoogleFeedTagValueID " ;

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( googleFeedTagValueID ) );
                       
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return GoogleFeedTagValue.Null;
        }

        public IList<GoogleFeedTagValue> GetAll()
        {
            // An empty sort string makes CreateSortByText add no ORDER BY clause.
            return GetAll( String.Empty );
        }

        public IList<GoogleFeedTagValue> GetAll( string sortBy )
        {
            string sql = "SELECT " + AllGoogleTagValueField + "FROM GoogleFeedTagValue " +
                            "LEFT JOIN " +
                            "    (SELECT * FROM GoogleFeedTag) L " +
                            "    ON GoogleFeedTagValue.GoogleFeedTagID = L.GoogleFeedTagID " +
                            CreateSortByText( sortBy ) + "; ";
            DataTable table = DataAccess.ExecuteSelect( sql );
           
            // Rows.Count as the inclusive end is cut off by the bound check, so every row is
            // returned.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        public IList<GoogleFeedTagValue> GetAllByTagID( string googleFeedTagID )
        {
            return GetAllByTagID( googleFeedTagID, String.Empty );
        }

        /// <summary>
        /// Filters by parent tag on the value table's own GoogleFeedTagID column, so values whose
        /// tag row is missing still match.
        /// </summary>
        public IList<GoogleFeedTagValue> GetAllByTagID( string googleFeedTagID, string sortBy )
        {
            string sql = "SELECT " + AllGoogleTagValueField + "FROM GoogleFeedTagValue " +
                        "LEFT JOIN " +
                        "    (SELECT * FROM GoogleFeedTag) L " +
                        "    ON GoogleFeedTagValue.GoogleFeedTagID = L.GoogleFeedTagID " +
                        "WHERE GoogleFeedTagValue.GoogleFeedTagID = @GoogleFeedTagID " +
                        CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( googleFeedTagID ));
           
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows but keeps the joined column set for the schema items.
            string sql = "SELECT " + AllGoogleTagValueField + "FROM GoogleFeedTagValue " +
                        "LEFT JOIN " +
                        "    (SELECT * FROM GoogleFeedTag) L " +
                        "    ON GoogleFeedTagValue.GoogleFeedTagID = L.GoogleFeedTagID " +
                        "WHERE 1 = 0 ";

            DataTable table = DataAccess.ExecuteSelect( sql );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public void Delete( string googleFeedTagValueID )
        {
            // Complete is reached only when the DELETE did not throw.
            using ( DataTransactionScope tranScope = new DataTransactionScope() ) 
            {
                string deleteSql = "DELETE FROM GoogleFeedTagValue WHERE GoogleFeedTagValueID = @GoogleFeedTagValueID;";
                DataAccess.ExecuteNonQuery( deleteSql, DataAccess.CreateParameterString( googleFeedTagValueID ) );
        
                tranScope.Complete();
            }
        }
        #endregion
    }
}
