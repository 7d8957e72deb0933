using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;

namespace Torvalio.Data
{
    /// <summary>
    /// Reads go through a cache keyed by method signature and argument. Every write clears the
    /// whole repository cache, because a single change can affect both GetOne results and
    /// GetAllByCartID lists.
    /// </summary>
    public class CartItemRepository : ICartItemRepository
    {
        private const string RepositoryName = "CartItemRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetByCartIDSignature = "GetByCartID";
        private const string TableName = "CartItem";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        CartItemRepositoryNoCache _repository = new CartItemRepositoryNoCache();

        public CartItemRepository()
        {
        }

        /// <summary>
        /// This constructor lets the caller supply the cache dependency in place of the CartItem
        /// table one.
        /// </summary>
        public CartItemRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// Create a Cart Item on the database.
        /// </summary>
        /// <param name="cartItem">The ICartItem instance to create on the database.</param>
        /// <returns>The created ICartItem.</returns>
        public ICartItem Create( ICartItem cartItem )
        {
            ICartItem ret = _repository.Create( cartItem );
            // The cache is cleared only after the database call returns, so if the write throws,
            // the cache is left as it was.
            _dataCache.ClearRepositoryCache();

            return ret;
        }

        /// <summary>
        /// Update a Cart Item on the database.
        /// </summary>
        /// <param name="cartItem">The ICartItem instance to update on the database.</param>
        /// <returns>The updated ICartItem.</returns>
        public ICartItem Update( ICartItem cartItem )
        {
            ICartItem ret = _repository.Update( cartItem );
            _dataCache.ClearRepositoryCache();

            return ret;
        }

        /// <summary>
        /// Delete a Cart Item on the database.
        /// </summary>
        /// <param name="cartItemID">The ID of the Cart Item to delete on the database.</param>
        public void Delete( string cartItemID )
        {
            _repository.Delete( cartItemID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Delete the cart items by a specified Cart ID on database.
        /// </summary>
        /// <param name="cartID">The CartID of the cart items to be deleted.</param>
        public void DeleteByCartID( string cartID )
        {
            _repository.DeleteByCartID( cartID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Get the Cart Item from the database based on the Cart Item ID.
        /// </summary>
        /// <param name="cartItemID">The Cart Item ID of the Cart Item to be retrieved from the database.</param>
        /// <returns>The ICartItem object which the Cart Item ID specified.</returns>
        public ICartItem GetOne( string cartItemID )
        {
            ICartItem ret = (ICartItem) 
                _dataCache.GetValue( GetOneSignature, _cacheDependency, cartItemID );

            // A null from the cache counts as a miss. A null result from the database is therefore
            // fetched again on every call.
            if ( ret == null )
            {
                ret = _repository.GetOne( cartItemID );
                _dataCache.SetValue( GetOneSignature, ret, cartItemID );
            }

            return ret;
        }

        /// <summary>
        /// Get the Cart Items from the database based on the Cart ID.
        /// </summary>
        /// <param name="cartID">The Cart ID of the Cart Items to be retrieved from the database.</param>
        /// <returns>The list of ICartItem objects which the Cart ID specified.</returns>
        public IList<ICartItem> GetAllByCartID( string cartID )
        {
            IList<ICartItem> ret = (IList<ICartItem>) 
                _dataCache.GetValue( GetByCartIDSignature, _cacheDependency, cartID );

            if ( ret == null )
            {
                ret = _repository.GetAllByCartID( cartID );
                // The list is cached under the cart ID and is cleared by any cart item write,
                // including writes for other carts.
                _dataCache.SetValue( GetByCartIDSignature, ret, cartID );
            }

            return ret;
        }
    }
}
