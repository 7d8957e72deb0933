/*
 * Reads and writes the rows that link a Google feed tag to an option group, keyed by the pair of
 * their IDs, using parameterized SQL through the DataAccess helper. Each read joins in the tag's
 * name and the option group's localized name, filtered by culture except in the schema query, and
 * CreateOneFromRow turns each result row into a GoogleOptionMapping. Create inserts a row and then
 * re-reads it with GetOne, so the returned object carries the joined names. Save calls Create only
 * when GetOne finds no matching pair, and Update deletes the old pair before creating the new one.
 * SearchGoogleOptionMapping returns one page of a filtered, sorted result and a total count from a
 * second query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;
using Torvalio.Data;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;


namespace Torvalio.Data.Implementation
{
    /// <summary>
    /// Holds no state, so each call builds its own SQL text and parameter array.
    /// </summary>
    internal class GoogleOptionMappingAccess
    {
        /// <summary>
        /// Expects the four columns that the join queries select. A LEFT JOIN with no match yields
        /// DBNull for TagName or Name, and DBNull.ToString() gives an empty string, so those names
        /// come back empty rather than null.
        /// </summary>
        private GoogleOptionMapping CreateOneFromRow( DataRow row )
        {
            GoogleOptionMapping googleOptionMapping = new GoogleOptionMapping();

            googleOptionMapping.GoogleFeedTagID = row["GoogleFeedTagID"].ToString();
            googleOptionMapping.GoogleFeedTagName = row["TagName"].ToString();
            googleOptionMapping.OptionGroupID = row["OptionGroupID"].ToString();
            googleOptionMapping.OptionGroupName = row["Name"].ToString();

            return googleOptionMapping;
        }

        private IList<GoogleOptionMapping> ConvertTableToList( DataTable table )
        {
            IList<GoogleOptionMapping> list = new List<GoogleOptionMapping>();
            foreach ( DataRow row in table.Rows )
            {
                list.Add( CreateOneFromRow( row ) );
            }
            return list;
        }

        /// <summary>
        /// Both bounds are inclusive and are indexes into this table's rows, and the loop also
        /// stops at Rows.Count. For example, with 5 rows and bounds 0..9, indexes 0 to 4 are read
        /// and the list holds 5 items.
        /// </summary>
        private IList<GoogleOptionMapping> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<GoogleOptionMapping> list = new List<GoogleOptionMapping>();
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
            {
                list.Add( CreateOneFromRow( table.Rows[i] ) );
            }
            return list;
        }

        private GoogleOptionMapping Create( Culture culture, GoogleOptionMapping googleOptionMapping )
        {
            // Inserts only the two key columns, because the names are read from the joined tables.
            string sql = "INSERT INTO GoogleOptionMapping " +
                "(GoogleFeedTagID ," +
                "OptionGroupID ) " +
                "VALUES ( @GoogleFeedTagID, " +
                "@OptionGroupID );";

            int count;

            // The values are passed without names, in the same order as the placeholders
            // @GoogleFeedTagID and @OptionGroupID in the SQL, so keep the two in step.
            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( googleOptionMapping.GoogleFeedTagID ),
                DataAccess.CreateParameterString( googleOptionMapping.OptionGroupID ),
            };

            count = DataAccess.ExecuteNonQuery( sql, parameters );

            // Only an insert that affects exactly one row is re-read. Any other count returns the
            // Null object instead of a mapping.
            if ( count == 1 )
                return GetOne( culture, googleOptionMapping.GoogleFeedTagID, googleOptionMapping.OptionGroupID );
            else
                return GoogleOptionMapping.Null;
        }

        private string CreateSortByText( string sortBy )
        {
            // Accepts only a comma-separated list of names made of word characters, dots and
            // brackets, each optionally followed by ASC or DESC. Anything else, including empty
            // input, falls back to sorting by GoogleFeedTagID. For example, "TagName DESC, Name"
            // becomes " ORDER BY TagName DESC, Name ", while input containing a semicolon or a
            // quote gets the default.
            if ( String.IsNullOrEmpty( sortBy ) || !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return " ORDER BY GoogleOptionMapping.GoogleFeedTagID ";
            else if ( sortBy.Trim().ToLower().StartsWith( "GoogleFeedTagID" ) )
                return " ORDER BY GoogleOptionMapping." + sortBy.Trim() + " ";
            else
                return " ORDER BY " + sortBy + " ";
        }

        private string ConvertFieldName( string fieldName )
        {
            // Lower-casing makes the match case-insensitive, so "OptionGroupID" and
            // "optiongroupid" both map to the qualified column. A null field name throws here.
            switch ( fieldName.ToLower() )
            {
                case "googlefeedtagid":
                    return "GoogleOptionMapping.GoogleFeedTagID";
                case "optiongroupid":
                    return "GoogleOptionMapping.OptionGroupID";
                default:
                    // Any other name is used as given only if it has just word characters, dots
                    // and brackets. An empty name also passes this pattern, because the pattern
                    // allows zero characters. A name that fails the pattern becomes
                    // GoogleFeedTagID.
                    if ( Regex.IsMatch( fieldName, @"^[\w\.\[\]]*$" ) )
                        return fieldName;
                    return "GoogleOptionMapping.GoogleFeedTagID";
            }
        }

        private string DeleteCondition( string googleFeedTagID, string optionGroupID )
        {
            // An empty tag ID is tested first, so when both IDs are empty the condition matches on
            // OptionGroupID alone. The callers must pass parameters that match whichever
            // placeholders the chosen clause contains.
            if ( String.IsNullOrEmpty( googleFeedTagID ) )
                return " WHERE OptionGroupID = @OptionGroupID ";
            else if ( String.IsNullOrEmpty( optionGroupID ) )
                return " WHERE GoogleFeedTagID = @GoogleFeedTagID ";
            else
                return " WHERE GoogleFeedTagID = @GoogleFeedTagID AND OptionGroupID = @OptionGroupID ";
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows, only the column layout of the join. That is why the
            // locale subquery here has no culture filter or parameter.
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT GoogleOptionMapping.GoogleFeedTagID, GoogleOptionMapping.OptionGroupID, GoogleFeedTag.TagName, OptionGroup.Name " +
                "FROM GoogleOptionMapping " +
                "LEFT JOIN " +
                "    (SELECT GoogleFeedTagID, TagName FROM GoogleFeedTag) AS GoogleFeedTag " +
                "     ON GoogleOptionMapping.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID " +
                "LEFT JOIN " +
                "    (SELECT OptionGroup.OptionGroupID , GroupLocale.Name, GroupLocale.DisplayText " +
                "FROM OptionGroup " +
                "     LEFT JOIN " +
                "        (SELECT OptionGroupID, Name, DisplayText FROM OptionGroupLocale) AS GroupLocale " +
                "         ON OptionGroup.OptionGroupID = GroupLocale.OptionGroupID) AS OptionGroup " +
                "ON GoogleOptionMapping.OptionGroupID = OptionGroup.OptionGroupID " +
                "WHERE 1 = 0 " );
            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        public void Delete( string optionGroupID )
        {
            // Passing an empty tag ID selects the OptionGroupID-only condition, so this removes
            // every mapping for that option group, and the single parameter matches that clause.
            string sql = "DELETE FROM GoogleOptionMapping " + DeleteCondition( string.Empty, optionGroupID );
            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( optionGroupID ),
            };

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        public void Delete( string googleFeedTagID, string optionGroupID )
        {
            string sql = "DELETE FROM GoogleOptionMapping " + DeleteCondition( googleFeedTagID, optionGroupID );
            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( googleFeedTagID ),
                DataAccess.CreateParameterString( optionGroupID ),
            };
            // Trims the array to the placeholders that DeleteCondition chose, using the same
            // emptiness tests in the same order.
            if ( String.IsNullOrEmpty( googleFeedTagID ) )
                parameters = new DbParameter[] { parameters[1] };
            else if ( String.IsNullOrEmpty( optionGroupID ) )
                parameters = new DbParameter[] { parameters[0] };

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        public GoogleOptionMapping Save( Culture culture, GoogleOptionMapping googleOptionMapping )
        {
            GoogleOptionMapping presentGoogleOptionMapping = GetOne( culture, googleOptionMapping.GoogleFeedTagID, googleOptionMapping.OptionGroupID );

            // Saving is keyed on the ID pair. An existing pair is returned as it is and nothing is
            // inserted.
            if ( presentGoogleOptionMapping.IsNull )
                return Create( culture, googleOptionMapping );
            else
                return presentGoogleOptionMapping;
        }

        public GoogleOptionMapping Update( Culture culture, string oldGoogleFeedTagID, string oldOptionGroupID,
            GoogleOptionMapping newGoogleOptionMapping )
        {
            // The old row is removed before the insert. If the insert does not report one row, the
            // result is GoogleOptionMapping.Null and the old pair is not restored.
            Delete( oldGoogleFeedTagID, oldOptionGroupID );
            return Create( culture, newGoogleOptionMapping );
        }

        public GoogleOptionMapping GetOne( Culture culture, string googleFeedTagID, string optionGroupID )
        {
            // The culture filter sits inside the locale subquery, not in the outer WHERE. A group
            // with no name in that culture still returns its mapping, with an empty Name.
            string sql =
                "SELECT GoogleOptionMapping.GoogleFeedTagID, GoogleOptionMapping.OptionGroupID, GoogleFeedTag.TagName, OptionGroup.Name " +
                "FROM GoogleOptionMapping " +
                "LEFT JOIN " +
                "    (SELECT GoogleFeedTagID, TagName FROM GoogleFeedTag) AS GoogleFeedTag " +
                "     ON GoogleOptionMapping.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID " +
                "LEFT JOIN " +
                "    (SELECT OptionGroup.OptionGroupID , GroupLocale.Name, GroupLocale.DisplayText " +
                "FROM OptionGroup " +
                "     LEFT JOIN " +
                "        (SELECT OptionGroupID, Name, DisplayText FROM OptionGroupLocale WHERE CultureID = @CultureID) AS GroupLocale " +
                "         ON OptionGroup.OptionGroupID = GroupLocale.OptionGroupID) AS OptionGroup " +
                "ON GoogleOptionMapping.OptionGroupID = OptionGroup.OptionGroupID " +
                "WHERE GoogleOptionMapping.GoogleFeedTagID = @GoogleFeedTagID " +
                "AND GoogleOptionMapping.OptionGroupID = @OptionGroupID ";

            DataTable table;

            // Listed in the order the placeholders appear in the SQL: @CultureID,
            // @GoogleFeedTagID, then @OptionGroupID.
            DbParameter[] parameters = new DbParameter[]
            {
                 DataAccess.CreateParameterString( culture.CultureID ),
                 DataAccess.CreateParameterString( googleFeedTagID ),
                 DataAccess.CreateParameterString( optionGroupID ),
            };

            table = DataAccess.ExecuteSelect( sql, parameters );

            // Only the first row is used. Zero rows yields the Null object, which Save checks
            // through IsNull.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return GoogleOptionMapping.Null;
        }

        public IList<GoogleOptionMapping> GetAll( Culture culture )
        {
            // Has no WHERE and no ORDER BY, so every mapping is returned and the database decides
            // the row order.
            string sql =
                "SELECT GoogleOptionMapping.GoogleFeedTagID, GoogleOptionMapping.OptionGroupID, GoogleFeedTag.TagName, OptionGroup.Name " +
                "FROM GoogleOptionMapping " +
                "LEFT JOIN " +
                "    (SELECT GoogleFeedTagID, TagName FROM GoogleFeedTag) AS GoogleFeedTag " +
                "     ON GoogleOptionMapping.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID " +
                "LEFT JOIN " +
                "    (SELECT OptionGroup.OptionGroupID , GroupLocale.Name, GroupLocale.DisplayText " +
                "FROM OptionGroup " +
                "     LEFT JOIN " +
                "        (SELECT OptionGroupID, Name, DisplayText FROM OptionGroupLocale WHERE CultureID = @CultureID) AS GroupLocale " +
                "         ON OptionGroup.OptionGroupID = GroupLocale.OptionGroupID) AS OptionGroup " +
                "ON GoogleOptionMapping.OptionGroupID = OptionGroup.OptionGroupID ";
            DataTable table;

            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( culture.CultureID ),
            };

            table = DataAccess.ExecuteSelect( sql, parameters );

            return ConvertTableToList( table );
        }

        public IList<GoogleOptionMapping> SearchGoogleOptionMapping( Culture culture, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex,
                out int howManyItems )
        {

            ArrayList parameterList = new ArrayList();

            // The culture parameter is added first because @CultureID is the first placeholder in
            // the text. The filter's parameters then go after it in the same list.
            parameterList.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew();

            // The filter's field name is cleaned by ConvertFieldName before it is put into the
            // WHERE text. The sort text is cleaned separately by CreateSortByText.
            string fieldName = ConvertFieldName( searchFilter.FieldName );

            string withOption = searchFilterHelper.CreateCommandWithWhere(
                searchFilter,
                fieldName,
                parameterList
                );

            // The join is wrapped in a derived table aliased GoogleOptionMapping, so the ORDER BY
            // inside ROW_NUMBER refers to its output columns: GoogleFeedTagID, OptionGroupID,
            // TagName and Name.
            string sqlSelectCommand = "SELECT ROW_NUMBER() over ( "
                + CreateSortByText( sortBy ) + ") as rownum, " +
                " * FROM (SELECT GoogleOptionMapping.GoogleFeedTagID, GoogleOptionMapping.OptionGroupID, GoogleFeedTag.TagName, OptionGroup.Name " +
                "FROM GoogleOptionMapping " +
                "LEFT JOIN " +
                "    (SELECT GoogleFeedTagID, TagName FROM GoogleFeedTag) AS GoogleFeedTag " +
                "     ON GoogleOptionMapping.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID " +
                "LEFT JOIN " +
                "    (SELECT OptionGroup.OptionGroupID , GroupLocale.Name, GroupLocale.DisplayText " +
                "FROM OptionGroup " +
                "     LEFT JOIN " +
                "        (SELECT OptionGroupID, Name, DisplayText FROM OptionGroupLocale WHERE CultureID = @CultureID) AS GroupLocale " +
                "         ON OptionGroup.OptionGroupID = GroupLocale.OptionGroupID) AS OptionGroup " +
                "ON GoogleOptionMapping.OptionGroupID = OptionGroup.OptionGroupID "
                + withOption +
                " ) AS GoogleOptionMapping ";

            // rownum starts at 1 while startIndex and endIndex are zero-based and inclusive, so
            // both get +1. For example, startIndex 20 and endIndex 29 select rownum 21 to 30. The
            // bounds are ints, so only digits are written into the text.
            string finalSqlString =
            "with SearchResult as (" + sqlSelectCommand + ") " +
            " select * from SearchResult where rownum between " + ( startIndex + 1 ) + " and " + ( endIndex + 1 ) + ";";

            DataTable table = DataAccess.ExecuteSelect( finalSqlString, DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            // The count query gets its own parameter objects. The culture comes first again, and
            // the filter helper is run on the new list. Its returned WHERE text is not used,
            // because sqlSelectCommand already contains it.
            ArrayList countParameterList = new ArrayList();
            countParameterList.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );
            searchFilterHelper.CreateCommandWithWhere( searchFilter, fieldName, countParameterList );
            // Counts the whole filtered result without the page bounds, so howManyItems is the
            // total number of matches and not the page size.
            howManyItems = ConvertUtilities.ToInt32( DataAccess.ExecuteScalar(
                "SELECT COUNT(*) FROM (" + sqlSelectCommand + ") AS CountResult",
                DataAccess.ConvertArrayListToDbParameters( countParameterList ) ) );

            // The page table already holds only the selected rows, so the indexes restart at 0.
            // With 25 matches and bounds 20..29, the table has 5 rows, the loop asks for 0..9, and
            // it stops after 5.
            return ConvertTableToList( table, 0, endIndex - startIndex );
        }
    }
}
