/*
 * Caches wish list reads in front of WishListRepositoryNoCache, which does the database work. Each
 * read first asks the DataCache for an entry keyed by the method's signature constant plus its
 * argument. On a miss it queries the uncached repository and stores the result. Writes and deletes
 * go straight to the uncached repository and then clear this repository's whole cache. The whole
 * cache is cleared because one change can make entries stale under several keys at once: the list
 * itself, the customer-to-list ID lookup and the customer existence flag.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;
using Torvalio.Base.Domain;
using Torvalio.Base.Data.Caching;
using Torvalio.Domain.Orders;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;


namespace Torvalio.Data
{
    public class WishListRepository : IWishListRepository
    {
        /// <summary>
        /// The signature constants prefix the cache keys, so different methods called with the same
        /// ID string keep separate entries.
        /// </summary>
        private const string RepositoryName = "WishListRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetWishListItemByWishListIDSignature = "GetWishListItemByWishListID";
        private const string GetWishListIDFromCustomerIDSignature = "GetWishListIDFromCustomerID";        
        private const string IsExistCustomerSignature = "IsExistCustomer";        

        private const string TableName = "WishList";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "WishList" );
        private WishListRepositoryNoCache _repository = new WishListRepositoryNoCache();

        #region Constructor
        public WishListRepository()
        {
        }
        /// <summary>
        /// Lets a caller supply the dependency passed to every cache read instead of the default
        /// one built for "WishList".
        /// </summary>
        public WishListRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }
        #endregion

        public WishList Save( WishList wishList )
        {
            WishList wish = _repository.Save( wishList );

            // Clearing happens only after the save returns, so a failed save leaves the cache as
            // it was.
            _dataCache.ClearRepositoryCache();

            return wish;
        }

        public WishList GetOne( string wishListID )
        {
            WishList wish = (WishList) _dataCache.GetValue( GetOneSignature, _cacheDependency, wishListID );

            // A null result from the uncached query looks the same as a miss here, so such a
            // result is fetched again on every call.
            if (wish == null)
            {
                wish = _repository.GetOne( wishListID );

                _dataCache.SetValue( GetOneSignature, wish, wishListID );
            }

            return wish;
        }

        public string GetWishListIDFromCustomerID( string customerID )
        {
            Object wishListID = _dataCache.GetValue( GetWishListIDFromCustomerIDSignature, _cacheDependency, customerID );

            if (wishListID == null)
            {
                wishListID = _repository.GetWishListIDFromCustomerID( customerID );

                _dataCache.SetValue( GetWishListIDFromCustomerIDSignature, wishListID, customerID );
            }

            // A customer with no list gets an empty ID, which GetOne answers with WishList.Null.
            return Convert.ToString( wishListID );
        }

        public bool IsExistCustomer( string customerID )
        {
            Object isExistCustomer = _dataCache.GetValue( IsExistCustomerSignature, _cacheDependency, customerID );

            if (isExistCustomer == null)
            {
                isExistCustomer = _repository.IsExistCustomer( customerID );

                _dataCache.SetValue( IsExistCustomerSignature, isExistCustomer, customerID );
            }

            // The cache holds the boxed bool from the uncached call, so the cast succeeds on both
            // the hit path and the miss path.
            return (bool) isExistCustomer;
        }

        public void DeleteAllByCustomerID( string customerID )
        {
            _repository.DeleteAllByCustomerID( customerID );

            _dataCache.ClearRepositoryCache();
        }

        public void DeleteAll()
        {
            _repository.DeleteAll();

            _dataCache.ClearRepositoryCache();
        }
    }
}
