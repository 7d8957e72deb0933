/*
 * Reads and writes rows of the GoogleSpecMapping table, which pair a GoogleFeedTagValueID and a
 * Value with a SpecificationItemID, through the shared DataAccess helpers. Each read joins in the
 * tag value name, tag name, localized item display name and group name, and CreateOneFromRow turns
 * every result row into a GoogleSpecMapping. Save and Update both end in the private Create, which
 * inserts the row and then calls GetOne to return it with its joined names.
 * SearchGoogleSpecMapping builds one filtered, row-numbered query and uses it twice: once to fetch
 * a page and once to count all matches.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio;
using Torvalio.Data;
using Torvalio.Base.Data;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Domain;
using System.Collections.Generic;

namespace Torvalio.Data.Implementation
{
    class GoogleSpecMappingAccess
    {
        /// <summary>
        /// Copies one joined result row into a GoogleSpecMapping. Columns left NULL by a missed
        /// LEFT JOIN become empty strings, since DBNull.ToString() returns String.Empty. GetOne,
        /// GetAll and the search query all supply the eight fixed columns; a row missing any of
        /// them makes the indexer throw.
        /// </summary>
        private GoogleSpecMapping CreateOneFromRow( DataRow row )
        {
            GoogleSpecMapping specMapping = new GoogleSpecMapping();

            specMapping.GoogleFeedTagID = row[ "GoogleFeedTagID" ].ToString();
            specMapping.TagName = row[ "TagName" ].ToString();
            specMapping.GoogleFeedTagValueID = row[ "GoogleFeedTagValueID" ].ToString();
            specMapping.ValueName = row[ "ValueName" ].ToString();
            specMapping.SpecificationItemID = row[ "SpecificationItemID" ].ToString();
            specMapping.DisplayName = row[ "DisplayName" ].ToString();
            specMapping.SpecificationGroupName = row[ "SpecificationGroupName" ].ToString();
            specMapping.Value = row[ "Value" ].ToString();
            // Only the search query computes SpecificationGroupDisplayName, so the column is
            // optional here and the property stays unset for GetOne and GetAll results.
            if( row.Table.Columns.Contains( "SpecificationGroupDisplayName" ) )
                specMapping.SpecificationGroupDisplayName = row[ "SpecificationGroupDisplayName" ].ToString();

            return specMapping;
        }

        private IList<GoogleSpecMapping> ConvertTableToList( DataTable table )
        {
            IList<GoogleSpecMapping> specMappings= new List<GoogleSpecMapping>();

            foreach( DataRow row in table.Rows )
                specMappings.Add( CreateOneFromRow( row ) );

            return specMappings;
        }

        /// <summary>
        /// Copies rows startIndex through endIndex inclusive and stops early at the end of the
        /// table. With startIndex 0, endIndex 9 and a 4-row table, rows 0 to 3 come back.
        /// </summary>
        private IList<GoogleSpecMapping> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<GoogleSpecMapping> specMappings = new List<GoogleSpecMapping>();

            for( int index = startIndex; index <= endIndex && index < table.Rows.Count; index++ )
                specMappings.Add( CreateOneFromRow( table.Rows[ index ] ) );

            return specMappings;
        }

        /// <summary>
        /// Inserts one row. When exactly one row was affected, it reads the row back by
        /// GoogleFeedTagValueID and Value, so the result carries the joined names the input may
        /// lack; any other count returns GoogleSpecMapping.Null.
        /// </summary>
        private GoogleSpecMapping Create( Culture culture, GoogleSpecMapping googleSpecMapping )
        {
            String sql = @"INSERT INTO GoogleSpecMapping (GoogleFeedTagValueID ,SpecificationItemID, Value ) VALUES ( @GoogleFeedTagValueID, @SpecificationItemID, @Value );";
            
            int iResult;
            // Parameters are created without names, so each query in this class lists them in the
            // order their placeholders appear in its SQL.
            DbParameter[] dbParams = new DbParameter[3];
            dbParams[0] = DataAccess.CreateParameterString( googleSpecMapping.GoogleFeedTagValueID );
            dbParams[1] = DataAccess.CreateParameterString( googleSpecMapping.SpecificationItemID );
            dbParams[2] = DataAccess.CreateParameterString( googleSpecMapping.Value );

            iResult = DataAccess.ExecuteNonQuery( sql, dbParams );

            if( iResult == 1 )
                return GetOne( culture, googleSpecMapping.GoogleFeedTagValueID, googleSpecMapping.Value );
            else
                return GoogleSpecMapping.Null;
        }

        /// <summary>
        /// Builds the ORDER BY inside ROW_NUMBER() for the search, where it sorts the outer query
        /// over the derived table aliased GoogleSpecMapping, so names refer to that table's
        /// columns.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            // An empty sortBy, or one failing the pattern, sorts by GoogleFeedTagValueID. The
            // pattern admits only comma-separated names of word characters, dots and brackets,
            // each with an optional ASC or DESC in any case: "TagName desc, [Value]" passes as
            // given, "Value)" falls back to the default.
            if( String.IsNullOrEmpty( sortBy ) )
                return " ORDER BY GoogleSpecMapping.GoogleFeedTagValueID ";

            else if( !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return " ORDER BY GoogleSpecMapping.GoogleFeedTagValueID ";

            else if( sortBy.Trim().ToLower().StartsWith( "GoogleFeedTagValueID" ) )
                return " ORDER BY GoogleSpecMapping." + sortBy.Trim() + " ";

            else
                return " ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Qualifies field names shared by several joined tables inside the inner SELECT, where the
        /// WHERE text lands. GoogleFeedTagValueID sits in GoogleSpecMapping and both tag
        /// subqueries, and SpecificationItemID sits in GoogleSpecMapping and the item subquery.
        /// Matching ignores case; any other name passes unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch( fieldName.ToLower() )
            {
                case "googlefeedtagvalueid":
                    return "GoogleSpecMapping.GoogleFeedTagValueID";
                case "specificationitemid":
                    return "GoogleSpecMapping.SpecificationItemID";
                default:
                    return fieldName;
            }
        }

        /// <summary>
        /// Chooses the WHERE clause for the two-argument Delete: an empty tag value ID matches on
        /// Value alone, an empty value matches on the tag value ID alone, and both present match
        /// the pair. With both empty, the first branch is taken.
        /// </summary>
        private string DeleteCondition( String googleFeedTagValueID, String specificationValue )
        {
            if( String.IsNullOrEmpty( googleFeedTagValueID ) )
                return " WHERE Value = @Value ";
            else if( String.IsNullOrEmpty( specificationValue ) )
                return " WHERE GoogleFeedTagValueID = @GoogleFeedTagValueID ";
            else
                return " WHERE GoogleFeedTagValueID = @GoogleFeedTagValueID AND Value = @Value ";
        }

        /// <summary>
        /// Returns the joined view's column layout without data. WHERE 1 = 0 yields no rows but a
        /// full column set, which RepositoryUtilities turns into schema items, so the locale joins
        /// need no culture parameter here.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            String sql = @"SELECT GoogleFeedTag.TagName, GoogleFeedTagValue.ValueName, SpecificationItem.DisplayName, Value FROM GoogleSpecMapping LEFT JOIN 
    (SELECT GoogleFeedTagValueID, ValueName FROM GoogleFeedTagValue) AS GoogleFeedTagValue 
    ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTagValue.GoogleFeedTagValueID 
    LEFT JOIN 
    (SELECT SpecificationItem.SpecificationItemID, SpecificationItem.Name, SpecificationItemLocale.DisplayName, SpecificationGroup.SpecificationGroupName FROM SpecificationItem 
    LEFT JOIN SpecificationItemLocale 
    ON SpecificationItem.SpecificationItemID = SpecificationItemLocale.SpecificationItemID 
    LEFT JOIN 
   (SELECT SpecificationGroup.SpecificationGroupID, SpecificationGroup.Name AS SpecificationGroupName 
    FROM SpecificationGroup 
    LEFT JOIN SpecificationGroupLocale 
    ON SpecificationGroup.SpecificationGroupID = SpecificationGroupLocale.SpecificationGroupID) AS SpecificationGroup 
    ON SpecificationItem.SpecificationGroupID = SpecificationGroup.SpecificationGroupID) AS SpecificationItem ON GoogleSpecMapping.SpecificationItemID = SpecificationItem.SpecificationItemID LEFT JOIN 
    (SELECT GoogleFeedTagValueID, GoogleFeedTagValue.GoogleFeedTagID, GoogleFeedTag.TagName FROM GoogleFeedTagValue LEFT JOIN GoogleFeedTag ON GoogleFeedTagValue.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID) AS GoogleFeedTag ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTag.GoogleFeedTagValueID WHERE 1 = 0 ";

            DataTable table = DataAccess.ExecuteSelect( sql );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// Removes every mapping that points at this specification item, whatever its tag value or
        /// Value.
        /// </summary>
        public void Delete( String specificationItemID )
        {
            String sql = @"DELETE FROM GoogleSpecMapping WHERE SpecificationItemID = @SpecificationItemID ";

            DbParameter[] dbParams = new DbParameter[ 1 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( specificationItemID );
            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        public void Delete( String googleFeedTagValueID, String specificationValue )
        {
            String sql = @"DELETE FROM GoogleSpecMapping " + DeleteCondition( googleFeedTagValueID, specificationValue );

            DbParameter[] dbParams = new DbParameter[ 2 ];
            // Slot 0 feeds the clause's first placeholder. With ("", "Red"), the clause is WHERE
            // Value = @Value and slot 0 holds "Red"; slot 1 is read only by the combined clause.
            dbParams[ 0 ] = DataAccess.CreateParameterString( String.IsNullOrEmpty( googleFeedTagValueID ) ? specificationValue : googleFeedTagValueID );
            dbParams[ 1 ] = DataAccess.CreateParameterString( specificationValue );

            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        /// <summary>
        /// Insert-if-missing keyed on GoogleFeedTagValueID plus Value: an existing row is returned
        /// as stored, its SpecificationItemID untouched, so saving the same pair twice leaves one
        /// row.
        /// </summary>
        public GoogleSpecMapping Save( Culture culture, GoogleSpecMapping googleSpecMapping )
        {
            GoogleSpecMapping oldSpecMapping = GetOne( culture, googleSpecMapping.GoogleFeedTagValueID, googleSpecMapping.Value );

            if( oldSpecMapping.IsNull )
                return Create( culture, googleSpecMapping );

            else
                return oldSpecMapping;
        }

        /// <summary>
        /// Deletes by the old key through the two-argument Delete, so an empty old part widens the
        /// delete as DeleteCondition describes, then returns whatever Create gives for the new
        /// mapping.
        /// </summary>
        public GoogleSpecMapping Update( Culture culture, String oldTagValueID, String oldSpecValue,GoogleSpecMapping newGoogleSpecMapping )
        {
            Delete( oldTagValueID, oldSpecValue );

            return Create( culture, newGoogleSpecMapping );
        }

        /// <summary>
        /// Display names come only from SpecificationItemLocale rows with the culture's CultureID,
        /// so an item lacking one gets an empty DisplayName. If several rows match, the first is
        /// used; no match returns GoogleSpecMapping.Null, not null.
        /// </summary>
        public GoogleSpecMapping GetOne( Culture culture, String googleFeedTagValueID, String specificationItemValue )
        {
            string sql = @"SELECT GoogleSpecMapping.GoogleFeedTagValueID, GoogleSpecMapping.SpecificationItemID, Value, GoogleFeedTagValue.ValueName, SpecificationItem.DisplayName, GoogleFeedTag.GoogleFeedTagID, GoogleFeedTag.TagName , SpecificationItem.SpecificationGroupName FROM GoogleSpecMapping LEFT JOIN 
    (SELECT GoogleFeedTagValueID, ValueName FROM GoogleFeedTagValue) AS GoogleFeedTagValue 
    ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTagValue.GoogleFeedTagValueID 
    LEFT JOIN 
    (SELECT SpecificationItem.SpecificationItemID, SpecificationItem.Name, SpecificationItemLocale.DisplayName, SpecificationGroup.SpecificationGroupName FROM SpecificationItem 
    LEFT JOIN (SELECT SpecificationItemLocale.SpecificationItemID, SpecificationItemLocale.DisplayName 
    FROM  SpecificationItemLocale WHERE CultureID = @CultureID) AS SpecificationItemLocale 
    ON SpecificationItem.SpecificationItemID = SpecificationItemLocale.SpecificationItemID 
    LEFT JOIN 
    (SELECT SpecificationGroup.SpecificationGroupID, SpecificationGroup.Name AS SpecificationGroupName 
    FROM SpecificationGroup 
    LEFT JOIN SpecificationGroupLocale 
    ON SpecificationGroup.SpecificationGroupID = SpecificationGroupLocale.SpecificationGroupID) AS SpecificationGroup 
    ON SpecificationItem.SpecificationGroupID = SpecificationGroup.SpecificationGroupID) AS SpecificationItem ON GoogleSpecMapping.SpecificationItemID = SpecificationItem.SpecificationItemID LEFT JOIN 
    (SELECT GoogleFeedTagValueID, GoogleFeedTagValue.GoogleFeedTagID, GoogleFeedTag.TagName FROM GoogleFeedTagValue LEFT JOIN GoogleFeedTag ON GoogleFeedTagValue.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID) AS GoogleFeedTag ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTag.GoogleFeedTagValueID WHERE GoogleSpecMapping.GoogleFeedTagValueID = @GoogleFeedTagValueID AND Value = @Value  ";

            DataTable table;            
            DbParameter[] dbParams = new DbParameter[3];
            dbParams[0] = DataAccess.CreateParameterString( culture.CultureID);
            dbParams[ 1 ] = DataAccess.CreateParameterString( googleFeedTagValueID );
            dbParams[2] = DataAccess.CreateParameterString( specificationItemValue );
            table = DataAccess.ExecuteSelect( sql, dbParams );

            if( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[ 0 ] );
            else
                return GoogleSpecMapping.Null;
        }

        /// <summary>
        /// Carries no ORDER BY, so the list follows the database's row order; an empty table gives
        /// an empty list.
        /// </summary>
        public IList<GoogleSpecMapping> GetAll( Culture culture )
            {
            string sql = @"SELECT GoogleSpecMapping.GoogleFeedTagValueID, GoogleSpecMapping.SpecificationItemID, Value, GoogleFeedTagValue.ValueName, SpecificationItem.DisplayName, GoogleFeedTag.GoogleFeedTagID, GoogleFeedTag.TagName , SpecificationItem.SpecificationGroupName FROM GoogleSpecMapping LEFT JOIN 
    (SELECT GoogleFeedTagValueID, ValueName FROM GoogleFeedTagValue) AS GoogleFeedTagValue 
    ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTagValue.GoogleFeedTagValueID 
    LEFT JOIN 
    (SELECT SpecificationItem.SpecificationItemID, SpecificationItem.Name, SpecificationItemLocale.DisplayName, SpecificationGroup.SpecificationGroupName FROM SpecificationItem 
    LEFT JOIN (SELECT SpecificationItemLocale.SpecificationItemID, SpecificationItemLocale.DisplayName 
    FROM  SpecificationItemLocale WHERE CultureID = @CultureID) AS SpecificationItemLocale 
    ON SpecificationItem.SpecificationItemID = SpecificationItemLocale.SpecificationItemID 
    LEFT JOIN 
    (SELECT SpecificationGroup.SpecificationGroupID, SpecificationGroup.Name AS SpecificationGroupName 
    FROM SpecificationGroup 
    LEFT JOIN SpecificationGroupLocale 
    ON SpecificationGroup.SpecificationGroupID = SpecificationGroupLocale.SpecificationGroupID) AS SpecificationGroup 
    ON SpecificationItem.SpecificationGroupID = SpecificationGroup.SpecificationGroupID) AS SpecificationItem ON GoogleSpecMapping.SpecificationItemID = SpecificationItem.SpecificationItemID LEFT JOIN 
    (SELECT GoogleFeedTagValueID, GoogleFeedTagValue.GoogleFeedTagID, GoogleFeedTag.TagName FROM GoogleFeedTagValue LEFT JOIN GoogleFeedTag ON GoogleFeedTagValue.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID) AS GoogleFeedTag ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTag.GoogleFeedTagValueID ";
            
            DataTable table;
            DbParameter[] dbParams = new DbParameter[1];
            dbParams[0] = DataAccess.CreateParameterString( culture.CultureID );
            table = DataAccess.ExecuteSelect( sql, dbParams );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Returns the rows at zero-based, inclusive positions startIndex to endIndex and, through
        /// howManyItems, the total match count.
        /// </summary>
        public IList<GoogleSpecMapping> SearchGoogleSpecMapping( Culture culture, string sortBy, SearchFilter searchFilter, Int32 startIndex, Int32 endIndex, out int howManyItems )
        {
            string strSortByCommandText = CreateSortByText( sortBy );

            ArrayList alParams = new ArrayList();
            // The culture goes first because @CultureID is sqlA's first placeholder. The list then
            // goes to CreateCommandWithWhere, whose WHERE text comes later in the query.
            alParams.Add( DataAccess.CreateParameterString(  RepositoryUtilities.GetCultureID(culture) ) );

            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            string filterText = ConvertFieldName(searchFilter.FieldName);
            string strWhereCommandText = helper.CreateCommandWithWhere( searchFilter, filterText, alParams );
            
            // The WHERE text filters the joined tables inside the wrapper, while the ROW_NUMBER
            // order applies to the wrapped result's columns.
            String sqlA =
@"SELECT ROW_NUMBER() over ( " +
strSortByCommandText +
@") as rownum,  * FROM (SELECT GoogleSpecMapping.GoogleFeedTagValueID, GoogleSpecMapping.SpecificationItemID, Value, GoogleFeedTagValue.ValueName, 
SpecificationItem.DisplayName, GoogleFeedTag.GoogleFeedTagID, GoogleFeedTag.TagName, SpecificationItem.SpecificationGroupName, (SpecificationItem.SpecificationGroupName + ' - ' + SpecificationItem.DisplayName ) as SpecificationGroupDisplayName FROM GoogleSpecMapping LEFT JOIN 
    (SELECT GoogleFeedTagValueID, ValueName FROM GoogleFeedTagValue) AS GoogleFeedTagValue 
    ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTagValue.GoogleFeedTagValueID 
    LEFT JOIN 
    (SELECT SpecificationItem.SpecificationItemID, SpecificationItem.Name, SpecificationItemLocale.DisplayName, SpecificationGroup.SpecificationGroupName FROM SpecificationItem 
    LEFT JOIN (SELECT SpecificationItemLocale.SpecificationItemID, SpecificationItemLocale.DisplayName 
    FROM  SpecificationItemLocale WHERE CultureID = @CultureID) AS SpecificationItemLocale 
    ON SpecificationItem.SpecificationItemID = SpecificationItemLocale.SpecificationItemID 
    LEFT JOIN 
    (SELECT SpecificationGroup.SpecificationGroupID, SpecificationGroup.Name AS SpecificationGroupName 
    FROM SpecificationGroup 
    LEFT JOIN SpecificationGroupLocale 
    ON SpecificationGroup.SpecificationGroupID = SpecificationGroupLocale.SpecificationGroupID) AS SpecificationGroup 
    ON SpecificationItem.SpecificationGroupID = SpecificationGroup.SpecificationGroupID) AS SpecificationItem ON GoogleSpecMapping.SpecificationItemID = SpecificationItem.SpecificationItemID LEFT JOIN 
    (SELECT GoogleFeedTagValueID, GoogleFeedTagValue.GoogleFeedTagID, GoogleFeedTag.TagName FROM GoogleFeedTagValue LEFT JOIN GoogleFeedTag ON GoogleFeedTagValue.GoogleFeedTagID = GoogleFeedTag.GoogleFeedTagID) AS GoogleFeedTag ON GoogleSpecMapping.GoogleFeedTagValueID = GoogleFeedTag.GoogleFeedTagValueID " + 
strWhereCommandText +
" ) AS GoogleSpecMapping " ;

            // ROW_NUMBER starts at 1 and the indices at 0, hence +1 on both bounds: startIndex 20
            // and endIndex 29 select rownum 21 to 30. The bounds enter the text as integers.
            String sqlB =
@"with SearchResult as (" + 
sqlA +
@")  select * from SearchResult where rownum between " + 
(startIndex + 1).ToString() +
@" and " + 
(endIndex + 1).ToString() +
";";

            DataTable dt = DataAccess.ExecuteSelect( sqlB, DataAccess.ConvertArrayListToDbParameters( alParams ) );

            // The count wraps the same sqlA, ignoring page bounds, with its own parameter array
            // built from the same list.
            howManyItems = ConvertUtilities.ToInt32( DataAccess.ExecuteScalar(
                "SELECT COUNT(*) FROM (" + sqlA + ") AS CountResult",
                DataAccess.ConvertArrayListToDbParameters( alParams ) ) );

            
            // The table holds only the page, so rows 0 to endIndex - startIndex are read, which is
            // 0 to 9 for 20..29; a short last page stops at its row count.
            return ConvertTableToList( dt, 0, endIndex - startIndex );
        }
    }
}
