/*
 * Reads and writes TaxClassRule rows with SQL text sent through DataAccess, and maps each returned
 * DataRow to a TaxClassRule object. The protected Create, Update and Delete overrides are the
 * per-row write hooks of the BaseListedDataAccess base. The public methods serve the reads: one
 * rule by its ID, the rules of one TaxClassID, all rules, a filtered and paged search, and a
 * column schema. Every read goes through CreateOneTaxClassRuleFromRow, and the list reads share
 * the range-limited table converter. Caller sort text is checked by ValidateSortBy and then
 * extended by CreateSortByText with a fixed tie-break order over the location columns.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Implementation;
using Torvalio.Base.Domain;
using Torvalio.Domain.Tax;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation.DbImplementation;

#endregion

namespace Torvalio.Data.Implementation
{
    internal class TaxClassRuleAccess : BaseListedDataAccess<string, TaxClassRule>
    {
        #region Private
        private const string AllTaxClassRuleField = "TaxClassRuleID, TaxClassID, CountryCode, StateCode, ZipCode, TaxRate, IsDefaultCountry, IsDefaultState, IsDefaultZip ";

        /// <summary>
        /// Builds a rule from one row by column name, so any query feeding it must return all nine
        /// columns. The string columns go through ToString, which gives an empty string for DBNull.
        /// TaxRate and the three flags use Convert, which throws InvalidCastException on DBNull.
        /// </summary>
        private TaxClassRule CreateOneTaxClassRuleFromRow( DataRow row )
        {
            TaxClassRule newTaxClassRule = new TaxClassRule();
            newTaxClassRule.TaxClassRuleID = row["TaxClassRuleID"].ToString();
            newTaxClassRule.TaxClassID = row["TaxClassID"].ToString();
            newTaxClassRule.CountryCode = row["CountryCode"].ToString();
            newTaxClassRule.StateCode = row["StateCode"].ToString();
            newTaxClassRule.ZipCode = row["ZipCode"].ToString();
            newTaxClassRule.TaxRate = Convert.ToDecimal( row["TaxRate"] );
            newTaxClassRule.IsDefaultCountry = Convert.ToBoolean( row["IsDefaultCountry"] );
            newTaxClassRule.IsDefaultState = Convert.ToBoolean( row["IsDefaultState"] );
            newTaxClassRule.IsDefaultZip = Convert.ToBoolean( row["IsDefaultZip"] );
            return newTaxClassRule;
        }

        /// <summary>
        /// Converts every row. endIndex is passed as Rows.Count, one past the last row, and the
        /// overload's i &lt; Rows.Count guard stops before it.
        /// </summary>
        private IList<TaxClassRule> ConvertTaxClassRuleTableToList( DataTable table )
        {
            return ConvertTaxClassRuleTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Copies rows startIndex through endIndex inclusive, clipped to the rows present. For
        /// example, startIndex 10 and endIndex 19 on a 15-row table give rows 10 to 14, five rules.
        /// A start at or past the row count gives an empty list.
        /// </summary>
        private IList<TaxClassRule> ConvertTaxClassRuleTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<TaxClassRule> taxClassRules = new List<TaxClassRule>();

            for ( int i = startIndex; (i <= endIndex && i < table.Rows.Count); i++ )
                taxClassRules.Add( CreateOneTaxClassRuleFromRow( table.Rows[i] ) );

            return taxClassRules;
        }

        /// <summary>
        /// The sort text is pasted into the ORDER BY clause rather than passed as a parameter, so
        /// only letters, digits, underscore, space, comma, dot and square brackets are accepted.
        /// For example, "TaxRate DESC" passes and "TaxRate;" throws ArgumentException. Null and
        /// empty text return without a check.
        /// </summary>
        private static void ValidateSortBy( string sortBy )
        {
            if ( String.IsNullOrEmpty( sortBy ) )
                return;

            foreach ( char c in sortBy )
            {
                if ( !Char.IsLetterOrDigit( c ) && c != '_' && c != ' ' && c != ',' && c != '.' && c != '[' && c != ']' )
                    throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            }
        }

        /// <summary>
        /// Always returns an ORDER BY clause: the caller's columns come first, followed by a
        /// tie-break list over the three default flags and the location codes.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            ValidateSortBy( sortBy );

            // The trailing comma joins the caller's columns to the tie-break list. Empty or null
            // text starts the clause with the tie-break list directly.
            if ( !String.IsNullOrEmpty( sortBy ) )
                sortBy += ",";
            else
                sortBy = String.Empty;

            // A null sortBy gets past validation and is made empty above, before Contains runs.
            if ( sortBy.Contains( "CountryCode" ) )
                sortBy += " IsDefaultCountry " + Sql.CreateFalseToTrueBoolSortText() + ", IsDefaultState " + Sql.CreateFalseToTrueBoolSortText() + ", StateCode, IsDefaultZip " + Sql.CreateFalseToTrueBoolSortText() + ", ZipCode";
            else if ( sortBy.Contains( "StateCode" ) )
                sortBy += " IsDefaultCountry " + Sql.CreateFalseToTrueBoolSortText() + ", CountryCode, IsDefaultState " + Sql.CreateFalseToTrueBoolSortText() + ", IsDefaultZip " + Sql.CreateFalseToTrueBoolSortText() + ", ZipCode";
            else if ( sortBy.Contains( "ZipCode" ) )
                sortBy += " IsDefaultCountry " + Sql.CreateFalseToTrueBoolSortText() + ", CountryCode, IsDefaultState " + Sql.CreateFalseToTrueBoolSortText() + ", StateCode, IsDefaultZip " + Sql.CreateFalseToTrueBoolSortText();
            else
                sortBy += " IsDefaultCountry " + Sql.CreateFalseToTrueBoolSortText() + ", CountryCode, IsDefaultState " + Sql.CreateFalseToTrueBoolSortText() + ", StateCode, IsDefaultZip " + Sql.CreateFalseToTrueBoolSortText() + ", ZipCode";

            // The branches test substrings in the order CountryCode, StateCode, ZipCode, and the
            // first match removes only that one code column from the tie-break list. For example,
            // "TaxRate" matches none and gives " ORDER BY TaxRate, IsDefaultCountry x,
            // CountryCode, IsDefaultState x, StateCode, IsDefaultZip x, ZipCode ", where x is the
            // text from Sql.CreateFalseToTrueBoolSortText.
            return String.Format( " ORDER BY {0} ", sortBy );
        }

        protected override void Create( string taxClassID, TaxClassRule taxClassRule )
        {
            TaxClassRule newTaxClassRule = taxClassRule;

            string cmdText = @"INSERT INTO TaxClassRule( 
    TaxClassID,
    CountryCode,
    StateCode,
    ZipCode,
    TaxRate,
    IsDefaultCountry,
    IsDefaultState,
    IsDefaultZip )
VALUES (
    @TaxClassID,
    @CountryCode,
    @StateCode,
    @ZipCode,
    @TaxRate,
    @IsDefaultCountry,
    @IsDefaultState,
    @IsDefaulteZip ); SELECT @@Identity";
            DbParameter[] parameters = new DbParameter[8];
            parameters[0] = DataAccess.CreateParameterString( taxClassID );
            parameters[1] = DataAccess.CreateParameterString( taxClassRule.CountryCode );
            parameters[2] = DataAccess.CreateParameterString( taxClassRule.StateCode );
            parameters[3] = DataAccess.CreateParameterString( taxClassRule.ZipCode );
            parameters[4] = DataAccess.CreateParameterDecimal( taxClassRule.TaxRate );
            parameters[5] = DataAccess.CreateParameterBool( taxClassRule.IsDefaultCountry );
            parameters[6] = DataAccess.CreateParameterBool( taxClassRule.IsDefaultState );
            parameters[7] = DataAccess.CreateParameterBool( taxClassRule.IsDefaultZip );
            newTaxClassRule.TaxClassRuleID = DataAccess.ExecuteScalar( cmdText, parameters );
            taxClassRule.TaxClassID = taxClassID;
        }

        /// <summary>
        /// Rewrites every column of the row matched by TaxClassRuleID. The TaxClassID written is
        /// taken from the rule object, not from the taxClassID argument, so the rule has to carry
        /// its class ID already.
        /// </summary>
        protected override void Update( string taxClassID, TaxClassRule taxClassRule )
        {
            string cmdText = @"UPDATE TaxClassRule
SET
    TaxClassID = @TaxClassID,
    CountryCode = @CountryCode,
    StateCode = @StateCode,
    ZipCode = @ZipCode,
    TaxRate = @TaxRate,
    IsDefaultCountry = @IsDefaultCountry,
    IsDefaultState = @IsDefaultState,
    IsDefaultZip = @IsDefaultZip
WHERE TaxClassRuleID = @TaxClassRuleID; ";
            DbParameter[] parameters = new DbParameter[9];
            parameters[0] = DataAccess.CreateParameterString( taxClassRule.TaxClassID );
            parameters[1] = DataAccess.CreateParameterString( taxClassRule.CountryCode );
            parameters[2] = DataAccess.CreateParameterString( taxClassRule.StateCode );
            parameters[3] = DataAccess.CreateParameterString( taxClassRule.ZipCode );
            parameters[4] = DataAccess.CreateParameterDecimal( taxClassRule.TaxRate );
            parameters[5] = DataAccess.CreateParameterBool( taxClassRule.IsDefaultCountry );
            parameters[6] = DataAccess.CreateParameterBool( taxClassRule.IsDefaultState );
            parameters[7] = DataAccess.CreateParameterBool( taxClassRule.IsDefaultZip );
            parameters[8] = DataAccess.CreateParameterString( taxClassRule.TaxClassRuleID );
            DataAccess.ExecuteSelect( cmdText, parameters );
        }

        /// <summary>
        /// The row to remove is chosen by the ID on the rule object. The taxClassRuleID argument is
        /// not read.
        /// </summary>
        protected override void Delete( string taxClassRuleID, TaxClassRule taxClassRule )
        {
            string cmdText = "DELETE FROM TaxClassRule WHERE TaxClassRuleID = @TaxClassRuleID; ";
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( taxClassRule.TaxClassRuleID );
            DataAccess.ExecuteNonQuery( cmdText, parameters );
        }

        #endregion

        /// <summary>
        /// Removes every rule row of one tax class in a single statement, whatever rule objects are
        /// loaded.
        /// </summary>
        public void DeleteByTaxClassID( string taxClassID )
        {
            string cmdText = "DELETE FROM TaxClassRule WHERE TaxClassID = @TaxClassID; ";
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( taxClassID );
            DataAccess.ExecuteNonQuery( cmdText, parameters );
        }

        /// <summary>
        /// Maps only the first matching row. When no row matches it returns the TaxClassRule.Null
        /// object, so callers compare against that object rather than against null.
        /// </summary>
        public TaxClassRule GetOne( string taxClassRuleID )
        {
            string cmdText = @"SELECT TaxClassRuleID, TaxClassID, CountryCode, StateCode, ZipCode, TaxRate, IsDefaultCountry, IsDefaultState, IsDefaultZip FROM TaxClassRule WHERE TaxClassRuleID = @TaxClassRuleID; ";

            DbParameter[] parameters = new DbParameter[1];

            parameters[0] = DataAccess.CreateParameterString( taxClassRuleID );

            DataTable table = DataAccess.ExecuteSelect( cmdText, parameters );

            if ( table.Rows.Count > 0 )
                return CreateOneTaxClassRuleFromRow( table.Rows[0] );
            else
                return TaxClassRule.Null;
        }

        /// <summary>
        /// Orders through CreateSortByText, which throws ArgumentException for invalid sort text
        /// before any query runs.
        /// </summary>
        public IList<TaxClassRule> GetAll( string sortBy )
        {
            string commandText = @"SELECT TaxClassRuleID, TaxClassID, CountryCode, StateCode, ZipCode, TaxRate, IsDefaultCountry, IsDefaultState, IsDefaultZip FROM TaxClassRule" + CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( commandText );

            return ConvertTaxClassRuleTableToList( table );
        }

        /// <summary>
        /// No ORDER BY is added, so the rules come back in the database's order. An unknown ID
        /// gives an empty list.
        /// </summary>
        public IList<TaxClassRule> GetByTaxClassID( string taxClassID )
        {
            string commandText = @"SELECT TaxClassRuleID, TaxClassID, CountryCode, StateCode, ZipCode, TaxRate, IsDefaultCountry, IsDefaultState, IsDefaultZip FROM TaxClassRule WHERE TaxClassID = @TaxClassID; ";

            DbParameter[] parameters = new DbParameter[1];

            parameters[0] = DataAccess.CreateParameterString( taxClassID );

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertTaxClassRuleTableToList( table );
        }


        /// <summary>
        /// Runs the filtered query for one tax class and then pages in memory. howManyItems is the
        /// count of all matching rows before paging, and the returned list holds only rows
        /// startIndex through endIndex.
        /// </summary>
        public IList<TaxClassRule> SearchTaxClassRules( string taxClassID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList paramList = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();
            string filter = filterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, paramList );

            // taxClassID is added after the filter helper's parameters, in step with its
            // placeholder, which follows the filter text.
            paramList.Add( DataAccess.CreateParameterString( taxClassID ) );

            DataTable table;

            table = DataAccess.ExecuteSelect( @"SELECT TaxClassRuleID, TaxClassID, CountryCode, StateCode, ZipCode, TaxRate, IsDefaultCountry, IsDefaultState, IsDefaultZip FROM TaxClassRule " + filter + " AND TaxClassID = @TaxClassID " + CreateSortByText( sortBy ) + "; " , DataAccess.ConvertArrayListToDbParameters( paramList ) );

            howManyItems = table.Rows.Count;
            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns["TaxClassRuleID"];
            table.PrimaryKey = keys;

            return ConvertTaxClassRuleTableToList( table, startIndex, endIndex );
        }

        /// <summary>
        /// The WHERE 0 = 1 condition returns no rows but keeps the column metadata, which
        /// RepositoryUtilities turns into schema items.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchemas()
        {
            DataTable table = DataAccess.ExecuteSelect( @"SELECT TaxClassRuleID, TaxClassID, CountryCode, StateCode, ZipCode, TaxRate, IsDefaultCountry, IsDefaultState, IsDefaultZip FROM TaxClassRule WHERE 0 = 1; " );
            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }
    }
}
