/*
 * Imports customers, or their shipping addresses, from a tab-delimited text file whose first row
 * holds the column names. Each public entry point records a start time, optionally purges existing
 * data, and hands the file to a loop that reads one record at a time. For each valid record the
 * loop finds the customer by user name and then creates or updates it, while counts and
 * line-numbered errors collect on a CustomerImportStatus. The status and start time live in
 * instance fields shared by all methods, so an instance runs one import at a time. The private
 * loops rely on the entry points having set the start time.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;
using Torvalio.Domain;
using Torvalio.Domain.Users;
using Torvalio.Base.Domain;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.SystemServices;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.ImportExport
{
    public class CustomerImporter
    {
        /// <summary>
        /// Column header names used to read each field of the current record by name.
        /// </summary>
        private const string _registerDate = "RegisterDate";
        private const string _userName = "UserName";
        private const string _firstName = "FirstName";
        private const string _lastName = "LastName";
        private const string _company = "Company";
        private const string _address1 = "Address1";
        private const string _address2 = "Address2";
        private const string _city = "City";
        private const string _state = "State";
        private const string _zip = "Zip";
        private const string _country = "Country";
        private const string _phone = "Phone";
        private const string _fax = "Fax";
        private const string _email = "Email";
        private const string _useBillingAsShipping = "UseBillingAsShipping";
        private const string _shippingFirstName = "ShippingFirstName";
        private const string _shippingLastName = "ShippingLastName";
        private const string _shippingCompany = "ShippingCompany";
        private const string _shippingAddress1 = "ShippingAddress1";
        private const string _shippingAddress2 = "ShippingAddress2";
        private const string _shippingCity = "ShippingCity";
        private const string _shippingState = "ShippingState";
        private const string _shippingZip = "ShippingZip";
        private const string _shippingCountry = "ShippingCountry";
        private const string _shippingPhone = "ShippingPhone";
        private const string _shippingFax = "ShippingFax";
        private const string _shippingResidential = "ShippingResidential";
        private const string _merchantNotes = "MerchantNotes";
        
        private const string _isWholesale = "IsWholesale";
        private const string _wholesaleLevel = "WholesaleLevel";
        private const string _affiliateCode = "AffiliateCode";
        private const string _affiliateExpireDate = "AffiliateExpireDate";
        private const string _isEnabled = "IsEnabled";
        private const string _isTaxExempt = "IsTaxExempt";
        private const string _qbListID = "QBListID";
        private const string _isQBExported = "IsQBExported";

        private const string _productIDsComparedList = "ProductIDsCompareList";
        private const string _taxExemptID = "TaxExemptID";
        private const string _taxExemptCountry = "TaxExemptCountry";
        private const string _taxExemptState = "TaxExemptState";
        private const string _fbUserID = "FBUserID";
        private const string _aliasName = "AliasName";
        private const string _isSameAsBillingAddress = "IsSameAsBillingAddress";

        /// <summary>
        /// Supplies the Unicode BOM check and the text reader; it comes from the caller or is a new
        /// FileManager.
        /// </summary>
        private IFileManager _fileManager;
        /// <summary>
        /// Recreated at the start of each import loop and filled by every per-row step, including
        /// the parse error handler.
        /// </summary>
        private CustomerImportStatus _status;

        /// <summary>
        /// _timeStart is set by the public entry points before any purge, and _timeEnd after the
        /// loop, so the reported time covers deletion plus import.
        /// </summary>
        private DateTime _timeStart;
        private DateTime _timeEnd;

        /// <summary>
        /// Opens the file as UTF-16 when it starts with a Unicode byte order mark, and with the
        /// system default encoding otherwise. It then wraps the file in a CSV reader that treats
        /// the first row as headers and the tab as the separator. The raw reader is returned
        /// through the out parameter, so the caller can dispose it together with the CSV reader.
        /// </summary>
        private CsvReader CreateCsvReader( string relativePath, out TextReader reader )
        {
            Encoding encoding;
            if ( _fileManager.ContainsUnicodeBom( relativePath ) )
                encoding = Encoding.Unicode;
            else
                encoding = Encoding.Default;

            reader = _fileManager.CreateTextReader( relativePath, encoding );
            CsvReader csv = new CsvReader( reader, true, '\t' );
            // Short rows get empty strings for their missing fields, which the field checks then
            // reject like blank values.
            csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
            // The handler writes to _status, so _status must exist before this reader is created;
            // both import loops assign it first.
            csv.ParseError += new EventHandler<ParseErrorEventArgs>(this.ParseErrorHandler);

            return csv;
        }

        /// <summary>
        /// Each parse error the reader raises is counted on the status without a line number.
        /// </summary>
        private void ParseErrorHandler( object sender, ParseErrorEventArgs e )
        {
            _status.AddError();
        }

        private bool IsShippingAliasExist( CsvReader csv, Customer customer, out int shippingAddressIndex )
        {
            // Without an AliasName column the alias is "first last address1", matching what
            // SetUpCustomer builds; both are cut to 50 characters so they compare alike.
            string aliasName = csv[_shippingFirstName] + " " + csv[_shippingLastName] + " " + csv[_shippingAddress1];
            // The header list is rebuilt on every call so that AliasName is read only when the
            // file has that column. When the column exists, its value is used even if it is blank.
            ArrayList list = new ArrayList();
            
            list.AddRange( csv.GetFieldHeaders() );
            if ( list.Contains( _aliasName ) )
            {
                aliasName = csv[_aliasName];
            }
            if ( aliasName.Length > 50 )
                aliasName = aliasName.Substring( 0, 50 );

            // A linear, case-sensitive scan that returns the first match. The index is later
            // passed to RemoveAt, so the customer's list must not change between this call and
            // UpdateShippingAddressValue.
            IList<ShippingAddress> addressList = customer.ShippingAddresses;
            for ( int i = 0; i < addressList.Count; ++i )
            {
                ShippingAddress address = addressList[i];
                if ( address.AliasName.Equals( aliasName ) )
                {
                    shippingAddressIndex = i;
                    return true;
                }
            }

            // -1 marks no match; callers use the index only when true is returned.
            shippingAddressIndex = -1;
            return false;
        }

        /// <summary>
        /// Copies every customer column from the current record onto the given customer,
        /// overwriting earlier values, for both new and existing customers. The record's shipping
        /// address is appended only when no existing address has the same alias. Re-importing a
        /// customer therefore does not duplicate the address, and a matching address is left as it
        /// was.
        /// </summary>
        private Customer SetUpCustomer( CsvReader csv, Customer customer )
        {
            customer.RegisterDate = ConvertUtilities.ToDateTime( csv[_registerDate] );
            customer.UserName = csv[_userName];
            customer.BillingAddress = new Address(
                csv[_firstName],
                csv[_lastName],
                csv[_company],
                csv[_address1],
                csv[_address2],
                csv[_city],
                csv[_state],
                csv[_zip],
                csv[_country],
                csv[_phone],
                csv[_fax] );
            customer.Email = csv[_email];
            customer.UseBillingAsShipping = ConvertUtilities.ToBoolean( csv[_useBillingAsShipping] );

            // Add shipping address            
            ShippingAddress shippingAddress = new ShippingAddress(
            new Address(
                csv[_shippingFirstName],
                csv[_shippingLastName],
                csv[_shippingCompany],
                csv[_shippingAddress1],
                csv[_shippingAddress2],
                csv[_shippingCity],
                csv[_shippingState],
                csv[_shippingZip],
                csv[_shippingCountry],
                csv[_shippingPhone],
                csv[_shippingFax] ),
                ConvertUtilities.ToBoolean( csv[_shippingResidential] ) );
            // The alias is the shipping first name, last name and first address line joined by
            // spaces. For example, fields of 30, 20 and 10 characters give 62 with the spaces, and
            // this is cut to the first 50.
            shippingAddress.AliasName = csv[_shippingFirstName] + " " + csv[_shippingLastName] + " " + csv[_shippingAddress1];
            if ( shippingAddress.AliasName.Length > 50 )
                shippingAddress.AliasName = shippingAddress.AliasName.Substring( 0, 50 );
            // Here IsSameAsBillingAddress comes from the UseBillingAsShipping column, while the
            // shipping import reads its own IsSameAsBillingAddress column.
            shippingAddress.IsSameAsBillingAddress = ConvertUtilities.ToBoolean( csv[_useBillingAsShipping] );

            // The alias checked here is the AliasName column when the file has one, which can
            // differ from the generated alias just assigned.
            int shippingAddressIndex;
            if ( !IsShippingAliasExist( csv, customer, out shippingAddressIndex ) )
                customer.ShippingAddresses.Add( shippingAddress );

            customer.MerchantNotes = csv[_merchantNotes];
            customer.IsWholesale = ConvertUtilities.ToBoolean( csv[_isWholesale] );
            customer.WholesaleLevel = ConvertUtilities.ToInt32( csv[_wholesaleLevel] );
            customer.AffiliateCode = csv[_affiliateCode];
            customer.AffiliateExpireDate = ConvertUtilities.ToDateTime( csv[_affiliateExpireDate] );
            customer.IsEnabled = ConvertUtilities.ToBoolean( csv[_isEnabled] );
            customer.IsTaxExempt = ConvertUtilities.ToBoolean( csv[_isTaxExempt] );
            customer.QBListID = csv[_qbListID];
            customer.IsQBExported = ConvertUtilities.ToBoolean( csv[_isQBExported] );

            customer.ProductIDsCompareList = csv[_productIDsComparedList];
            customer.TaxExemptID = csv[_taxExemptID];
            customer.TaxExemptCountry = csv[_taxExemptCountry];
            customer.TaxExemptState = csv[_taxExemptState];
            customer.FBUserID = csv[_fbUserID];

            return customer;
        }

        /// <summary>
        /// Builds a standalone shipping address for the shipping import. It takes the alias
        /// straight from the AliasName column, cut to 50 characters, and links the address to the
        /// customer found by user name. It reads AliasName without checking the header, relying on
        /// IsShippingAddressFieldsValid having required a non-empty value.
        /// </summary>
        private ShippingAddress SetUpShippingAddress( CsvReader csv )
        {
            ShippingAddress shippingAddress = new ShippingAddress(
                new Address(
                    csv[_shippingFirstName],
                    csv[_shippingLastName],
                    csv[_shippingCompany],
                    csv[_shippingAddress1],
                    csv[_shippingAddress2],
                    csv[_shippingCity],
                    csv[_shippingState],
                    csv[_shippingZip],
                    csv[_shippingCountry],
                    csv[_shippingPhone],
                    csv[_shippingFax] ),
                    ConvertUtilities.ToBoolean( csv[_shippingResidential] ) );
            if ( csv[_aliasName].Length > 50 )
                shippingAddress.AliasName = csv[_aliasName].Substring( 0, 50);
            else
                shippingAddress.AliasName = csv[_aliasName];
            // The ID is looked up again by user name, independently of the customer object the
            // caller already holds.
            shippingAddress.CustomerID = DataAccessContext.CustomerRepository.GetIDFromUserName( csv[_userName] );
            shippingAddress.IsSameAsBillingAddress = ConvertUtilities.ToBoolean( csv[_isSameAsBillingAddress] );

            return shippingAddress;
        }

        /// <summary>
        /// Requires fourteen columns to be non-empty: user name, email, the billing first and last
        /// name, first address line, city, zip and country, and the same six for shipping. Company,
        /// second address line, state, phone, fax and all flag, date and note columns may be blank.
        /// </summary>
        private bool IsCustomerFieldsValid( CsvReader csv )
        {
            bool isValid = false;
            if ( !string.IsNullOrEmpty( csv[_userName] ) &&
                !string.IsNullOrEmpty( csv[_firstName] ) &&
                !string.IsNullOrEmpty( csv[_lastName] ) &&
                !string.IsNullOrEmpty( csv[_country] ) &&
                !string.IsNullOrEmpty( csv[_address1] ) &&
                !string.IsNullOrEmpty( csv[_city] ) &&
                !string.IsNullOrEmpty( csv[_zip] ) &&
                !string.IsNullOrEmpty( csv[_email] ) &&
                !string.IsNullOrEmpty( csv[_shippingFirstName] ) &&
                !string.IsNullOrEmpty( csv[_shippingLastName] ) &&
                !string.IsNullOrEmpty( csv[_shippingCountry] ) &&
                !string.IsNullOrEmpty( csv[_shippingAddress1] ) &&
                !string.IsNullOrEmpty( csv[_shippingCity] ) &&
                !string.IsNullOrEmpty( csv[_shippingZip] ) )
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Ten columns must be non-empty: the shipping first and last name, first address line,
        /// city, zip, country and residential flag, plus AliasName, UserName and
        /// IsSameAsBillingAddress. Shipping company, second line, state, phone and fax may be
        /// blank.
        /// </summary>
        private bool IsShippingAddressFieldsValid( CsvReader csv )
        {
            bool isValid = false;

            if ( !string.IsNullOrEmpty( csv[_shippingFirstName] ) &&
                !string.IsNullOrEmpty( csv[_shippingLastName] ) &&
                !string.IsNullOrEmpty( csv[_shippingAddress1] ) &&
                !string.IsNullOrEmpty( csv[_shippingCity] ) &&
                !string.IsNullOrEmpty( csv[_shippingZip] ) &&
                !string.IsNullOrEmpty( csv[_shippingCountry] ) &&
                !string.IsNullOrEmpty( csv[_shippingResidential] ) &&
                !string.IsNullOrEmpty( csv[_aliasName] ) &&
                !string.IsNullOrEmpty( csv[_userName] ) &&
                !string.IsNullOrEmpty( csv[_isSameAsBillingAddress] ))
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Creates a new customer. The customer record is saved first, then a membership account is
        /// created under the trimmed user name and email with a generated password, and the account
        /// is added to the Customers role. Any exception is recorded on the status through
        /// SetFatalError and false is returned. The caller then counts no success, and its own
        /// per-row catch is not reached for these failures.
        /// </summary>
        private bool ImportCustomerValue( CsvReader csv )
        {
            bool value = false;
            try
            {
                Customer customer = new Customer();
                customer = SetUpCustomer( csv, customer );
                customer = DataAccessContext.CustomerRepository.Save( customer );


                // The password length is the provider's minimum but never below 16: a minimum of 7
                // gives 16, and a minimum of 20 gives 20.
                string password = Membership.GeneratePassword(
                    Math.Max( Membership.MinRequiredPasswordLength, 16 ),
                    Membership.MinRequiredNonAlphanumericCharacters );
                // The customer record keeps the user name exactly as read from the file, while the
                // membership account and role use the trimmed form.
                Membership.CreateUser( csv[_userName].Trim(), password, csv[_email].Trim() );
                Roles.AddUserToRole( csv[_userName].Trim(), "Customers" );
                value = true;
            }
            catch ( Exception ex )
            {
                _status.SetFatalError( ex.Message );
            }

            return value;
        }

        /// <summary>
        /// Appends the record's address to the customer and saves the customer. Failures are
        /// logged, recorded through SetFatalError and turned into a false return.
        /// </summary>
        private bool ImportShippingAddressValue( CsvReader csv, Customer customer )
        {
            bool value = false;
            try
            {
                ShippingAddress shippingAddress = SetUpShippingAddress( csv );
                customer.ShippingAddresses.Add( shippingAddress );
                DataAccessContext.CustomerRepository.Save( customer );
                value = true;
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                _status.SetFatalError( ex.Message );
            }

            return value;
        }

        /// <summary>
        /// Replaces the matched address by removing it at the given index and appending a freshly
        /// built one, so the updated address moves to the end of the list. The index must come from
        /// IsShippingAliasExist on this same customer object.
        /// </summary>
        private bool UpdateShippingAddressValue( CsvReader csv, Customer customer, int shippingAddressIndex )
        {
            bool value = false;
            try
            {
                ShippingAddress shippingAddress = SetUpShippingAddress( csv );
                customer.ShippingAddresses.RemoveAt( shippingAddressIndex );
                customer.ShippingAddresses.Add( shippingAddress );
                DataAccessContext.CustomerRepository.Save( customer );
                value = true;
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                _status.SetFatalError( ex.Message );
            }

            return value;
        }

        /// <summary>
        /// Runs the customer import loop. Valid rows update the customer found by user name or
        /// create a new one, and invalid rows are listed as field errors by line number. Messages
        /// are built only after the loop finishes; an exception escaping the loop marks the status
        /// fatal and skips them. Both readers are disposed whether or not it fails.
        /// </summary>
        private CustomerImportStatus ImportCustomer( string filePath, out TimeSpan timeDiff )
        {
            TextReader reader = null;
            CsvReader csv = null;
            _status = new CustomerImportStatus();

            try
            {
                csv = CreateCsvReader( filePath, out reader );

                int i = 2;

                while ( csv.ReadNextRecord() )
                {
                    if ( IsCustomerFieldsValid( csv ) )
                    {
                        Customer customer = DataAccessContext.CustomerRepository.GetOne( DataAccessContext.CustomerRepository.GetIDFromUserName( csv[_userName] ) );

                        // An IsNull customer means no customer has this user name, and it selects
                        // the create branch.
                        if ( !customer.IsNull )
                        {
                            // Updates are not wrapped per row: an exception here leaves the loop
                            // through the outer catch and ends the import as fatal.
                            customer = SetUpCustomer( csv, customer );
                            customer = DataAccessContext.CustomerRepository.Save( customer );
                            _status.UpdateSuccess();
                        }
                        else
                        {
                            try
                            {
                                if ( ImportCustomerValue( csv ) )
                                {
                                    _status.AddSuccess();
                                }
                            }
                            catch ( Exception ex )
                            {
                                _status.AddOtherError( i.ToString(), ex );
                            }
                        }
                    }
                    else
                    {
                        _status.AddFieldError( i.ToString() );
                    }
                    ++i;
                }
                // These run only when every record was read without an exception escaping the
                // loop.
                _status.BuildOtherError();
                _status.BuildFieldError();
            }
            catch ( Exception ex )
            {
                _status.SetFatalError( ex.Message );
            }
            finally
            {
                if ( csv != null )
                    csv.Dispose();
                if ( reader != null )
                    reader.Dispose();
            }

            // Elapsed time is measured from the _timeStart set by the public entry point, so it
            // includes any purge.
            _timeEnd = DateTime.Now;
            timeDiff = _timeEnd.Subtract( _timeStart );
            return _status;
        }

        /// <summary>
        /// Runs the shipping address loop. For each valid row the customer is found by user name;
        /// then the address with a matching alias is replaced, or else a new one is appended.
        /// Unknown user names and rows with missing fields are listed by line number. Line
        /// numbering, disposal and timing work as in ImportCustomer.
        /// </summary>
        private CustomerImportStatus ImportShippingAddress( string filePath, out TimeSpan timeDiff )
        {
            TextReader reader = null;
            CsvReader csv = null;
            _status = new CustomerImportStatus();

            try
            {
                csv = CreateCsvReader( filePath, out reader );

                int i = 2;

                while ( csv.ReadNextRecord() )
                {
                    if ( IsShippingAddressFieldsValid( csv ) )
                    {
                        Customer customer = DataAccessContext.CustomerRepository.GetOne( DataAccessContext.CustomerRepository.GetIDFromUserName( csv[_userName] ) );
                        if ( customer.IsNull )
                        {
                            _status.AddCustomerNotFoundError( i.ToString() );
                        }
                        else
                        {
                            int shippingAddressIndex;
                            // The compared alias is the AliasName column, which
                            // IsShippingAddressFieldsValid has already required to be non-empty.
                            if ( IsShippingAliasExist( csv, customer, out shippingAddressIndex ) )
                            {
                                try
                                {
                                    if ( UpdateShippingAddressValue( csv, customer, shippingAddressIndex ) )
                                        _status.UpdateSuccess();
                                }
                                catch ( Exception ex )
                                {
                                    _status.AddOtherError( i.ToString(), ex );
                                }
                            }
                            else
                            {
                                try
                                {
                                    if ( ImportShippingAddressValue( csv, customer ) )
                                        _status.AddSuccess();
                                }
                                catch ( Exception ex )
                                {
                                    _status.AddOtherError( i.ToString(), ex );
                                }
                            }
                        }
                    }
                    else
                    {
                        _status.AddShippingFieldError( i.ToString() );
                    }
                    ++i;
                }
                _status.BuildOtherError();
                _status.BuildCustomerNotFoundError();
                _status.BuildShippingFieldError();
            }
            catch ( Exception ex )
            {
                _status.SetFatalError( ex.Message );
            }
            finally
            {
                if ( csv != null )
                    csv.Dispose();
                if ( reader != null )
                    reader.Dispose();
            }

            _timeEnd = DateTime.Now;
            timeDiff = _timeEnd.Subtract( _timeStart );
            return _status;
        }

        /// <summary>
        /// Deletes each customer record and then its membership account, one customer at a time.
        /// </summary>
        private void DeleteAllCustomer()
        {
            IList<Customer> allCustomers = DataAccessContext.CustomerRepository.GetAll( "CustomerID" );
            foreach ( Customer customer in allCustomers )
            {
                DataAccessContext.CustomerRepository.Delete( customer.CustomerID );
                Membership.DeleteUser( customer.UserName );
            }
        }

        /// <summary>
        /// Lets the caller supply the file manager used for BOM detection and reading.
        /// </summary>
        public CustomerImporter( IFileManager fileManager )
        {
            _fileManager = fileManager;
        }

        public CustomerImporter()
        {
            _fileManager = new FileManager();
        }

        /// <summary>
        /// The start time is taken before the purge, and the purge runs before the file is opened.
        /// If the file then cannot be read, every customer has already been removed.
        /// </summary>
        public CustomerImportStatus ImportCustomerPurgeAll( string filePath, out TimeSpan timeDiff )
        {
            _timeStart = DateTime.Now;
            DeleteAllCustomer();
            return ImportCustomer( filePath, out timeDiff );
        }

        public CustomerImportStatus ImportCustomerOverWrite( string filePath, out TimeSpan timeDiff )
        {
            _timeStart = DateTime.Now;
            return ImportCustomer( filePath, out timeDiff );
        }

        /// <summary>
        /// Removes all shipping addresses through the repository before importing; the customers
        /// themselves remain.
        /// </summary>
        public CustomerImportStatus ImportShippingAddressPurgeAll( string filePath, out TimeSpan timeDiff )
        {
            _timeStart = DateTime.Now;
            DataAccessContext.CustomerRepository.DeleteAllShippingAddress();
            return ImportShippingAddress( filePath, out timeDiff );
        }

        /// <summary>
        /// Imports over the existing data: matching aliases are replaced and all other addresses
        /// are kept.
        /// </summary>
        public CustomerImportStatus ImportShippingAddressOverWrite( string filePath, out TimeSpan timeDiff )
        {
            _timeStart = DateTime.Now;
            return ImportShippingAddress( filePath, out timeDiff );
        }
    }
}
