/*
 * Reads and writes the RmaAction table directly with parameterized SQL, covering the columns
 * RmaActionID, Name and IsEnabled. Save picks insert or update by whether the ID is the string
 * "0". Lists come either from a search filter turned into a WHERE clause or from an enabled-flag
 * filter, and both paths map rows through CreateOneFromRow. A caller-supplied sort order is used
 * only if it matches a fixed pattern of the known column names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;
using System.Data;
using System.Collections;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Returns;

namespace Torvalio.Data
{
    public class RmaActionRepositoryNoCache : IRmaActionRepository
    {
        #region Private

        /// <summary>
        /// Ends in a space so FROM can follow directly when the schema query is built.
        /// </summary>
        private const string _allField = "RmaActionID, Name, IsEnabled ";

        /// <summary>
        /// Accepts a comma-separated list of the three column names, each optionally in square
        /// brackets and optionally followed by ASC or DESC, in any letter case; "name desc,
        /// [RmaActionID]" matches, while "Price" or text holding a semicolon does not.
        /// </summary>
        private static readonly Regex _sortByPattern = new Regex(
            @"^\s*\[?(RmaActionID|Name|IsEnabled)\]?(\s+(ASC|DESC))?\s*(,\s*\[?(RmaActionID|Name|IsEnabled)\]?(\s+(ASC|DESC))?\s*)*$",
            RegexOptions.IgnoreCase );


        /// <summary>
        /// Null, empty or non-matching text yields no ORDER BY at all rather than an error, so an
        /// unusable sort order just leaves the rows unsorted.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( String.IsNullOrEmpty( sortBy ) || !_sortByPattern.IsMatch( sortBy ) )
                return string.Empty;
            else
                return ( "ORDER BY " + sortBy );
        }

        RmaAction Create( RmaAction rmaAction )
        {
            // Inserts the two data columns and returns the generated identity in the same batch
            // through SELECT @@Identity; that value becomes the action's new ID.
            string sql = "INSERT INTO RmaAction" +
                "( Name, IsEnabled ) " +
                "VALUES ( @Name, @IsEnabled );" +
                "SELECT @@Identity; ";

            string id = DataAccess.ExecuteScalar( sql,
                DataAccess.CreateParameterString( rmaAction.Name ),
                DataAccess.CreateParameterBool( rmaAction.IsEnabled ) );

            rmaAction.RmaActionID = id;
            return rmaAction;
        }

        RmaAction Update( RmaAction rmaAction )
        {
            string sql =
                "UPDATE RmaAction SET " +
                    "Name = @Name, " +
                    "IsEnabled = @IsEnabled " +
                "WHERE RmaActionID = @RmaActionID; ";

            string updateActionSql = sql;

            // Parameters carry only values, so they are listed in placeholder order, with the ID
            // last for the WHERE clause.
            DataAccess.ExecuteNonQuery( updateActionSql,
                 DataAccess.CreateParameterString( rmaAction.Name ),
                 DataAccess.CreateParameterBool( rmaAction.IsEnabled ),
                 DataAccess.CreateParameterString( rmaAction.RmaActionID ) );

            return rmaAction;
        }

        /// <summary>
        /// Looks up columns by name, so any SELECT feeding this must return all three columns; a
        /// NULL Name becomes an empty string through ToString.
        /// </summary>
        RmaAction CreateOneFromRow( DataRow row )
        {
            RmaAction rmaAction = new RmaAction();

            rmaAction.RmaActionID = row["RmaActionID"].ToString();
            rmaAction.Name = row["Name"].ToString();
            rmaAction.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );

            return rmaAction;
        }

        IList<RmaAction> ConvertTableToList( DataTable table )
        {
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Inclusive range capped at the row count, so the (0, Rows.Count) call from the
        /// single-table overload covers every row exactly once.
        /// </summary>
        IList<RmaAction> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<RmaAction> rmaActionList = new List<RmaAction>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                rmaActionList.Add( CreateOneFromRow( table.Rows[i] ) );
            return rmaActionList;
        }

        IList<RmaAction> Search( string sortBy, SearchFilter searchFilter )
        {
            ArrayList paramList = new ArrayList();
            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            // The helper turns the filter into a WHERE clause and adds the matching parameters to
            // paramList, which is then converted for the select call.
            string sqlParam = helper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, paramList );
            string sql =
                "SELECT RmaActionID, Name, IsEnabled FROM RmaAction " +
                sqlParam +
                CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            // Setting RmaActionID as the primary key makes the DataTable require unique ID values
            // in the result.
            DataColumn[] columns = new DataColumn[] { table.Columns["RmaActionID"] };
            table.PrimaryKey = columns;

            return ConvertTableToList( table );
        }

        IList<RmaAction> GetAllRmaAction( BoolFilter isEnabled )
        {
            // The enabled filter is turned into SQL text by the flag helper and joined into the
            // query, so this select takes no parameters.
            string sql =
                "SELECT RmaActionID, Name, IsEnabled FROM RmaAction " +
                FlagFilterHelper.CreateFlagFilterWithWhere( "IsEnabled",
                RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( sql );
            DataColumn[] columns = new DataColumn[] { table.Columns["RmaActionID"] };
            table.PrimaryKey = columns;

            return ConvertTableToList( table );
        }
        #endregion
        #region Public

        public RmaAction Save( RmaAction rmaAction )
        {
            if ( rmaAction.RmaActionID == "0" )
                return Create( rmaAction );
            else
                return Update( rmaAction );
        }

        public RmaAction GetOne( string rmaActionID )
        {
            string sql =
                "SELECT RmaActionID, Name, IsEnabled FROM RmaAction " +
                "WHERE RmaActionID = @RmaActionID; ";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( rmaActionID ) );
            // A missing ID yields RmaAction.Null instead of null.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return RmaAction.Null;
        }

        public IList<RmaAction> GetAll( BoolFilter isEnabled )
        {
            return GetAllRmaAction( isEnabled );
        }

        public void Delete( string rmaActionID )
        {
            // Complete is reached only if the delete returns without an exception; a failed delete
            // leaves the scope without being completed.
            using ( DataTransactionScope dataTransactionScope = new DataTransactionScope() )
            {
                string rmaActionSql =
                    "DELETE FROM RmaAction " +
                    "WHERE RmaActionID = @RmaActionID; ";

                DataAccess.ExecuteNonQuery( rmaActionSql, DataAccess.CreateParameterString( rmaActionID ) );

                dataTransactionScope.Complete();
            }
        }

        public IList<RmaAction> SearchRmaAction( string sortBy, SearchFilter searchFilter )
        {
            return Search( sortBy, searchFilter );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // The condition 0 = 1 matches no rows but still returns the column definitions, which
            // are turned into schema items.
            DataTable table = DataAccess.ExecuteSelect( "SELECT " + _allField + "FROM RmaAction WHERE 0 = 1; " );
            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        } 
        #endregion
    }
}
