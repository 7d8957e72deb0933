/*
 * Serves shipping option type lookups through a data cache, falling back to
 * ShippingOptionTypeRepositoryNoCache on a miss. Each lookup builds its cache key from a signature
 * string plus its argument and checks the cache along with the table dependency. On a null result
 * it queries the database and stores what it got. The class has no write methods, so nothing here
 * clears its cache.
 */
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ShippingOptionTypeRepository : IShippingOptionTypeRepository
    {
        #region Private

        private const string RepositoryName = "ShippingOptionTypeRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetIDByNameSignature = "GetIDByName";

        private const string TableName = "ShippingOptionType";

        /// <summary>
        /// Entries for both lookups live under RepositoryName, so GetOne and GetIDByName keys
        /// differ only by their signature string and argument.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency
            = new CacheDependencyUtility( TableName );
        private ShippingOptionTypeRepositoryNoCache _repository
            = new ShippingOptionTypeRepositoryNoCache();

        #endregion

        public ShippingOptionTypeRepository()
        {
        }

        /// <summary>
        /// Replaces the default table-based dependency used in GetValue checks; the cache and the
        /// uncached repository still come from their field initializers.
        /// </summary>
        public ShippingOptionTypeRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public ShippingOptionType GetOne( string shippingOptionTypeID )
        {
            ShippingOptionType shippingOptionType = (ShippingOptionType)_dataCache.GetValue(
                GetOneSignature, _cacheDependency, shippingOptionTypeID );

            // Only a null from the cache counts as a miss, so if the uncached lookup itself yields
            // null, every call for that ID goes back to the database.
            if ( shippingOptionType == null )
            {
                shippingOptionType = _repository.GetOne( shippingOptionTypeID );

                _dataCache.SetValue( GetOneSignature, shippingOptionType, shippingOptionTypeID );
            }

            return shippingOptionType;
        }

        public string GetIDByName( string typeName )
        {
            string shippingOptionTypeID = (string)_dataCache.GetValue(
                GetIDByNameSignature, _cacheDependency, typeName );

            // The uncached lookup converts its scalar to an integer and back to text, so the value
            // cached here is that converted text rather than the raw column value.
            if ( shippingOptionTypeID == null )
            {
                shippingOptionTypeID = _repository.GetIDByName( typeName );

                _dataCache.SetValue( GetIDByNameSignature, shippingOptionTypeID, typeName );
            }

            return shippingOptionTypeID;
        }
    }
}
