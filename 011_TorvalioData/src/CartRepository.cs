/*
 * Puts a cache in front of the uncached cart repository. Reads go to the cache first and fall back
 * to the database-backed repository on a miss. Every create, update or delete goes straight
 * through and then empties this repository's whole cache. The dependency on the Cart table is set
 * by default and can be replaced through the second constructor.
 */
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;

namespace Torvalio.Data
{
    public class CartRepository : ICartRepository
    {
        private const string RepositoryName = "CartRepository";
        private const string GetOneSignature = "GetOne";
        private const string TableName = "Cart";

        DataCache _dataCache = new DataCache( RepositoryName );
        ICacheDependencyUtility _cacheDependency = 
            new CacheDependencyUtility( TableName );
        CartRepositoryNoCache _repository = new CartRepositoryNoCache();

        public CartRepository()
        {
        }

        public CartRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public Cart CreateWhole( Cart cart )
        {
            Cart newCart = _repository.CreateWhole( cart );
            // The cache is cleared only after the write returns, so an exception from the database
            // leaves the cache as it was.
            _dataCache.ClearRepositoryCache();

            return newCart;
        }

        public Cart UpdateWhole( Cart cart )
        {
            Cart newCart = _repository.UpdateWhole( cart );
            _dataCache.ClearRepositoryCache();

            return newCart;
        }

        public void Delete( string cartID )
        {
            _repository.Delete( cartID );
            _dataCache.ClearRepositoryCache();
        }

        public Cart GetOne( string cartID )
        {
            // The cart ID is the cache key, and a null result means a miss.
            Cart getCart = (Cart) _dataCache.GetValue( GetOneSignature, _cacheDependency, cartID );
            
            if ( getCart == null )
            {
                getCart = _repository.GetOne( cartID );
                // Whatever the uncached repository returns is stored under the same key, including
                // Cart.Null for an unknown ID.
                _dataCache.SetValue( GetOneSignature, getCart, cartID );
            }

            return getCart;
        }
    }
}
