/*
 * Reads and writes the TaxClass table, whose rows hold only an ID and a name. The parent-keyed
 * Create, Update and Delete overrides from the listed-data base class throw, so callers use the
 * public Create, Update and Delete that take a TaxClass or its ID instead. SearchTaxClasses
 * returns a raw DataTable keyed on TaxClassID rather than a list of objects. GetTableSchemas gives
 * the table's column layout.
 */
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

namespace Torvalio.Data.Implementation
{
    internal class TaxClassAccess : BaseListedDataAccess<string, TaxClass>
    {
        // Constants ---------------------
        private const string AllTaxClassFields =
            @"TaxClassID, TaxClassName ";

        // Private -----------------------

        private string CreateSortByText( string sortBy )
        {
            // Null or blank sort text gives no ORDER BY. Other text must name only TaxClassID or
            // TaxClassName, each optionally bracketed and followed by ASC or DESC, or
            // ArgumentException is thrown.
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !IsKnownSortBy( sortBy, AllTaxClassFields ) )
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else
                return "ORDER BY " + sortBy;
        }

        /// <summary>
        /// Each comma-separated item is split on whitespace into one or two tokens. "TaxClassName
        /// desc" passes, while "TaxClassName," fails on its empty second item and "Name" fails
        /// because no such column is listed.
        /// </summary>
        private static bool IsKnownSortBy( string sortBy, string fields )
        {
            string[] columns = fields.Split( ',' );
            foreach ( string part in sortBy.Split( ',' ) )
            {
                string[] tokens = part.Split( new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries );
                if ( tokens.Length < 1 || tokens.Length > 2 )
                    return false;
                if ( tokens.Length == 2
                    && !tokens[1].Equals( "ASC", StringComparison.OrdinalIgnoreCase )
                    && !tokens[1].Equals( "DESC", StringComparison.OrdinalIgnoreCase ) )
                    return false;
                string name = tokens[0].Trim( '[', ']' );
                bool found = false;
                foreach ( string column in columns )
                {
                    if ( column.Trim().Equals( name, StringComparison.OrdinalIgnoreCase ) )
                        found = true;
                }
                if ( !found )
                    return false;
            }
            return true;
        }

        // Inherited Members -------------

        protected override void Create( string parentID, TaxClass item )
        {
            // Any call through the base class's parent-keyed path ends here with an exception.
            throw new Exception( "The method or operation is not implemented." );
        }

        protected override void Update( string parentID, TaxClass item )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        protected override void Delete( string parentID, TaxClass item )
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        // Public ------------------------

        public TaxClass Create( TaxClass taxClass )
        {
            // tempTaxClass is the same object as taxClass, so the identity from SELECT @@Identity
            // is written onto the caller's instance, which is then returned.
            TaxClass tempTaxClass = taxClass;

            const string query =
                @"INSERT INTO TaxClass(
                        TaxClassName ) 
                    VALUES (
                        @TaxClassName ); SELECT @@Identity";

            DbParameter[] parameters = { 
                DataAccess.CreateParameterString( taxClass.TaxClassName )
            };

            tempTaxClass.TaxClassID = DataAccess.ExecuteScalar( query, parameters );

            return taxClass;
        }


        public TaxClass Update( TaxClass taxClass )
        {
            // Renames the class found by TaxClassID; the ID parameter comes second to match its
            // place in the WHERE clause, and the same object is returned with no fields changed.
            const string query =
                @"UPDATE TaxClass SET 
                    TaxClassName = @TaxClassName 
                WHERE TaxClassID = @TaxClassID";

            DbParameter[] parameters = {
				DataAccess.CreateParameterString(taxClass.TaxClassName),
                DataAccess.CreateParameterString( taxClass.TaxClassID )
			};

            DataAccess.ExecuteSelect( query, parameters );

            return taxClass;
        }


        public void Delete( string taxClassID )
        {
            // Deletes by ID alone; an ID with no matching row deletes nothing.
            const string query =
                "DELETE FROM TaxClass " +
                "WHERE TaxClassID = @TaxClassID; ";

            DbParameter[] parameters = { DataAccess.CreateParameterString( taxClassID ) };

            DataAccess.ExecuteNonQuery( query, parameters );
        }

        public DataTable SearchTaxClasses( string sortBy, SearchFilter searchFilter, out int howManyItems )
        {
            // Filters without paging: howManyItems is simply the number of rows returned, and
            // CreateSortByText may throw before anything runs.
            ArrayList parList = new ArrayList();

            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            string where = helper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, parList );

            string query =
                "SELECT TaxClassID, TaxClassName FROM TaxClass " + where + CreateSortByText( sortBy ) + "; ";

            DataTable dataTable = DataAccess.ExecuteSelect( query, DataAccess.ConvertArrayListToDbParameters( parList ) );

            howManyItems = dataTable.Rows.Count;

            // Setting TaxClassID as the primary key lets callers look rows up with Rows.Find; it
            // also requires the returned IDs to be unique.
            DataColumn[] keyCol = { dataTable.Columns["TaxClassID"] };
            dataTable.PrimaryKey = keyCol;
            return dataTable;
        }

        public IList<TableSchemaItem> GetTableSchemas()
        {
            // WHERE 0 = 1 returns no rows, just the two columns, for ConvertTableToSchemaItemList
            // to describe.
            string query =
                "SELECT TaxClassID, TaxClassName FROM TaxClass WHERE 0 = 1; ";

            DataTable schemaTable = DataAccess.ExecuteSelect( query );
            return RepositoryUtilities.ConvertTableToSchemaItemList( schemaTable );

        }
    }
}
