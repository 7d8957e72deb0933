/*
 * Stores and loads Currency rows, keyed by a text CurrencyCode that can itself be changed, through
 * the shared DataAccess helper with no caching. Save picks Create for a currency with no code yet
 * and Update otherwise, and both write newCurrencyCode to the row and then onto the object. Reads
 * map rows through CreateOneFromRow, and list reads copy an inclusive index range of the loaded
 * table. Filter, flag and sort clauses come from helpers and are appended to fixed SELECT text.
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

namespace Torvalio.Data
{
    public class CurrencyRepositoryNoCache : ICurrencyRepository
    {
        private const string AllCurrencyFields = " CurrencyCode, CurrencySymbol, Name, ConversionRate, Enabled , CurrencyPosition ";

        private void SetCurrencyCode( Currency currency, string newCurrencyCode )
        {
            currency.CurrencyCode = newCurrencyCode;
        }

        /// <summary>
        /// Inserts the row under newCurrencyCode rather than any code already on the object, then
        /// copies that code onto the object that is returned.
        /// </summary>
        private Currency Create( Currency currency, string newCurrencyCode )
        {
            string textCommand =
                "INSERT INTO [Currency] (" +
                "CurrencyCode " +
                ", " + "CurrencySymbol " +
                ", " + "Name " +
                ", " + "ConversionRate " +
                ", " + "Enabled " +
                ",CurrencyPosition " +
                ") VALUES (" +
                "@CurrencyCode " +
                ",@CurrencySymbol " +
                ", " + "@Name " +
                ", " + "@ConversionRate " +
                ", " + "@Enabled " +
                ", " + "@CurrencyPosition" +
                "); ";

            DbParameter[] parameters = new DbParameter[6];
            parameters[0] = DataAccess.CreateParameterString( newCurrencyCode );
            parameters[1] = DataAccess.CreateParameterString( currency.CurrencySymbol );
            parameters[2] = DataAccess.CreateParameterString( currency.Name );
            parameters[3] = DataAccess.CreateParameterDouble( currency.ConversionRate );
            parameters[4] = DataAccess.CreateParameterBool( currency.Enabled );
            parameters[5] = DataAccess.CreateParameterString( currency.CurrencyPosition );

            DataAccess.ExecuteNonQuery( textCommand, parameters );

            SetCurrencyCode( currency, newCurrencyCode );

            return currency;
        }

        /// <summary>
        /// Can rename a currency: the WHERE clause finds the row by the object's current code and
        /// the SET clause writes newCurrencyCode, so a currency "USD" saved with "USX" ends as row
        /// "USX" and the object reads "USX". Passing the same code updates only the other fields.
        /// </summary>
        private Currency Update( Currency currency, string newCurrencyCode )
        {
            string textCommand =
                "UPDATE [Currency] " +
                "SET " + "CurrencyCode = @CurrencyCode " +
                ", " + "CurrencySymbol = @CurrencySymbol " +
                ", " + "Name = @Name " +
                ", " + "ConversionRate = @ConversionRate " +
                ", " + "Enabled = @Enabled " +
                ", " + " CurrencyPosition = @CurrencyPosition" +
                " WHERE CurrencyCode = @CurrencyCodeOld;";

            DbParameter[] parameters = new DbParameter[7];
            parameters[0] = DataAccess.CreateParameterString( newCurrencyCode );     // New
            parameters[1] = DataAccess.CreateParameterString( currency.CurrencySymbol );
            parameters[2] = DataAccess.CreateParameterString( currency.Name );
            parameters[3] = DataAccess.CreateParameterDouble( currency.ConversionRate );
            parameters[4] = DataAccess.CreateParameterBool( currency.Enabled );
            parameters[5] = DataAccess.CreateParameterString( currency.CurrencyPosition );
            parameters[6] = DataAccess.CreateParameterString( currency.CurrencyCode );  // Old

            DataAccess.ExecuteNonQuery( textCommand, parameters );

            // The old code must be read into its parameter before this overwrites it, or the WHERE
            // clause would look for the new code.
            SetCurrencyCode( currency, newCurrencyCode );

            return currency;
        }

        /// <summary>
        /// ConversionRate and Enabled go through Convert, which throws on a database null, so those
        /// columns must hold values; a null text column becomes an empty string.
        /// </summary>
        private Currency CreateOneFromRow( DataRow row )
        {
            Currency item = new Currency();
            SetCurrencyCode( item, row["CurrencyCode"].ToString() );
            item.CurrencySymbol = row["CurrencySymbol"].ToString();
            item.Name = row["Name"].ToString();
            item.ConversionRate = Convert.ToDouble( row["ConversionRate"] );
            item.Enabled = Convert.ToBoolean( row["Enabled"] );
            item.CurrencyPosition = row["CurrencyPosition"].ToString();

            return item;
        }

        /// <summary>
        /// Passing the row count as the inclusive end still covers every row once, because the loop
        /// also stops below the count.
        /// </summary>
        private IList<Currency> ConvertTableToList( DataTable table )
        {
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Copies rows startIndex to endIndex, both included, and cuts short at the last row, so 0
        /// and 9 over 4 rows give those 4 currencies.
        /// </summary>
        private IList<Currency> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<Currency> list = new List<Currency>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Blank text gives no ordering. A comma-separated list of plain names, each optionally
        /// followed by ASC or DESC, such as "Name DESC, CurrencyCode", becomes "ORDER BY Name DESC,
        /// CurrencyCode ". Any other text is dropped and the query runs unsorted.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !Regex.IsMatch( sortBy, @"^\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_\[\]\.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
                return "ORDER BY " + sortBy + " ";
        }

        public Currency Save( Currency currency, string newCurrencyCode )
        {
            // A null or empty CurrencyCode marks a currency not yet stored.
            if ( string.IsNullOrEmpty( currency.CurrencyCode ) )
            {
                // Create
                return Create( currency, newCurrencyCode );
            }
            else
            {
                return Update( currency, newCurrencyCode );
            }
        }

        public Currency GetOne( string currencyCode )
        {
            string textCommand =
                "SELECT " +
                " CurrencyCode, CurrencySymbol, Name, ConversionRate, Enabled , CurrencyPosition " +
                "FROM [Currency] " +
                "WHERE CurrencyCode = @CurrencyCode " +
                "Order By CurrencyCode ";

            DataTable table;
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( currencyCode );
            table = DataAccess.ExecuteSelect( textCommand, parameters );

            // Takes the first matching row, or returns the shared Currency.Null value when the
            // code is unknown.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return Currency.Null;
        }

        public void Delete( string currencyCode )
        {
            string textCommand =
                "DELETE FROM [Currency] " +
                "WHERE CurrencyCode = @CurrencyCode;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( currencyCode );
            DataAccess.ExecuteNonQuery( textCommand, parameters );
        }

        public string GetCodeByName( string Name )
        {
            string textCommand =
               "SELECT CurrencyCode " +
               "FROM [Currency] " +
               "WHERE Name = @Name; ";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( Name );

            // Returns the scalar result of the query: the CurrencyCode in the first row matching
            // the name.
            return DataAccess.ExecuteScalar( textCommand, parameters );
        }

        public IList<Currency> GetByEnabled( BoolFilter enabled )
        {
            string textCommand =
                "SELECT CurrencyCode , CurrencySymbol , Name , ConversionRate , Enabled , CurrencyPosition " +
                "FROM [Currency] " +
                FlagFilterHelper.CreateFlagFilterWithWhere( "Enabled",
                                                     RepositoryUtilities.ConvertToFlagFilter( enabled ) ) +
                ";";

            DataTable table;
            table = DataAccess.ExecuteSelect( textCommand );

            return ConvertTableToList( table );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            string textCommand =
                "SELECT CurrencyCode , CurrencySymbol , Name , ConversionRate , Enabled , CurrencyPosition " +
                "FROM [Currency] " +
                "WHERE 0 = 1; ";

            // WHERE 0 = 1 returns no rows but keeps the column definitions, which
            // RepositoryUtilities turns into schema items.
            DataTable tableSchema = DataAccess.ExecuteSelect( textCommand );

            return RepositoryUtilities.ConvertTableToSchemaItemList( tableSchema );
        }

        public IList<Currency> SearchCurrency( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList dbParameters = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            // The filter helper fills dbParameters and returns the WHERE text that names them, so
            // both belong to this one call.
            string andStatement = filterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, dbParameters );

            string textCommand =
                "SELECT " +
                "CurrencyCode , CurrencySymbol , Name , ConversionRate , Enabled , CurrencyPosition " +
                " FROM  [Currency] " +
                andStatement + CreateSortByText( sortBy ) + ";";

            DataTable table = DataAccess.ExecuteSelect( textCommand, DataAccess.ConvertArrayListToDbParameters( dbParameters ) );
            // Counts all matches before paging, so with 42 matches and a range of 0 to 9 the
            // caller gets 42 and ten currencies.
            howManyItems = table.Rows.Count;

            // Setting the primary key makes the DataTable require distinct CurrencyCode values
            // among the loaded rows.
            table.PrimaryKey = new DataColumn[] { table.Columns["CurrencyCode"] };

            return ConvertTableToList( table, startIndex, endIndex );
        }
    }
}
