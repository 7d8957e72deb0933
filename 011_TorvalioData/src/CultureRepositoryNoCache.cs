/*
 * Reads and writes rows of the Culture table through the shared DataAccess helper, with no
 * caching, and turns each result row into a Culture. Save sends a culture whose CultureID is "0"
 * to Create, which takes one above the current maximum ID, and any other culture to Update. List
 * queries load every matching row into a DataTable and then copy an inclusive index range of it,
 * and SearchCulture reports the full match count before that cut. SQL is built from fixed text,
 * filter-helper output and a sort clause that must first pass a pattern check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class CultureRepositoryNoCache : ICultureRepository
    {
        private const string AllFields = " CultureID , Name , DisplayName , Enabled ";

        // Private methods

        public static int GetMaxCultureID()
        {
            string textCommand = "SELECT Max(CultureID) FROM Culture ";

            return ConvertUtilities.ToInt32( DataAccess.ExecuteScalar( textCommand ) );
        }

        /// <summary>
        /// Inserts a row with an explicit CultureID and writes that ID back as text onto the passed
        /// object, so the returned culture is the caller's own instance carrying the new key.
        /// </summary>
        private Culture Create( Culture culture )
        {
            int maxID = GetMaxCultureID() + 1; // It is a fake CultureID, because @@Identity is not compatible.
            string textCommand =
                "INSERT INTO Culture (" +
                    "CultureID " +
                    ", " + " Name " +
                    ", " + "DisplayName " +
                    ", " + "Enabled " +
                    ") VALUES (" +
                    "@CultureID " +
                    ", " + "@Name " +
                    ", " + "@DisplayName " +
                    ", " + "@Enabled" +
                    "); ";

            // The parameters follow the order in which the placeholders appear in the INSERT text
            // (ID, Name, DisplayName, Enabled), so keep both in step when adding a column.
            DbParameter[] parameters = new DbParameter[4];
            parameters[0] = DataAccess.CreateParameterInt32( maxID );
            parameters[1] = DataAccess.CreateParameterString( culture.Name );
            parameters[2] = DataAccess.CreateParameterString( culture.DisplayName );
            parameters[3] = DataAccess.CreateParameterBool( culture.Enabled );

            DataAccess.ExecuteNonQuery( textCommand, parameters );

            culture.CultureID = maxID.ToString();
            return culture;
        }

        /// <summary>
        /// Overwrites Name, DisplayName and Enabled on the row with a matching CultureID; the ID
        /// itself is not changed here. CultureID goes last among the parameters because its
        /// placeholder comes last, in the WHERE clause.
        /// </summary>
        private Culture Update( Culture culture )
        {
            string textCommand =
                "UPDATE Culture " +
                "SET " + "Name = @Name " +
                ", " + "DisplayName = @DisplayName " +
                ", " + "Enabled = @Enabled" +
                " WHERE CultureID = @CultureID;";

            DbParameter[] parameters = new DbParameter[4];
            parameters[0] = DataAccess.CreateParameterString( culture.Name );
            parameters[1] = DataAccess.CreateParameterString( culture.DisplayName );
            parameters[2] = DataAccess.CreateParameterBool( culture.Enabled );
            parameters[3] = DataAccess.CreateParameterString( culture.CultureID );

            DataAccess.ExecuteNonQuery( textCommand, parameters );

            return culture;
        }

        /// <summary>
        /// Builds a Culture from one row that must carry all four columns by name; Enabled goes
        /// through ConvertUtilities.ToBoolean and the other fields are taken as text.
        /// </summary>
        private Culture CreateOneFromRow( DataRow row )
        {
            Culture item = new Culture();
            item.CultureID = row["CultureID"].ToString();
            item.Name = row["Name"].ToString();
            item.DisplayName = row["DisplayName"].ToString();
            item.Enabled = ConvertUtilities.ToBoolean( row["Enabled"] );
            return item;
        }

        /// <summary>
        /// Copies rows startIndex through endIndex, both included, and stops early at the end of
        /// the table: with 15 rows, 10 and 19 give rows 10 to 14, and a startIndex at or past the
        /// row count gives an empty list.
        /// </summary>
        private IList<Culture> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<Culture> list = new List<Culture>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Blank or null text gives no ordering, and "cultureid" in any case, once trimmed, maps to
        /// ordering by CultureID. Other text must be a comma-separated list of names made of
        /// letters, digits, underscores, brackets and dots, each optionally followed by ASC or
        /// DESC. So "Name DESC, DisplayName" becomes "ORDER BY Name DESC, DisplayName ", while text
        /// with any other character, such as a semicolon, is dropped and the query runs unsorted.
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else
                if ( sortBy.Trim().ToLower() == "cultureid" )
                    return "ORDER BY CultureID ";
                else if ( !Regex.IsMatch( sortBy, @"^\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                    return "";
                else
                    return "ORDER BY " + sortBy + " ";
        }

        // ICultureRepository methods

        public Culture Save( Culture culture )
        {
            // A CultureID of "0" marks a culture not yet stored; GetIDByName returns the same "0"
            // when no name matches.
            if ( culture.CultureID == "0" )
                return Create( culture );
            else
                return Update( culture );
        }

        public Culture GetOne( string cultureID )
        {
            string textCommand =
                "SELECT " +
                " CultureID" + " , " +
                "Name" + " , " +
                "DisplayName" + " , " +
                "Enabled " +
                "FROM Culture " +
                "WHERE CultureID = @CultureID; ";

            DataTable table;
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( cultureID );
            table = DataAccess.ExecuteSelect( textCommand, parameters );

            // Only the first row is used; when none matches, the shared Culture.Null value is
            // returned instead of null.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return Culture.Null;
        }

        public string GetIDByName( string name )
        {
            string textCommand = "SELECT CultureID FROM Culture WHERE Name = @Name; ";

            DataTable table;
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( name );
            table = DataAccess.ExecuteSelect( textCommand, parameters );

            // With several cultures of the same name, the first row's ID is returned.
            if ( table.Rows.Count == 0 )
                return "0";
            else
                return table.Rows[0]["CultureID"].ToString();
        }

        public void Delete( string cultureID )
        {
            string textCommand =
                "DELETE FROM Culture " +
                "WHERE CultureID = @CultureID ;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( cultureID );
            DataAccess.ExecuteNonQuery( textCommand, parameters );
        }

        public IList<Culture> GetAll()
        {
            DataTable table;
            table = DataAccess.ExecuteSelect(
                "SELECT CultureID, Name, DisplayName, Enabled FROM Culture; " );

            // Setting the primary key makes the DataTable require distinct CultureID values among
            // the loaded rows; passing Rows.Count as the end still covers each row once, since the
            // copy loop stops below the count.
            table.PrimaryKey = new DataColumn[] { table.Columns["CultureID"] };

            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        public IList<Culture> GetByEnabled( bool enabled )
        {
            string textCommand =
                "SELECT " +
                "CultureID" +
                ", Name" +
                ", DisplayName" +
                ", Enabled" +
                " FROM Culture" +
                " WHERE Enabled = @Enalbed; ";

            DataTable table;
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterBool( enabled );
            table = DataAccess.ExecuteSelect( textCommand, parameters );

            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        public IList<Culture> SearchCulture( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList dbParameters = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            // The helper adds its parameter values to dbParameters and returns the WHERE text that
            // refers to them, so both must come from this same call.
            string andStatement = filterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, dbParameters );

            string textCommand =
                "SELECT " +
                "CultureID" + " , " +
                "Name" + " , " +
                "DisplayName" + " , " +
                "Enabled " +
                "FROM  Culture " +
                andStatement + CreateSortByText( sortBy ) + ";";

            DataTable table = DataAccess.ExecuteSelect( textCommand, DataAccess.ConvertArrayListToDbParameters( dbParameters ) );

            // The count covers all matching rows before the page is cut, so callers can work out
            // paging: with 42 matches and a range of 0 to 9 it is 42 while ten cultures come back.
            howManyItems = table.Rows.Count;

            table.PrimaryKey = new DataColumn[] { table.Columns["CultureID"] };

            return ConvertTableToList( table, startIndex, endIndex );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            string textCommand =
                "SELECT " +
                "CultureID" + " , " +
                "Name" + " , " +
                "DisplayName" + " , " +
                "Enabled " +
                "FROM  Culture " +
                " WHERE 0 = 1; ";

            // WHERE 0 = 1 returns no rows, but the DataTable still holds the selected columns and
            // their types, which RepositoryUtilities turns into schema items.
            DataTable tableSchema = DataAccess.ExecuteSelect( textCommand );

            return RepositoryUtilities.ConvertTableToSchemaItemList( tableSchema );

        }
    }
}
