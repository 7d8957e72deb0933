/*
 * Stores and reads customer records in the Customer table through the shared DataAccess helpers,
 * and queries the database on every call instead of holding customers in memory. Save picks an
 * INSERT or an UPDATE by whether CustomerID is "0", then writes store links and shipping addresses
 * through the two helpers held in fields. Every read maps its rows through CreateOneFromRow, which
 * also loads each customer's store IDs. Search and listing methods build SELECT text from the
 * shared column list, checked sort expressions and filter helpers that append their values as
 * parameters. Shipping-address calls pass straight to the shipping helper.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Data.Implementation;
using Torvalio.Domain.Users;

namespace Torvalio.Data
{
    /// <summary>
    /// Implements ICustomerRepository directly against the database. Its only state is the two
    /// access helpers, so nothing read earlier is reused by a later call.
    /// </summary>
    public class CustomerRepositoryNoCache : ICustomerRepository
    {
        /// <summary>
        /// Column list shared by the search queries and by IsCustomerField, which uses it to check
        /// sort columns. The trailing space after FBUserID keeps the text valid when "FROM
        /// Customer" is appended straight after it. Any column added here also becomes allowed in
        /// sort expressions.
        /// </summary>
        private const string AllCustomerFields =
            "CustomerID, " +
            "RegisterDate, " +
            "UserName, " +
            "FirstName, " +
            "LastName, " +
            "Company, " +
            "Address1, Address2, City, " +
            "State, Zip, " +
            "Country, Phone, " +
            "Fax, Email, UseBillingAsShipping, " +
            " MerchantNotes, " +
            "IsWholesale, " +
            "WholesaleLevel, " +
            "AffiliateCode, " +
            "AffiliateExpireDate, " +
            "IsTaxExempt, " +
            "IsEnabled, " +
            "QBListID, " +
            "IsQBExported, " +
            "ProductIDsCompareList, " +
            "TaxExemptID, " +
            "TaxExemptCountry, " +
            "TaxExemptState, " +
            "FBUserID ";
        
        /// <summary>
        /// Reads and writes the customer's shipping addresses. One instance serves every call on
        /// this repository.
        /// </summary>
        private ShippingAddressAccess _shippingAddressAccess = new ShippingAddressAccess();
        /// <summary>
        /// Keeps the links between a customer and its store IDs. It is written on save and delete,
        /// and read for each row that CreateOneFromRow maps.
        /// </summary>
        private CustomerStoreAccess _customerStoreAccess = new CustomerStoreAccess();
        
        /// <summary>
        /// Inserts a new customer row and returns the same object with CustomerID set to the
        /// identity the database generated. Save calls it only when CustomerID is "0".
        /// </summary>
        private Customer Create( Customer customer )
        {
            // QBListID is not inserted, and IsQBExported is bound to a constant false, so a new
            // customer always starts as not exported. The trailing SELECT @@Identity makes the
            // batch return the generated key as its scalar result.
            string sqlCmd =
                "INSERT INTO Customer " +
                "( " +
                "RegisterDate, " +
                "UserName, " +
                "FirstName, " +
                "LastName, " +
                "Company, " +
                "Address1, " +
                "Address2, " +
                "City, " +
                " State, " +
                "Zip, " +
                "Country, " +
                "Phone, " +
                "Fax, " +
                "Email, " +
                "UseBillingAsShipping, " +
                "MerchantNotes, " +
                "IsWholesale, " +
                "WholesaleLevel, " +
                "AffiliateCode, " +
                "AffiliateExpireDate, " +
                "IsTaxExempt, " +
                "IsEnabled, " +
                "IsQBExported, " +
                " ProductIDsCompareList, " +
                "TaxExemptID, " +
                "TaxExemptCountry, " +
                "TaxExemptState, " +
                "FBUserID " +
                ") VALUES ( " +
                "@RegisterDate, " +
                "@UserName, " +
                "@FirstName, " +
                "@LastName, " +
                "@Company, " +
                "@Address1, " +
                "@Address2, " +
                "@City, " +
                "@State, " +
                "@Zip, " +
                "@Country, " +
                "@Phone, " +
                "@Fax, " +
                "@Email, " +
                "@UseBillingAsShipping, " +
                "@MerchantNotes, " +
                "@IsWholesale, " +
                "@WholesaleLevel, " +
                "@AffiliateCode, " +
                "@AffiliateExpireDate, " +
                "@IsTaxExempt, " +
                "@IsEnabled, " +
                "@IsQBExported, " +
                "@ProductIDsCompareList, " +
                "@TaxExemptID, " +
                "@TaxExemptCountry, " +
                "@TaxExemptState, " +
                "@FBUserID " +
                "); " +
                "SELECT @@Identity; ";

            // These parameters carry no names, and each value sits in the same position as its
            // placeholder in the INSERT. Adding or moving a column means changing both lists in
            // step. The literal false here fills @IsQBExported.
            DbParameter[] cmdParams =
            {
                DataAccess.CreateParameterDateTime( customer.RegisterDate ),
                DataAccess.CreateParameterString( customer.UserName ),
                DataAccess.CreateParameterString( customer.BillingAddress.FirstName ),
                DataAccess.CreateParameterString( customer.BillingAddress.LastName ),
                DataAccess.CreateParameterString( customer.BillingAddress.Company ),
                DataAccess.CreateParameterString( customer.BillingAddress.Address1 ),
                DataAccess.CreateParameterString( customer.BillingAddress.Address2 ),
                DataAccess.CreateParameterString( customer.BillingAddress.City ),
                DataAccess.CreateParameterString( customer.BillingAddress.State ),
                DataAccess.CreateParameterString( customer.BillingAddress.Zip ),
                DataAccess.CreateParameterString( customer.BillingAddress.Country ),
                DataAccess.CreateParameterString( customer.BillingAddress.Phone ),
                DataAccess.CreateParameterString( customer.BillingAddress.Fax ),
                DataAccess.CreateParameterString( customer.Email ),
                DataAccess.CreateParameterBool( customer.UseBillingAsShipping ),
                DataAccess.CreateParameterString( customer.MerchantNotes ),
                DataAccess.CreateParameterBool( customer.IsWholesale ),
                DataAccess.CreateParameterInt32( customer.WholesaleLevel ),
                DataAccess.CreateParameterString( customer.AffiliateCode ),
                DataAccess.CreateParameterDateTime( customer.AffiliateExpireDate ),
                DataAccess.CreateParameterBool( customer.IsTaxExempt ),
                DataAccess.CreateParameterBool( customer.IsEnabled ),
                DataAccess.CreateParameterBool( false ),
                DataAccess.CreateParameterString( customer.ProductIDsCompareList ),
                DataAccess.CreateParameterString( customer.TaxExemptID ),
                DataAccess.CreateParameterString( customer.TaxExemptCountry ),
                DataAccess.CreateParameterString( customer.TaxExemptState ),
                DataAccess.CreateParameterString( customer.FBUserID ) };

            // The identity comes back as a string and replaces the "0" the caller passed in. This
            // is the ID that Save later uses for the shipping addresses.
            string customerID = DataAccess.ExecuteScalar( sqlCmd, cmdParams );
            customer.CustomerID = customerID;

            // This step needs the new ID, so it runs only after the insert has returned. Update
            // uses SaveAll at this point instead of Create.
            _customerStoreAccess.Create( customer.CustomerID, customer.StoreIDs );
            
            return customer;
        }

        /// <summary>
        /// Overwrites every stored column of the row whose CustomerID matches, including QBListID
        /// and IsQBExported, which Create leaves at their defaults. If no row has that ID, nothing
        /// is changed.
        /// </summary>
        private Customer Update( Customer customer )
        {
            string sqlCmd =
                "UPDATE Customer SET " +
                "    RegisterDate = @RegisterDate, " +
                "    UserName = @UserName, " +
                "    FirstName = @FirstName, " +
                "    LastName = @LastName, " +
                "    Company = @Company, " +
                "    Address1 = @Address1, " +
                "    Address2 = @Address2, " +
                "    City = @City,     " +
                "    State = @State, " +
                "    Zip = @Zip, " +
                "    Country = @Country, " +
                "    Phone = @Phone,    " +
                "    Fax = @Fax, " +
                "    Email = @Email, " +
                "    UseBillingAsShipping = @UseBillingAsShipping, " +
                "    MerchantNotes = @MerchantNotes, " +
                "    IsWholesale = @IsWholesale, " +
                "    WholesaleLevel = @WholesaleLevel, " +
                "    IsTaxExempt = @IsTaxExempt, " +
                "    IsEnabled = @IsEnabled, " +
                "    AffiliateCode = @AffiliateCode, " +
                "    AffiliateExpireDate = @AffiliateExpireDate, " +
                "    QBListID = @QBListID, " +
                "    IsQBExported = @IsQBExported, " +
                "    ProductIDsCompareList = @ProductIDsCompareList, " +
                "    TaxExemptID = @TaxExemptID, " +
                "    TaxExemptCountry = @TaxExemptCountry, " +
                "    TaxExemptState = @TaxExemptState, " +
                "    FBUserID = @FBUserID " +
                "    WHERE CustomerID = @CustomerID;";

            // Positional again: the values follow the SET order, with IsTaxExempt and IsEnabled
            // placed before AffiliateCode as they are in the statement. CustomerID comes last to
            // match the WHERE clause.
            DbParameter[] cmdParams =
            {
                DataAccess.CreateParameterDateTime( customer.RegisterDate ),
                DataAccess.CreateParameterString( customer.UserName ),
                DataAccess.CreateParameterString( customer.BillingAddress.FirstName ),
                DataAccess.CreateParameterString( customer.BillingAddress.LastName ),
                DataAccess.CreateParameterString( customer.BillingAddress.Company ),
                DataAccess.CreateParameterString( customer.BillingAddress.Address1 ),
                DataAccess.CreateParameterString( customer.BillingAddress.Address2 ),
                DataAccess.CreateParameterString( customer.BillingAddress.City ),
                DataAccess.CreateParameterString( customer.BillingAddress.State ),
                DataAccess.CreateParameterString( customer.BillingAddress.Zip ),
                DataAccess.CreateParameterString( customer.BillingAddress.Country ),
                DataAccess.CreateParameterString( customer.BillingAddress.Phone ),
                DataAccess.CreateParameterString( customer.BillingAddress.Fax ),
                DataAccess.CreateParameterString( customer.Email ),
                DataAccess.CreateParameterBool( customer.UseBillingAsShipping ),
                DataAccess.CreateParameterString( customer.MerchantNotes ),
                DataAccess.CreateParameterBool( customer.IsWholesale ),
                DataAccess.CreateParameterInt32( customer.WholesaleLevel ),
                DataAccess.CreateParameterBool( customer.IsTaxExempt ),
                DataAccess.CreateParameterBool( customer.IsEnabled ),
                DataAccess.CreateParameterString( customer.AffiliateCode ),
                DataAccess.CreateParameterDateTime( customer.AffiliateExpireDate ),
                DataAccess.CreateParameterString( customer.QBListID ),
                DataAccess.CreateParameterBool( customer.IsQBExported ),
                DataAccess.CreateParameterString( customer.ProductIDsCompareList ),
                DataAccess.CreateParameterString( customer.TaxExemptID ),
                DataAccess.CreateParameterString( customer.TaxExemptCountry ),
                DataAccess.CreateParameterString( customer.TaxExemptState ),
                DataAccess.CreateParameterString( customer.FBUserID ),
                DataAccess.CreateParameterString( customer.CustomerID ) };

            DataAccess.ExecuteNonQuery( sqlCmd, cmdParams );

             // Replaces the customer's store links with the current StoreIDs list, so links
             // removed from the object are removed here too.
             _customerStoreAccess.SaveAll( customer.CustomerID, customer.StoreIDs );
            
            return customer;
        }

        // convert DataRow to Customer object
        private Customer CreateOneFromRow( DataRow row )
        {
            // Every column is read by name, so the row needs all columns of the shared list. Extra
            // columns such as the paging rownum are ignored.
            Customer customer = new Customer();

            // A database NULL turns into an empty string through DBNull.ToString, and the same
            // holds for the other string columns below. The date, bool and int columns go through
            // ConvertUtilities instead.
            customer.CustomerID = row["CustomerID"].ToString();
            customer.RegisterDate = ConvertUtilities.ToDateTime( row["RegisterDate"] );
            customer.UserName = row["UserName"].ToString();
            // The name, company, address and phone columns are gathered into the billing address.
            // The constructor arguments follow the same order as the SELECT columns.
            customer.BillingAddress = new Address(
                row["FirstName"].ToString(),
                row["LastName"].ToString(),
                row["Company"].ToString(),
                row["Address1"].ToString(),
                row["Address2"].ToString(),
                row["City"].ToString(),
                row["State"].ToString(),
                row["Zip"].ToString(),
                row["Country"].ToString(),
                row["Phone"].ToString(),
                row["Fax"].ToString() );
            customer.Email = row["Email"].ToString();
            customer.UseBillingAsShipping = ConvertUtilities.ToBoolean( row["UseBillingAsShipping"] );
            customer.MerchantNotes = row["MerchantNotes"].ToString();
            customer.IsWholesale = ConvertUtilities.ToBoolean( row["IsWholesale"] );
            customer.WholesaleLevel = ConvertUtilities.ToInt32( row["WholesaleLevel"] );
            customer.AffiliateCode = row["AffiliateCode"].ToString();
            customer.AffiliateExpireDate = ConvertUtilities.ToDateTime( row["AffiliateExpireDate"] );
            customer.IsTaxExempt = ConvertUtilities.ToBoolean( row["IsTaxExempt"] );
            customer.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );
            customer.QBListID = row["QBListID"].ToString();
            customer.IsQBExported = ConvertUtilities.ToBoolean( row["IsQBExported"] );
            customer.ProductIDsCompareList = row["ProductIDsCompareList"].ToString();
            customer.TaxExemptID = row["TaxExemptID"].ToString();
            customer.TaxExemptCountry = row["TaxExemptCountry"].ToString();
            customer.TaxExemptState = row["TaxExemptState"].ToString();
            customer.FBUserID = row["FBUserID"].ToString();
            // Runs one store lookup for each mapped row. A list of 50 customers therefore makes 50
            // extra calls after the main query.
            customer.StoreIDs = _customerStoreAccess.GetByCustomerID( customer.CustomerID );

            return customer;
        }

        // convert list of DataRow to List of Customer objects
        private IList<Customer> ConvertTableToList( DataTable table )
        {
            // Passing Rows.Count as the end index turns the range into the whole table. The loop's
            // own Rows.Count check stops it one step before that index.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        // convert list of DataRow to List of Customer objects between startIndex and endIndex
        private IList<Customer> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            // Here endIndex is inclusive. The loop stops at whichever comes first, endIndex or the
            // last row. With 5 rows, start 2 and end 10, rows 2, 3 and 4 are mapped. A start at or
            // past Rows.Count gives an empty list.
            List<Customer> customerList = new List<Customer>();

            for ( int i = startIndex; i <= endIndex
                                      &&
                                      i < table.Rows.Count; i++ )
                customerList.Add( CreateOneFromRow( table.Rows[i] ) );

            return customerList;
        }

        /// <summary>
        /// Returns an ORDER BY clause built from the caller's text, or "" when the text is null or
        /// blank. The text is kept only if every comma-separated item passes the checks below;
        /// otherwise an ArgumentException is thrown.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";

            // Each item must be a known customer column, optionally followed by ASC or DESC in any
            // letter case. For example, "LastName desc, [Email]" passes. "LastName DESC NULLS"
            // fails because it has three tokens, and "LastName," fails because its empty second
            // item has no tokens.
            foreach ( string item in sortBy.Split( ',' ) )
            {
                // Splitting on spaces, tabs and line breaks with empty entries removed means any
                // amount of whitespace between a column and its direction is accepted.
                string[] parts = item.Split( new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries );
                if ( parts.Length == 0 || parts.Length > 2 || !IsCustomerField( parts[0] ) ||
                    ( parts.Length == 2 &&
                      !parts[1].Equals( "ASC", StringComparison.OrdinalIgnoreCase ) &&
                      !parts[1].Equals( "DESC", StringComparison.OrdinalIgnoreCase ) ) )
                    throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            }

            // The original text is appended unchanged, including any brackets, once every item has
            // been checked.
            return "ORDER BY " + sortBy;
        }

        /// <summary>
        /// Checks a sort column against the names in AllCustomerFields, ignoring letter case. For
        /// example, "[lastname]" matches LastName.
        /// </summary>
        private static bool IsCustomerField( string name )
        {
            // Trim removes every leading and trailing bracket, so both "Email" and "[Email]"
            // reduce to "Email".
            string columnName = name.Trim( '[', ']' );
            foreach ( string field in AllCustomerFields.Split( ',' ) )
            {
                // Each entry is trimmed because the constant has padded pieces such as "
                // MerchantNotes" and "FBUserID ".
                if ( field.Trim().Equals( columnName, StringComparison.OrdinalIgnoreCase ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the unpaged search used by ExportCustomer. Filter values are collected into
        /// arrayList by the filter helper and sent as parameters. The isWholesale flag adds a
        /// further AND condition, and the validated sort goes last.
        /// </summary>
        private DataTable SearchCustomer( string sortBy, SearchFilter searchFilter, BoolFilter isWholesale )
        {
            ArrayList arrayList = new ArrayList();

            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew();
            // Builds the WHERE text and fills arrayList with the matching values. The same list is
            // later converted into the command's parameters, so this call must run before the
            // select.
            string regularFilter = searchFilterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, arrayList );

            DataTable result = DataAccess.ExecuteSelect(
                "SELECT " +
                AllCustomerFields +
                "FROM Customer " +
                regularFilter +
                FlagFilterHelper.CreateFlagFilterWithAnd( "isWholesale",
                RepositoryUtilities.ConvertToFlagFilter( isWholesale ) ) +
                CreateSortByText( sortBy ) + "; ",
                DataAccess.ConvertArrayListToDbParameters( arrayList ) );

            return result;
        }

        /// <summary>
        /// Runs the paged search. startIndex and endIndex are zero-based and inclusive, and they
        /// are converted to one-based row numbers in the SQL.
        /// </summary>
        private DataTable SearchCustomer( string sortBy, SearchFilter searchFilter, BoolFilter isWholesale, int startIndex, int endIndex )
        {
            ArrayList arrayList = new ArrayList();

            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew();
            string regularFilter = searchFilterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, arrayList );

            // ROW_NUMBER needs an ORDER BY inside OVER, so when no sort is given the rows are
            // numbered by CustomerID.
            string sortByText = CreateSortByText( sortBy );
            if ( sortByText == "" )
                sortByText = "ORDER BY CustomerID";

            // Numbers the filtered rows in sort order. The inner select is aliased Customer, so
            // sort columns name the derived table's columns. Each result row also carries a rownum
            // column.
            string searchResultCommand =
                "SELECT ROW_NUMBER() over ( " + sortByText + ") as rownum,  * FROM (" +
                "SELECT " +
                AllCustomerFields +
                "FROM Customer " +
                regularFilter +
                FlagFilterHelper.CreateFlagFilterWithAnd( "isWholesale",
                RepositoryUtilities.ConvertToFlagFilter( isWholesale ) ) +
                ")AS Customer";

            // The page bounds are shifted by one, because rownum starts at 1. For example,
            // startIndex 0 and endIndex 9 select rownum 1 through 10, which is ten rows.
            string command = 
                "with SearchResult as (" +
                searchResultCommand + 
                ")" + 
                "  select * from SearchResult where rownum between " + (startIndex + 1).ToString() +
                " and " + (endIndex + 1).ToString() + ";";

            DataTable result = DataAccess.ExecuteSelect( command, DataAccess.ConvertArrayListToDbParameters( arrayList ) );

            return result;
        }

        /// <summary>
        /// Counts every row that matches the same filter and wholesale flag, with no paging. This
        /// gives the search's total count.
        /// </summary>
        private int GetCountSearchCustomer( string sortBy, SearchFilter searchFilter, BoolFilter isWholesale )
        {
            ArrayList arrayList = new ArrayList();

            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew();
            string regularFilter = searchFilterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, arrayList );

            // The filter text is built again here, together with its own parameter list, because
            // each query needs a parameter set that matches its placeholders.
            string command =
                "SELECT COUNT(*) FROM (" + 
                "SELECT " +
                AllCustomerFields +
                "FROM Customer " +
                regularFilter +
                FlagFilterHelper.CreateFlagFilterWithAnd( "isWholesale",
                RepositoryUtilities.ConvertToFlagFilter( isWholesale ) ) +
                ") AS Row";

            string count = DataAccess.ExecuteScalar( command,
                DataAccess.ConvertArrayListToDbParameters( arrayList ) );
            
            // The scalar arrives as a string and is parsed back into an int.
            return Convert.ToInt32( count );
        }

        #region ICustomerRepository Members

        //*********** Customer

        public Customer Save( Customer customer )
        {
            // A CustomerID of "0" marks a customer that has not been stored yet. GetIDFromUserName
            // returns the same value when it finds no match.
            Customer updatedCustomer;

            // Create fills in the generated CustomerID before the shipping addresses are saved
            // below, so a new customer's addresses get the real key.
            if ( customer.CustomerID == "0" )
                updatedCustomer = Create( customer );
            else
                updatedCustomer = Update( customer );

            // Always saves shipping address, to handle bulk update
            _shippingAddressAccess.SaveAll( customer.CustomerID, customer.ShippingAddresses );

            return updatedCustomer;
        }

        /// <summary>
        /// Returns Customer.Null instead of null when no row has the given ID, so callers compare
        /// against that object.
        /// </summary>
        public Customer GetOne( string customerID )
        {
            // Same columns as AllCustomerFields, listed out in full. CreateOneFromRow needs every
            // one of them.
            string mySqlCmd =
                "SELECT " +
                "CustomerID, " +
                "RegisterDate, " +
                "UserName, " +
                "FirstName, " +
                "LastName, " +
                "Company, " +
                "Address1, " +
                "Address2, " +
                "City, " +
                "State, " +
                "Zip, " +
                "Country, " +
                "Phone, " +
                "Fax, " +
                "Email, " +
                "UseBillingAsShipping, " +
                "MerchantNotes, " +
                "IsWholesale, " +
                "WholesaleLevel, " +
                "AffiliateCode, " +
                "AffiliateExpireDate, " +
                "IsTaxExempt, " +
                "IsEnabled, " +
                "QBListID, " +
                "IsQBExported, " +
                "ProductIDsCompareList, " +
                "TaxExemptID, " +
                "TaxExemptCountry, " +
                "TaxExemptState, " +
                "FBUserID " +
                "FROM Customer " +
                "WHERE CustomerID = @CustomerID; ";

            DataTable table;

            DbParameter[] cmdParams = { 
                DataAccess.CreateParameterString( customerID ) };
            table = DataAccess.ExecuteSelect( mySqlCmd, cmdParams );

            // Only the first row is mapped.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return Customer.Null;
        }

        /// <summary>
        /// Runs the full customer select but reads only CustomerID from the first matching row. It
        /// returns "0" when the user name is not found.
        /// </summary>
        public string GetIDFromUserName( string userName )
        {
            string mySqlCmd =
                "SELECT " +
                "CustomerID, " +
                "RegisterDate, " +
                "UserName, " +
                "FirstName, " +
                "LastName, " +
                "Company, " +
                "Address1, " +
                "Address2, " +
                "City, " +
                "State, " +
                "Zip, " +
                "Country, " +
                "Phone, " +
                "Fax, " +
                "Email, " +
                "UseBillingAsShipping, " +
                "MerchantNotes, " +
                "IsWholesale, " +
                "WholesaleLevel, " +
                "AffiliateCode, " +
                "AffiliateExpireDate, " +
                "IsTaxExempt, " +
                "IsEnabled, " +
                "QBListID, " +
                "IsQBExported, " +
                "ProductIDsCompareList, " +
                "TaxExemptID, " +
                "TaxExemptCountry, " +
                "TaxExemptState, " +
                "FBUserID " +
                "FROM Customer " +
                "WHERE UserName = @UserName; ";

            DataTable table;

            DbParameter[] cmdParams = { 
                DataAccess.CreateParameterString( userName ) };
            table = DataAccess.ExecuteSelect( mySqlCmd, cmdParams );

            if ( table.Rows.Count > 0 )
                return table.Rows[0]["CustomerID"].ToString();
            else
                return "0";
        }

        /*
         * Delete one customer object according to its CustomerID
         */

        public void Delete( string customerID )
        {
            // Loads the customer before the transaction starts, so its CustomerID is available for
            // the shipping-address step.
            Customer customer = GetOne( customerID );

            // Used to force clearing of ShippingAddresses DataTable
            customer.ShippingAddresses.Clear();

            // The customer row, the store links and the shipping addresses are all removed inside
            // one scope. Complete is reached only when all three steps run without throwing.
            using ( DataTransactionScope transactionScope = new DataTransactionScope() )
            {
                string mySqlCmd = "DELETE FROM Customer " +
                    "WHERE CustomerID = @CustomerID; ";

                DbParameter[] cmdParams = {
                    DataAccess.CreateParameterString( customerID ) };
                DataAccess.ExecuteNonQuery( mySqlCmd, cmdParams );

                // Removes the customer's store links after the customer row is deleted.
                _customerStoreAccess.DeleteByCustomerID( customerID );

                // Always saves shipping address, to handle bulk update
                _shippingAddressAccess.SaveAll( customer.CustomerID, customer.ShippingAddresses );

                transactionScope.Complete();
            }
        }

        public IList<Customer> SearchCustomer( string sortBy, SearchFilter searchFilter, BoolFilter isWholesale, int startIndex, int endIndex, out int howManyItems )
        {
            // Loads one page of rows for the list. howManyItems is then filled from a separate
            // count of all matches, so a pager can show the total even when the page is shorter.
            DataTable customerList = SearchCustomer( sortBy, searchFilter, isWholesale, startIndex, endIndex );
            howManyItems = GetCountSearchCustomer( sortBy, searchFilter, isWholesale );
            // The page table already holds only the requested rows, so the whole table is mapped.
            return ConvertTableToList( customerList );
        }

        public IList<Customer> ExportCustomer( string sortBy, SearchFilter searchFilter, BoolFilter isWholesale )
        {
            // Returns every matching customer, in sort order, with no paging.
            return ConvertTableToList( SearchCustomer( sortBy, searchFilter, isWholesale ) );
        }

        /// <summary>
        /// Several customers can share an email, so the result is a list, and it may be empty.
        /// </summary>
        public IList<Customer> GetCustomerByEmail( string email )
        {
            string mySqlCmd =
                "SELECT " +
                "CustomerID, " +
                "RegisterDate, " +
                "UserName, " +
                "FirstName, " +
                "LastName, " +
                "Company, " +
                "Address1, " +
                "Address2, " +
                "City, " +
                "State, " +
                "Zip, " +
                "Country, " +
                "Phone, " +
                "Fax, " +
                "Email, " +
                "UseBillingAsShipping, " +
                "MerchantNotes, " +
                "IsWholesale, " +
                "WholesaleLevel, " +
                "AffiliateCode, " +
                "AffiliateExpireDate, " +
                "IsTaxExempt, " +
                "IsEnabled, " +
                "QBListID, " +
                "IsQBExported, " +
                "ProductIDsCompareList, " +
                "TaxExemptID, " +
                "TaxExemptCountry, " +
                "TaxExemptState, " +
                "FBUserID " +
                "FROM Customer " +
                "WHERE Email = @Email; ";

            DataTable table;

            DbParameter[] cmdParams = { 
                DataAccess.CreateParameterString( email ) };
            table = DataAccess.ExecuteSelect( mySqlCmd, cmdParams );

            // Sets CustomerID as the table's primary key before the rows are mapped. A table whose
            // rows repeated a CustomerID would not accept the key.
            DataColumn[] dc = { table.Columns["CustomerID"] };
            table.PrimaryKey = dc;

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Reads only the column layout of the Customer table. The condition 0 = 1 matches no rows,
        /// but the result still carries every column and its type.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            DataTable table = DataAccess.ExecuteSelect( "SELECT CustomerID, RegisterDate, UserName, FirstName, LastName, Company, Address1, Address2, City, State, Zip, Country, Phone, Fax, Email, UseBillingAsShipping,  MerchantNotes, IsWholesale, WholesaleLevel, AffiliateCode, AffiliateExpireDate, IsTaxExempt, IsEnabled, QBListID, IsQBExported, ProductIDsCompareList, TaxExemptID, TaxExemptCountry, TaxExemptState, FBUserID FROM Customer WHERE 0 = 1; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// Lowers every wholesale customer whose level is above the given level down to that level.
        /// For example, with an argument of 3, customers at levels 1, 3 and 5 end at 1, 3 and 3.
        /// Non-wholesale rows are left as they are.
        /// </summary>
        public void UpdateWholesalesLevel( int wholesaleLevel )
        {
            // The same value is passed twice because the statement uses two placeholders,
            // @WholesaleLevel and @WholesaleLevel1. The true fills @IsWholesale.
            DbParameter[] cmdParams = { 
                DataAccess.CreateParameterInt32( wholesaleLevel ),
                DataAccess.CreateParameterInt32( wholesaleLevel ),
                DataAccess.CreateParameterBool( true )};

            DataAccess.ExecuteNonQuery(
                "UPDATE Customer SET WholesaleLevel = @WholesaleLevel WHERE WholesaleLevel > @WholesaleLevel1 AND IsWholesale = @IsWholesale ;",
                cmdParams );
        }

        /// <summary>
        /// Returns every customer, sorted when sortBy passes CreateSortByText, which throws on an
        /// invalid expression.
        /// </summary>
        public IList<Customer> GetAll( string sortBy )
        {
            DataTable table = DataAccess.ExecuteSelect( "SELECT CustomerID, RegisterDate, UserName, FirstName, LastName, Company, Address1, Address2, City, State, Zip, Country, Phone, Fax, Email, UseBillingAsShipping,  MerchantNotes, IsWholesale, WholesaleLevel, AffiliateCode, AffiliateExpireDate, IsTaxExempt, IsEnabled, QBListID, IsQBExported, ProductIDsCompareList, TaxExemptID, TaxExemptCountry, TaxExemptState, FBUserID FROM Customer " + CreateSortByText( sortBy ) + "; " );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Returns up to limitCount customers with the most recent RegisterDate first. The count is
        /// written into the TOP clause as text.
        /// </summary>
        public IList<Customer> GetLastestCustomers( int limitCount )
        {
            DataTable table = DataAccess.ExecuteSelect( "SELECT TOP " + limitCount.ToString() +
                " CustomerID, RegisterDate, UserName, FirstName, LastName, Company, Address1, Address2, City, State, Zip, Country, Phone, Fax, Email, UseBillingAsShipping,  MerchantNotes, IsWholesale, WholesaleLevel, AffiliateCode, AffiliateExpireDate, IsTaxExempt, IsEnabled, QBListID, IsQBExported, ProductIDsCompareList, TaxExemptID, TaxExemptCountry, TaxExemptState, FBUserID " +
                " FROM Customer ORDER BY RegisterDate DESC"
                );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Returns customers whose IsQBExported flag equals the argument. If existList is given,
        /// customers whose QBListID appears in it are left out.
        /// </summary>
        public IList<Customer> GetByIsQBExported( bool isQBExported, string existList )
        {
            String addOn = String.Empty;
            String command;
            List<DbParameter> cmdParams = new List<DbParameter>();
            // This parameter goes first because @IsQBExported comes before the NOT IN placeholders
            // in the command.
            cmdParams.Add( DataAccess.CreateParameterBool( isQBExported ) );
            List<string> paramNames = new List<string>();
            if ( !String.IsNullOrEmpty( existList ) )
            {
                // existList is comma-separated, and each item may be wrapped in single quotes. For
                // example, "'A1', 'B''2', C3" becomes A1, B'2 and C3, bound as @QBListID0,
                // @QBListID1 and @QBListID2.
                foreach ( string item in existList.Split( ',' ) )
                {
                    string value = item.Trim();
                    // Blank items, such as the one between two commas, are skipped and use no
                    // parameter number.
                    if ( value.Length == 0 )
                        continue;
                    // Only items quoted at both ends are unwrapped, and any doubled quote inside
                    // them becomes one quote.
                    if ( value.Length >= 2 && value.StartsWith( "'" ) && value.EndsWith( "'" ) )
                        value = value.Substring( 1, value.Length - 2 ).Replace( "''", "'" );
                    // The suffix is the number of names already added, so the names run 0, 1, 2 in
                    // the same order as the values added after them.
                    paramNames.Add( "@QBListID" + paramNames.Count.ToString() );
                    cmdParams.Add( DataAccess.CreateParameterString( value ) );
                }
            }
            // With no usable items, the command ends without a NOT IN clause, and only the flag
            // filters.
            if ( paramNames.Count > 0 )
                addOn = " AND QBListID NOT IN ( " + String.Join( ", ", paramNames.ToArray() ) + "  ); ";
            else
                addOn = "; ";

            command = "SELECT " +
                "CustomerID, " +
                "RegisterDate, " +
                "UserName, " +
                "FirstName, " +
                "LastName, " +
                "Company, " +
                "Address1, " +
                "Address2, " +
                "City, " +
                "State, " +
                "Zip, " +
                "Country, " +
                "Phone, " +
                "Fax, " +
                "Email, " +
                "UseBillingAsShipping, " +
                "MerchantNotes, " +
                "IsWholesale, " +
                "WholesaleLevel, " +
                "AffiliateCode, " +
                "AffiliateExpireDate, " +
                "IsTaxExempt, " +
                "IsEnabled, " +
                "QBListID, " +
                "IsQBExported, " +
                "ProductIDsCompareList, " +
                "TaxExemptID, " +
                "TaxExemptCountry, " +
                "TaxExemptState, " +
                "FBUserID " +
                "FROM Customer WHERE IsQBExported = @IsQBExported" +
                addOn;

            DataTable table = DataAccess.ExecuteSelect(
                command,
                cmdParams.ToArray() );

            return ConvertTableToList( table );
        }

        /// <summary>
        /// Clears the QuickBooks link on every customer holding the given QBListID. It sets
        /// QBListID to an empty string and IsQBExported to false, so those rows match
        /// GetByIsQBExported(false) again.
        /// </summary>
        public void SetDefaultQBData( string qbListID )
        {
            DbParameter[] cmdParams = { 
                DataAccess.CreateParameterBool( false ),
                DataAccess.CreateParameterString( qbListID )
                };
            DataAccess.ExecuteNonQuery(
                "UPDATE Customer SET QBListID = '', IsQBExported = @IsQBExported WHERE QBListID = @QBListID;",
                cmdParams );
        }

        /// <summary>
        /// Maps only the first customer with this FBUserID, and returns Customer.Null when there is
        /// none.
        /// </summary>
        public Customer GetOneByFBUserID( string FBUserID )
        {
            string mySqlCmd =
                "SELECT " +
                "CustomerID, " +
                "RegisterDate, " +
                "UserName, " +
                "FirstName, " +
                "LastName, " +
                "Company, " +
                "Address1, " +
                "Address2, " +
                "City, " +
                "State, " +
                "Zip, " +
                "Country, " +
                "Phone, " +
                "Fax, " +
                "Email, " +
                "UseBillingAsShipping, " +
                "MerchantNotes, " +
                "IsWholesale, " +
                "WholesaleLevel, " +
                "AffiliateCode, " +
                "AffiliateExpireDate, " +
                "IsTaxExempt, " +
                "IsEnabled, " +
                "QBListID, " +
                "IsQBExported, " +
                "ProductIDsCompareList, " +
                "TaxExemptID, " +
                "TaxExemptCountry, " +
                "TaxExemptState, " +
                "FBUserID " +
                "FROM Customer " +
                "WHERE FBUserID = @FBUserID; ";

            DataTable table;

            DbParameter[] cmdParams = { 
                DataAccess.CreateParameterString( FBUserID ) };
            table = DataAccess.ExecuteSelect( mySqlCmd, cmdParams );

            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return Customer.Null;
        }

        //*********** ShippingAddress

        public IList<ShippingAddress> GetAllShippingAddress( string sortBy )
        {
            // This and the other shipping-address members pass their arguments straight to the
            // shipping helper and return its result unchanged.
            return _shippingAddressAccess.GetAll( sortBy );
        }

        public IList<ShippingAddress> GetShippingAddressByCustomerID( string customerID )
        {
            return _shippingAddressAccess.GetByCustomerID( customerID );
        }

        public IList<TableSchemaItem> GetShippingAddressTableSchemas()
        {
            return _shippingAddressAccess.GetTableSchemas();
        }

        public IList<ShippingAddress> SearchShippingAddress( string customerID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            // Paging and the total count are handled by the helper, which fills howManyItems
            // through the out parameter.
            return _shippingAddressAccess.SearchShippingAddress( customerID, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
        }

        /// <summary>
        /// This repository keeps no cached customers, so there is nothing for this method to clear.
        /// </summary>
        public void ClearCustomerCache()
        {
        }

        public void DeleteAllShippingAddress()
        {
            // Removes the shipping addresses through the helper, without touching the Customer
            // rows or the store links.
            _shippingAddressAccess.DeleteAllShippingAddress();
        }

        #endregion
    }
}
