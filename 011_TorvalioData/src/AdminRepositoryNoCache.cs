/*
 * Reads and writes rows of the Admin table by sending SQL text through DataAccess and turning
 * result rows into Admin objects. Save picks insert or update by whether AdminID is the string
 * "0", and GetIDFromUserName returns that same "0" when no row matches. SearchAdmin builds its
 * WHERE clause from a SearchFilter through SearchFilterHelperNew. It adds an ORDER BY only for
 * sort text that passes SortByPattern, fetches every matching row, and then cuts out one page in
 * memory. The parameter helpers take no names, so each call lists its values in the order the
 * placeholders appear in its command.
 */
#region USING STATEMENTS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class AdminRepositoryNoCache : IAdminRepository
    {
        #region Constants

        private const string AllAdminFields = "AdminID, RegisterDate, UserName , Email ";

        /// <summary>
        /// Accepts one or more comma-separated column names, case-insensitive, each optionally in
        /// square brackets and followed by ASC or DESC. For example, "UserName DESC, [Email]"
        /// matches, while text containing a semicolon, a quote or a space inside a name does not.
        /// </summary>
        private static readonly Regex SortByPattern = new Regex(
            @"^\s*\[?\w+\]?(\s+(ASC|DESC))?\s*(,\s*\[?\w+\]?(\s+(ASC|DESC))?\s*)*$",
            RegexOptions.IgnoreCase );

        #endregion

        #region Private Methods

        private Admin Create( Admin admin )
        {
            // The SELECT @@Identity in the same batch returns the new key, which ExecuteScalar
            // hands back as the new AdminID. RegisterDate is not written here.
            string commandText =
                "INSERT INTO Admin ( UserName , Email ) " +
                "VALUES ( @UserName , @Email ); " +
                "SELECT @@Identity; ";

            string result = DataAccess.ExecuteScalar( commandText,
                DataAccess.CreateParameterString( admin.UserName ),
                DataAccess.CreateParameterString( admin.Email ) );


            admin.AdminID = result;
            return admin;
        }

        private Admin Update( Admin admin )
        {
            string commandText =
                "UPDATE Admin " +
                "SET RegisterDate = @RegisterDate, " +
                "    UserName = @UserName , " +
                "    Email = @Email " +
                "WHERE AdminID = @AdminID; ";

            // Only the date part of RegisterDate is written, so any time of day is dropped.
            DataAccess.ExecuteNonQuery( commandText,
                DataAccess.CreateParameterDateTime( admin.RegisterDate.Date ),
                DataAccess.CreateParameterString( admin.UserName ),
                DataAccess.CreateParameterString( admin.Email ),
                DataAccess.CreateParameterString( admin.AdminID ) );

            return admin;
        }

        /// <summary>
        /// Columns are read by name, so any query feeding this must return AdminID, RegisterDate,
        /// UserName and Email.
        /// </summary>
        private Admin CreateOneFromRow( DataRow row )
        {
            Admin admin = new Admin();

            admin.AdminID = row["AdminID"].ToString();
            admin.RegisterDate = ConvertUtilities.ToDateTime( row["RegisterDate"] );
            admin.UserName = row["UserName"].ToString();
            admin.Email = row["Email"].ToString();

            return admin;
        }

        /// <summary>
        /// Both bounds are zero-based row indexes and endIndex is inclusive, and the loop also
        /// stops at the last row. For example, startIndex 10 and endIndex 19 over 15 rows yield
        /// rows 10 to 14, which is five items. A startIndex past the end yields an empty list.
        /// </summary>
        private IList<Admin> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<Admin> pagelist = new List<Admin>();
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                pagelist.Add( CreateOneFromRow( table.Rows[i] ) );

            return pagelist;
        }

        /// <summary>
        /// Null, blank or non-matching sort text all give "", so the query runs without ordering
        /// rather than failing.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";

            if ( !SortByPattern.IsMatch( sortBy ) )
                return "";

            return "ORDER BY " + sortBy;
        }

        #endregion

        #region IAdminRepository

        public Admin Save( Admin admin )
        {
            Admin adminToReturn;

            // "0" marks an admin that has not been saved yet. Any other ID, even one with no
            // matching row, goes to Update.
            if ( admin.AdminID == "0" )
                adminToReturn = Create( admin );
            else
                adminToReturn = Update( admin );

            return adminToReturn;
        }

        public Admin GetOne( string adminID )
        {
            string commandText =
                "SELECT AdminID, RegisterDate, UserName , Email " +
                "FROM Admin " +
                "WHERE AdminID = @AdminID; ";

            DataTable table = DataAccess.ExecuteSelect( commandText,
                DataAccess.CreateParameterString( adminID ) );

            // Admin.Null stands for a missing row in place of a null reference.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return Admin.Null;
        }

        public string GetIDFromUserName( string userName )
        {
            string commandText =
                "SELECT AdminID " +
                "FROM Admin " +
                "WHERE UserName = @UserName; ";

            DataTable table = DataAccess.ExecuteSelect( commandText,
                DataAccess.CreateParameterString( userName ) );

            // When several rows share the user name, the first returned row wins.
            if ( table.Rows.Count > 0 )
                return table.Rows[0]["AdminID"].ToString();
            else
                return "0";
        }

        public void Delete( string adminID )
        {
            string commandText =
                "DELETE FROM Admin " +
                "WHERE AdminID = @AdminID ";

            DataAccess.ExecuteNonQuery( commandText,
                DataAccess.CreateParameterString( adminID ) );
        }

        public IList<Admin> SearchAdmin( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList paramList = new ArrayList();
            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            // The helper adds the values its WHERE text refers to into paramList, and the same
            // list is converted to database parameters below.
            string whereClause = helper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, paramList );

            string commandText =
                "SELECT AdminID, RegisterDate, UserName , Email " +
                " FROM Admin " +
                whereClause + CreateSortByText( sortBy ) +
                "; ";

            DataTable table = DataAccess.ExecuteSelect( commandText,
                DataAccess.ConvertArrayListToDbParameters( paramList ) );

            // This is the total number of matching rows before paging, so callers can work out
            // page counts.
            howManyItems = table.Rows.Count;

            DataColumn[] keyColumn = new DataColumn[1];
            keyColumn[0] = table.Columns["AdminID"];
            table.PrimaryKey = keyColumn;

            return ConvertTableToList( table, startIndex, endIndex );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            string commandText =
                "SELECT AdminID, RegisterDate, UserName , Email " +
                "FROM Admin " +
                "WHERE 0 = 1; ";

            // The always-false WHERE returns no rows but still yields the column set, which is
            // converted into schema items.
            DataTable emptyTable = DataAccess.ExecuteSelect( commandText );

            return RepositoryUtilities.ConvertTableToSchemaItemList( emptyTable );
        }

        #endregion
    }
}
