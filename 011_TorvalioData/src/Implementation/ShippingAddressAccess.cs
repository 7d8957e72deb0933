/*
 * Reads and writes rows of the ShippingAddress table for the listed-data base class, and turns
 * each DataRow into a ShippingAddress that wraps an Address plus the residential flag. The base
 * class calls the Create, Update and Delete overrides with a customer ID. GetAll, GetByCustomerID
 * and SearchShippingAddress run selects and pass their tables through ConvertTableToList and
 * CreateOneFromRow. Sort text from a caller must pass IsKnownSortBy against
 * AllShippingAddressFields before CreateSortByText lets it into the SQL. Each parameter array
 * lists its values in the same order as the placeholders in its query, and that order has to be
 * kept when a column is added or moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Implementation;
using Torvalio.Base.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    /// <summary>
    /// Keeps no state of its own; every method builds its SQL text and parameters afresh and runs
    /// them through DataAccess.
    /// </summary>
    internal class ShippingAddressAccess : BaseListedDataAccess<string, ShippingAddress>
    {
        // Constants ---------------------
        private const string AllShippingAddressFields =
            @" ShippingAddressID,
              CustomerID,
              AliasName,
              ShippingFirstName,
              ShippingLastName,
              ShippingCompany,
              ShippingAddress1,
              ShippingAddress2,
              ShippingCity,
              ShippingState,
              ShippingZip,
              ShippingCountry,
              ShippingPhone,
              ShippingFax,
              ShippingResidential,
              IsSameAsBillingAddress ";

        // Private -----------------------



        private ShippingAddress CreateOneFromRow( DataRow row )
        {
            // The eleven text columns go to Address by position, so the order of these arguments
            // must follow the Address constructor. A NULL column arrives as DBNull, whose ToString
            // gives an empty string, so missing text fields become "" rather than null.
            ShippingAddress oReturn =
                new ShippingAddress(
                    new Address(
                        row["ShippingFirstName"].ToString (),
                        row["ShippingLastName"].ToString (),
                        row["ShippingCompany"].ToString (),
                        row["ShippingAddress1"].ToString (),
                        row["ShippingAddress2"].ToString (),
                        row["ShippingCity"].ToString (),
                        row["ShippingState"].ToString (),
                        row["ShippingZip"].ToString (),
                        row["ShippingCountry"].ToString (),
                        row["ShippingPhone"].ToString (),
                        row["ShippingFax"].ToString () ),
                    ConvertUtilities.ToBoolean( row["ShippingResidential"] ) );

            // The ID and the customer are kept as strings whatever the column type, and both flags
            // go through ConvertUtilities.ToBoolean rather than a direct cast.
            oReturn.ShippingAddressID = row["ShippingAddressID"].ToString();
            oReturn.AliasName = row["AliasName"].ToString();
            oReturn.IsSameAsBillingAddress = ConvertUtilities.ToBoolean( row["IsSameAsBillingAddress"] );
            oReturn.CustomerID = row["CustomerID"].ToString();

            return oReturn;
        }

        private IList<ShippingAddress> ConvertTableToList( DataTable table )
        {
            // The row count is passed as the inclusive end index, and the loop's i < Rows.Count
            // check stops one short of it, so every row is converted; an empty table yields an
            // empty list.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        private IList<ShippingAddress> ConvertTableToList(
            DataTable table,
            int startIndex,
            int endIndex )
        {
            IList<ShippingAddress> shippingAddresses = new List<ShippingAddress>();

            // Both bounds are inclusive: startIndex 2 and endIndex 4 give rows 2, 3 and 4. An end
            // past the table is cut off by the Rows.Count check, and a start past the last row
            // yields an empty list.
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                shippingAddresses.Add( CreateOneFromRow( table.Rows[i] ) );

            return shippingAddresses;
        }

        private string CreateSortByText( string sortBy )
        {
            // Null or blank sort text means no ORDER BY at all. Any other text is checked as a
            // whole and then appended exactly as given, and text that IsKnownSortBy rejects raises
            // ArgumentException before any SQL runs.
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !IsKnownSortBy( sortBy, AllShippingAddressFields ) )
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else
                return "ORDER BY " + sortBy;
        }

        /// <summary>
        /// Accepts a comma-separated list whose items are one column name, optionally in square
        /// brackets, followed by at most ASC or DESC in any case. For example "ShippingCity desc,
        /// [ShippingZip]" passes. "ShippingCity DESC, " fails because its empty last item has no
        /// tokens, and "ShippingCity DESC NULLS" fails with three tokens.
        /// </summary>
        private static bool IsKnownSortBy( string sortBy, string fields )
        {
            // fields is split on commas and each entry is trimmed before comparing, so the spaces
            // and line breaks in the verbatim field list do not matter, but every column needs its
            // comma.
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
                // Only bracket characters at either end are stripped, so "[ShippingCity]" matches
                // but "dbo.ShippingCity" does not; names are then compared ignoring case.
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

        protected override void Create( string customerID, ShippingAddress shippingAddress )
        {
            // address refers to the same object as shippingAddress, so the new ID lands on the
            // caller's instance.
            ShippingAddress address = shippingAddress;

            // The batch inserts and then selects @@Identity, so ExecuteScalar returns the last
            // identity value generated on the connection, and that value becomes the
            // ShippingAddressID; the ID column itself is not inserted.
            const string query =
                @"INSERT INTO ShippingAddress (
                    CustomerID,
                    AliasName,
                    ShippingFirstName,
                    ShippingLastName,
                    ShippingCompany,
                    ShippingAddress1,
                    ShippingAddress2,
                    ShippingCity,
                    ShippingState,
                    ShippingZip,
                    ShippingCountry,
                    ShippingPhone,
                    ShippingFax,
                    ShippingResidential,
                    IsSameAsBillingAddress
                  ) VALUES (
                    @CustomerID,
                    @AliasName,
                    @ShippingFirstName,
                    @ShippingLastName ,
                    @ShippingCompany,
                    @ShippingAddress1,
                    @ShippingAddress2,
                    @ShippingCity,
                    @ShippingState,
                    @ShippingZip,
                    @ShippingCountry,
                    @ShippingPhone,
                    @ShippingFax,
                    @ShippingResidential,
                    @IsSameAsBillingAddress
                  ); SELECT @@Identity; ";

            // The customer comes from the customerID argument rather than from
            // shippingAddress.CustomerID, and the values follow the column order of the INSERT.
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( customerID ),
                DataAccess.CreateParameterString( shippingAddress.AliasName ),
                DataAccess.CreateParameterString( shippingAddress.FirstName ),
                DataAccess.CreateParameterString( shippingAddress.LastName ),
                DataAccess.CreateParameterString( shippingAddress.Company ),
                DataAccess.CreateParameterString( shippingAddress.Address1 ),
                DataAccess.CreateParameterString( shippingAddress.Address2 ),
                DataAccess.CreateParameterString( shippingAddress.City ),
                DataAccess.CreateParameterString( shippingAddress.State ),
                DataAccess.CreateParameterString( shippingAddress.Zip ),
                DataAccess.CreateParameterString( shippingAddress.Country ),
                DataAccess.CreateParameterString( shippingAddress.Phone ),
                DataAccess.CreateParameterString( shippingAddress.Fax ),
                DataAccess.CreateParameterBool( shippingAddress.Residential ),
                DataAccess.CreateParameterBool( shippingAddress.IsSameAsBillingAddress )
            };
            address.ShippingAddressID = DataAccess.ExecuteScalar( query, parameters );
        }

        protected override void Update( string customerID, ShippingAddress shippingAddress )
        {
            // Rewrites every column of the row chosen by ShippingAddressID, including CustomerID,
            // which is taken from the customerID argument, so an update can also move an address
            // to another customer.
            const string query =
                @"UPDATE ShippingAddress SET
                    CustomerID = @CustomerID,
                    AliasName = @AliasName,
                    ShippingFirstName = @ShippingFirstName,
                    ShippingLastName = @ShippingLastName,
                    ShippingCompany = @ShippingCompany ,
                    ShippingAddress1 = @ShippingAddress1,
                    ShippingAddress2 = @ShippingAddress2,
                    ShippingCity = @ShippingCity,
                    ShippingState = @ShippingState,
                    ShippingZip = @ShippingZip,
                    ShippingCountry = @ShippingCountry,
                    ShippingPhone = @ShippingPhone,
                    ShippingFax = @ShippingFax,
                    ShippingResidential = @ShippingResidential,
                    IsSameAsBillingAddress = @IsSameAsBillingAddress 
                    WHERE ShippingAddressID = @ShippingAddressID;";

            // ShippingAddressID comes last because its placeholder sits in the WHERE clause after
            // all the SET placeholders.
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( customerID ),
                DataAccess.CreateParameterString( shippingAddress.AliasName ),
                DataAccess.CreateParameterString( shippingAddress.FirstName ),
                DataAccess.CreateParameterString( shippingAddress.LastName ),
                DataAccess.CreateParameterString( shippingAddress.Company ),
                DataAccess.CreateParameterString( shippingAddress.Address1 ),
                DataAccess.CreateParameterString( shippingAddress.Address2 ),
                DataAccess.CreateParameterString( shippingAddress.City ),
                DataAccess.CreateParameterString( shippingAddress.State ),
                DataAccess.CreateParameterString( shippingAddress.Zip ),
                DataAccess.CreateParameterString( shippingAddress.Country ),
                DataAccess.CreateParameterString( shippingAddress.Phone ),
                DataAccess.CreateParameterString( shippingAddress.Fax ),
                DataAccess.CreateParameterBool( shippingAddress.Residential ),
                DataAccess.CreateParameterBool( shippingAddress.IsSameAsBillingAddress ),
                DataAccess.CreateParameterString( shippingAddress.ShippingAddressID )
            };
            DataAccess.ExecuteNonQuery( query, parameters );
        }

        /// <summary>
        /// Deletes by ShippingAddressID alone; the customerID argument plays no part in the
        /// statement.
        /// </summary>
        protected override void Delete( string customerID, ShippingAddress shippingAddress )
        {
            const string query = "DELETE FROM ShippingAddress WHERE ShippingAddressID = @ShippingAddressID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( shippingAddress.ShippingAddressID )
            };

            DataAccess.ExecuteNonQuery( query, parameters );
        }

        // Public ------------------------

        public IList<ShippingAddress> GetAll( string sortBy )
        {
            // Returns every address across all customers, ordered only when sortBy is non-blank;
            // CreateSortByText may throw ArgumentException here before the query runs.
            string query = "SELECT  ShippingAddressID, CustomerID, AliasName, ShippingFirstName, ShippingLastName, ShippingCompany, ShippingAddress1, ShippingAddress2, ShippingCity, ShippingState, ShippingZip, ShippingCountry, ShippingPhone, ShippingFax, ShippingResidential, IsSameAsBillingAddress FROM ShippingAddress " + CreateSortByText( sortBy );

            DataTable table;
            DbParameter[] par = {
				DataAccess.CreateParameterString(sortBy)
			};
            table = DataAccess.ExecuteSelect( query, par );

            return ConvertTableToList( table );
        }



        public IList<ShippingAddress> GetByCustomerID( string customerID )
        {
            // The query has no ORDER BY, so the customer's addresses come back in whatever order
            // the database yields, and an unknown customer gives an empty list.
            const string query = "SELECT  ShippingAddressID, CustomerID, AliasName, ShippingFirstName, ShippingLastName, ShippingCompany, ShippingAddress1, ShippingAddress2, ShippingCity, ShippingState, ShippingZip, ShippingCountry, ShippingPhone, ShippingFax, ShippingResidential, IsSameAsBillingAddress FROM ShippingAddress WHERE CustomerID = @CustomerID; ";

            DataTable table;

            DbParameter[] par = {
				DataAccess.CreateParameterString(customerID)
			};

            
            table = DataAccess.ExecuteSelect( query, par );
			

            return ConvertTableToList( table );
        }

        public IList<TableSchemaItem> GetTableSchemas()
        {
            // WHERE 0 = 1 matches no row, so the select returns only the column layout, which
            // ConvertTableToSchemaItemList turns into schema items.
            string query = "SELECT  ShippingAddressID, CustomerID, AliasName, ShippingFirstName, ShippingLastName, ShippingCompany, ShippingAddress1, ShippingAddress2, ShippingCity, ShippingState, ShippingZip, ShippingCountry, ShippingPhone, ShippingFax, ShippingResidential, IsSameAsBillingAddress FROM ShippingAddress WHERE 0 = 1; ";

            DataTable schemaTable = DataAccess.ExecuteSelect( query );
            return RepositoryUtilities.ConvertTableToSchemaItemList( schemaTable );

        }

        /// <summary>
        /// Pages one customer's filtered addresses inside the database: startIndex and endIndex are
        /// zero-based and inclusive, and they map to the one-based numbers that ROW_NUMBER assigns.
        /// </summary>
        public IList<ShippingAddress> SearchShippingAddress(
            string customerID,
            string sortBy,
            SearchFilter searchfilter,
            int startIndex,
            int endIndex,
            out int howManyItems )
        {
            ArrayList parList = new ArrayList();

            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            // CreateCommandWithWhere builds the filter text and appends its parameters to parList;
            // the query below puts AND CustomerID straight after that text.
            string where = helper.CreateCommandWithWhere( searchfilter,searchfilter.FieldName, parList );
            // The customer parameter goes after the search filter's, as @CustomerID follows the
            // filter in the SQL text.
            parList.Add( DataAccess.CreateParameterString( customerID) );
						
            string sortByText = CreateSortByText( sortBy );
            // ROW_NUMBER() OVER needs an ORDER BY, so without a caller sort the rows are numbered
            // by ShippingAddressID.
            if ( sortByText == "" )
                sortByText = "ORDER BY ShippingAddressID";

            // COUNT(*) OVER () is computed in the inner query, before the outer select keeps one
            // page, so every returned row carries the same full TotalCount.
            string query1 =
				@" SELECT ROW_NUMBER() over ( " + sortByText + @") as rownum, COUNT(*) over () as TotalCount,  * FROM (SELECT  ShippingAddressID, CustomerID, AliasName, ShippingFirstName, ShippingLastName, ShippingCompany, ShippingAddress1, ShippingAddress2, ShippingCity, ShippingState, ShippingZip, ShippingCountry, ShippingPhone, ShippingFax, ShippingResidential, IsSameAsBillingAddress FROM ShippingAddress " + where + @"  AND CustomerID = @CustomerID )AS ShippingAddress";

            // The indexes are shifted by one to match the one-based rownum, so startIndex 0 and
            // endIndex 9 select rows 1 to 10; they are written into the text as integers, not
            // passed as parameters.
            string query = "with SearchResult as (" + query1 + ")  select * from SearchResult where rownum between " + (startIndex+1).ToString() + " and " + (endIndex+1).ToString() + ";";

            DataTable dataTable = DataAccess.ExecuteSelect(query, DataAccess.ConvertArrayListToDbParameters(parList));

            // howManyItems counts every match, not only the rows on this page.
            howManyItems = dataTable.Rows.Count > 0 ? Convert.ToInt32( dataTable.Rows[0]["TotalCount"] ) : 0;

            // The database has already cut the page, so the whole returned table is converted, and
            // the extra rownum and TotalCount columns are ignored.
            return ConvertTableToList( dataTable );
        }

        
        /// <summary>
        /// Deletes every row of ShippingAddress for all customers; the statement has no condition.
        /// </summary>
        public void DeleteAllShippingAddress()
        {

            string query = 
			@"DELETE FROM ShippingAddress ";

            DataAccess.ExecuteNonQuery(query);
        }
    }
}
