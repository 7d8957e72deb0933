/*
 * Adds a caching layer over CustomerRepositoryNoCache for customers and their shipping addresses.
 * Each read first asks a DataCache for a value keyed by a per-method signature constant plus the
 * call's arguments. On a null result it calls the same method on the inner repository and stores
 * what comes back. Each write passes straight through to the inner repository and then clears the
 * whole repository cache, so the next read of any kind is fetched again. GetByIsQBExported is the
 * one read that skips the cache.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class CustomerRepository : ICustomerRepository
    {
        #region Private

        /// <summary>
        /// Given to the DataCache created below; every ClearRepositoryCache call in this class acts
        /// on that one cache object.
        /// </summary>
        private const string RepositoryName = "CustomerRepository";
        /// <summary>
        /// The signature constants are passed as the first key part to GetValue and SetValue, so
        /// that, for example, GetOne("5") and GetIDFromUserName("5") are looked up under different
        /// keys.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string GetIDFromUserNameSignature = "GetIDFromUserName";
        private const string SearchCustomerSignature = "SearchCustomer";
        private const string ExportCustomerSignature = "ExportCustomer";
        private const string GetCustomerByEmailSignature = "GetCustomerByEmail";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetAllSignature = "GetAll";
        private const string GetLastestCustomersSignature = "GetLastestCustomers";
        private const string GetOneByFBUserIDSignature = "GetOneByFBUserID";
        private const string GetAllShippingAddressSignature = "GetAllShippingAddress";
        private const string GetShippingAddressByCustomerIDSignature =
            "GetShippingAddressByCustomerID";
        private const string GetShippingAddressTableSchemasSignature = "GetShippingAddressTableSchemas";
        private const string SearchShippingAddressSignature = "SearchShippingAddress";

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Built from the names "Customer" and "ShippingAddress" and passed to every GetValue
        /// lookup; the second constructor replaces it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( new string[] { "Customer", "ShippingAddress" } );

        /// <summary>
        /// Does the actual data access; each public method here ends up calling the matching method
        /// on it, either always or on a cache miss.
        /// </summary>
        CustomerRepositoryNoCache _repository = new CustomerRepositoryNoCache();

        #endregion

        #region Constructor

        public CustomerRepository() { }
        /// <summary>
        /// Only the dependency is injectable; the cache and the inner repository still come from
        /// the field initializers.
        /// </summary>
        public CustomerRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion

        #region Public

        public Customer Save( Customer customer )
        {
            // The save runs before the cache is cleared. A read cached between the clear and the
            // save would otherwise keep pre-save data.
            Customer returnCustomer = _repository.Save( customer );
            _dataCache.ClearRepositoryCache();

            return returnCustomer;
        }

        public Customer GetOne( string customerID )
        {
            Customer customer =
                (Customer) _dataCache.GetValue( GetOneSignature, _cacheDependency, customerID );

            // A null from the cache counts as a miss. If the inner repository also returns null,
            // that null is stored, so the next call misses and queries again.
            if (customer == null)
            {
                customer = _repository.GetOne( customerID );
                _dataCache.SetValue( GetOneSignature, customer, customerID );
            }

            return customer;
        }

        public string GetIDFromUserName( string userName )
        {
            string customerID =
                (string) _dataCache.GetValue( 
                    GetIDFromUserNameSignature, 
                    _cacheDependency, 
                    userName );

            // A cached "0" is treated like a miss as well. A user name that came back as "0" is
            // looked up in the inner repository again on every call until another value is
            // returned.
            if (customerID == null || customerID == "0")
            {
                customerID = _repository.GetIDFromUserName( userName );
                _dataCache.SetValue( GetIDFromUserNameSignature, customerID, userName );
            }
           
            return customerID;
        }

        public void Delete( string customerID )
        {
            _repository.Delete( customerID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<Customer> SearchCustomer(
            string sortBy, SearchFilter searchFilter, BoolFilter isWholesale,
            int startIndex, int endIndex, out int howManyItems )
        {
            // The out parameter must be set before any return; it is overwritten below from the
            // cached or fresh Pair.
            howManyItems = 0;
            // The list and its total count are cached together in one Pair, so a hit restores
            // both. The filters enter the key through ToString(), so a null searchFilter or
            // isWholesale throws here before any lookup.
            Pair searchResult =
                (Pair) _dataCache.GetValue(
                    SearchCustomerSignature,
                    _cacheDependency, 
                    sortBy, searchFilter.ToString(), 
                    isWholesale.ToString(), 
                    startIndex, endIndex );

            if (searchResult == null)
            {
                searchResult = new Pair();
                searchResult.First = _repository.SearchCustomer( 
                    sortBy, searchFilter, isWholesale, startIndex, endIndex, out howManyItems );
                // howManyItems is boxed into the Pair here and read back below the same way as on
                // a cache hit.
                searchResult.Second = howManyItems;
                _dataCache.SetValue(
                    SearchCustomerSignature,
                    searchResult,
                    sortBy, searchFilter.ToString(),
                    isWholesale.ToString(),
                    startIndex, endIndex );
            }

            // Runs on both hit and miss, so the out value always comes from the Pair. For example,
            // a cached Second of 42 yields howManyItems = 42.
            howManyItems = ConvertUtilities.ToInt32( searchResult.Second );

            return ( IList<Customer> ) searchResult.First;
        }

        public IList<ShippingAddress> SearchShippingAddress( 
            string customerID, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            // Same pattern as SearchCustomer, with customerID added to the key. The pages for two
            // customers with equal sort and paging arguments are therefore kept apart.
            Pair searchResult =
                (Pair) _dataCache.GetValue(
                    SearchShippingAddressSignature,
                    _cacheDependency,
                    customerID ,sortBy, searchFilter.ToString(),
                        startIndex ,endIndex );

            if (searchResult == null)
            {
                searchResult = new Pair();
                searchResult.First = _repository.SearchShippingAddress( 
                    customerID ,sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                searchResult.Second = howManyItems;
                _dataCache.SetValue(
                    SearchShippingAddressSignature,
                    searchResult,
                    customerID, sortBy, searchFilter.ToString(),
                    startIndex, endIndex );
            }

            howManyItems = ConvertUtilities.ToInt32( searchResult.Second );

            return ( IList<ShippingAddress> ) searchResult.First;
        }

        public IList<Customer> ExportCustomer( 
            string sortBy, SearchFilter searchFilter, BoolFilter isWholesale )
        {
            // Unlike SearchCustomer, the key takes the BoolFilter value itself rather than its
            // string, while searchFilter still goes through ToString().
            IList<Customer> customerExport = 
                (IList<Customer>) _dataCache.GetValue(
                    ExportCustomerSignature,
                    _cacheDependency,
                    sortBy, searchFilter.ToString(), isWholesale );

            if ( customerExport == null )
            {
                customerExport = _repository.ExportCustomer( sortBy, searchFilter, isWholesale );
                _dataCache.SetValue(
                    ExportCustomerSignature,
                    customerExport,
                    sortBy, searchFilter.ToString(), isWholesale );
            }

            return customerExport;
        }

        public IList<Customer> GetCustomerByEmail( string email )
        {
            // Each distinct email string gets its own entry, and the list found for it is cached
            // whole.
            IList<Customer> getCustomerByEmail = 
                (IList<Customer>) _dataCache.GetValue(
                    GetCustomerByEmailSignature, 
                    _cacheDependency, email );

            if ( getCustomerByEmail == null )
            {
                getCustomerByEmail = _repository.GetCustomerByEmail( email );
                _dataCache.SetValue(
                    GetCustomerByEmailSignature, 
                    getCustomerByEmail, email );
            }
            
            return getCustomerByEmail;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // There are no arguments, so the signature alone is the key and a single schema list
            // is cached.
            IList<TableSchemaItem> tableSchema = (IList<TableSchemaItem>) _dataCache.GetValue(
                GetTableSchemaSignature, _cacheDependency );

            if ( tableSchema == null )
            {
                tableSchema = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, tableSchema );
            }

            return tableSchema;
        }

        public IList<TableSchemaItem> GetShippingAddressTableSchemas()
        {
            // Same as GetTableSchema, but under its own signature, so the two schema lists never
            // share an entry.
            IList<TableSchemaItem> tableSchema = ( IList<TableSchemaItem> ) _dataCache.GetValue(
                GetShippingAddressTableSchemasSignature, _cacheDependency );

            if (tableSchema == null)
            {
                tableSchema = _repository.GetShippingAddressTableSchemas();
                _dataCache.SetValue( GetShippingAddressTableSchemasSignature, tableSchema );
            }

            return tableSchema;
        }

        public void UpdateWholesalesLevel( int wholesaleLevel )
        {
            // The whole cache is cleared rather than single entries, since any cached customer
            // read may reflect the changed data.
            _repository.UpdateWholesalesLevel( wholesaleLevel );
            _dataCache.ClearRepositoryCache();
        }

        public IList<Customer> GetAll( string sortBy )
        {
            // Keyed by sortBy, so each ordering is cached as its own full list.
            IList<Customer> getAllCustomer = (IList<Customer>) _dataCache.GetValue(
                GetAllSignature, _cacheDependency, sortBy );

            if (getAllCustomer == null)
            {
                getAllCustomer = _repository.GetAll( sortBy );
                _dataCache.SetValue( GetAllSignature, getAllCustomer, sortBy );
            }

            return getAllCustomer;
        }

        public IList<Customer> GetLastestCustomers( int limitCount )
        {
            // limitCount is part of the key, so calls with 10 and with 20 are cached and fetched
            // separately.
            IList<Customer> getAllCustomer = (IList<Customer>) _dataCache.GetValue(
                GetLastestCustomersSignature, _cacheDependency, limitCount );

            if (getAllCustomer == null)
            {
                getAllCustomer = _repository.GetLastestCustomers( limitCount );
                _dataCache.SetValue( GetLastestCustomersSignature, getAllCustomer, limitCount );
            }

            return getAllCustomer;
        }

        public IList<Customer> GetByIsQBExported( bool isQBExported, string existList )
        {
            // Not cached: every call queries the inner repository, and nothing here is stored, so
            // cache clears do not touch it.
            IList<Customer> customers = _repository.GetByIsQBExported( isQBExported, existList );

            return customers;
        }

        public void SetDefaultQBData( string qbListID )
        {
            // The write goes through first, then the cache is cleared, the same order as in Save.
            _repository.SetDefaultQBData( qbListID );
            _dataCache.ClearRepositoryCache();
        }

        public Customer GetOneByFBUserID( string FBUserID )
        {
            // This lookup uses a separate signature from GetOne, so the same customer can sit in
            // the cache twice; ClearRepositoryCache drops both entries.
            Customer customer =
            (Customer) _dataCache.GetValue( 
                GetOneByFBUserIDSignature,
                _cacheDependency, FBUserID );

            if (customer == null)
            {
                customer = _repository.GetOneByFBUserID( FBUserID );
                _dataCache.SetValue( 
                    GetOneByFBUserIDSignature, customer, FBUserID );
            }

            return customer;
        }

        public IList<ShippingAddress> GetShippingAddressByCustomerID(string customerID)
        {
            // Keyed by customerID alone. A later Save or Delete clears this entry along with
            // everything else, so address lists are fetched again after any write.
            IList<ShippingAddress> shippingAddresses =
                (IList<ShippingAddress>) _dataCache.GetValue(
                    GetShippingAddressByCustomerIDSignature,
                    _cacheDependency,
                    customerID );

            if (shippingAddresses == null)
            {
                shippingAddresses = _repository.GetShippingAddressByCustomerID( customerID );
                _dataCache.SetValue(
                    GetShippingAddressByCustomerIDSignature,
                    shippingAddresses,
                    customerID );
            }

            return shippingAddresses;
        }

        /// <summary>
        /// Lets callers drop all cached entries without making a write through this class.
        /// </summary>
        public void ClearCustomerCache()
        {
            _dataCache.ClearRepositoryCache();
        }

        public IList<ShippingAddress> GetAllShippingAddress(string sortBy)
        {
            // Keyed by sortBy only, like GetAll, so each ordering of all shipping addresses is a
            // separate cached list.
            IList<ShippingAddress> shippingAddresses =
                (IList<ShippingAddress>) _dataCache.GetValue(
                    GetAllShippingAddressSignature,
                    _cacheDependency,
                    sortBy );

            if (shippingAddresses == null)
            {
                shippingAddresses = _repository.GetAllShippingAddress( sortBy );
                _dataCache.SetValue(
                    GetAllShippingAddressSignature,
                    shippingAddresses,
                    sortBy);
            }


            return shippingAddresses;
        }

        public void DeleteAllShippingAddress()
        {
            // The delete runs before the clear, so cached address lists are dropped only after the
            // rows are gone.
            _repository.DeleteAllShippingAddress();
            _dataCache.ClearRepositoryCache();
        }

        #endregion
    }
}
