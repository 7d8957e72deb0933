/*
 * Wraps GiftCertificateRepositoryNoCache in a read-through cache. Each read first asks one
 * DataCache for a value stored under a signature string plus the call's arguments. Only when that
 * lookup gives null does it query the inner repository and store the result. Every write (create,
 * update and the three deletes) goes straight to the inner repository and then clears this
 * repository's whole cache, so no entry needs to be found and removed on its own. Lookups also
 * pass a cache-dependency object, built by default from the names Orders, OrderItem and
 * GiftCertificate.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Payments;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class GiftCertificateRepository : IGiftCertificateRepository
    {
        /// <summary>
        /// Name given to the single DataCache below, which every read and write in this class goes
        /// through.
        /// </summary>
        private const string RepositoryName = "GiftCertificateRepository";

        // For caching
        private const string GetAllSignature = "GetAll";
        private const string GetOneSignature = "GetOne";
        private const string GetCodeFromUrlParameterSignature = "GetCodeFromUrlParameter";
        private const string GetCodeFromOrderItemIDSignature = "GetCodeFromOrderItemID";

        /// <summary>
        /// GetTableSchema takes no arguments, so this signature alone keys its one cached entry.
        /// </summary>
        private const string GetTableSchemaSignature = "GetTableSchema";

        private const string SearchGiftCertificateSignature = "SearchGiftCertificate";

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// The second constructor replaces this default with the caller's instance; the DataCache
        /// and the inner repository stay the defaults either way.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( new string[] { "Orders", "OrderItem", "GiftCertificate" } );
        /// <summary>
        /// Uncached repository that runs the SQL; every public method here delegates to it.
        /// </summary>
        private GiftCertificateRepositoryNoCache _repository =
            new GiftCertificateRepositoryNoCache();

        public GiftCertificateRepository()
        {

        }

        public GiftCertificateRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }
        
        /// <summary>
        /// The write happens first and the cache is cleared after it, so the next read queries the
        /// database instead of returning a list cached before the insert.
        /// </summary>
        public GiftCertificate Create( GiftCertificate giftCertificate )
        {
            GiftCertificate retGiftCertificate = _repository.Create( giftCertificate );
            _dataCache.ClearRepositoryCache();

            return retGiftCertificate;
        }

        public GiftCertificate Update( GiftCertificate giftCertificate )
        {
            GiftCertificate retGiftCertificate = _repository.Update( giftCertificate );
            _dataCache.ClearRepositoryCache();

            return retGiftCertificate;
        }

        /// <summary>
        /// Cached per orderID. The inner call returns an empty list rather than null when nothing
        /// matches, so an order with no certificates is cached as well and is not queried again
        /// until a write clears the cache.
        /// </summary>
        public IList<GiftCertificate> GetAllByOrderID( string orderID )
        {
            IList<GiftCertificate> _giftCertificates = (IList<GiftCertificate>)
                _dataCache.GetValue( GetAllSignature, _cacheDependency, orderID );

            if ( _giftCertificates == null )
            {
                _giftCertificates = _repository.GetAllByOrderID( orderID );
                _dataCache.SetValue( GetAllSignature, _giftCertificates, orderID );
            }

            return _giftCertificates;
        }

        public GiftCertificate GetOne( string giftCertificateCode )
        {
            GiftCertificate retObj = (GiftCertificate)_dataCache.GetValue( GetOneSignature,
                _cacheDependency, giftCertificateCode );

            if ( retObj == null )
            {
                retObj = _repository.GetOne( giftCertificateCode );
                _dataCache.SetValue( GetOneSignature, retObj, giftCertificateCode );
            }

            return retObj;
        }

        /// <summary>
        /// When no row matches, the inner repository returns an empty string, which is not null, so
        /// a miss is cached like a hit.
        /// </summary>
        public string GetCodeFromUrlParameter( string urlParameter )
        {
            string retStr = (string)_dataCache.GetValue( GetCodeFromUrlParameterSignature,
                _cacheDependency, urlParameter );

            if ( retStr == null )
            {
                retStr = _repository.GetCodeFromUrlParameter( urlParameter );
                _dataCache.SetValue( GetCodeFromUrlParameterSignature, retStr, urlParameter );
            }

            return retStr;
        }

        /// <summary>
        /// Same read-through pattern as above, keyed by the order item ID.
        /// </summary>
        public string GetCodeFromOrderItemID( string orderItemID )
        {
            string retStr = (string)_dataCache.GetValue( GetCodeFromOrderItemIDSignature,
                _cacheDependency, orderItemID );

            if ( retStr == null )
            {
                retStr = _repository.GetCodeFromOrderItemID( orderItemID );
                _dataCache.SetValue( GetCodeFromOrderItemIDSignature, retStr, orderItemID );
            }

            return retStr;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> retValue = (IList<TableSchemaItem>)
                   _dataCache.GetValue( GetTableSchemaSignature,
                   _cacheDependency );

            if ( retValue == null )
            {
                retValue = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, retValue );
            }

            return retValue;
        }

        public void Delete( string giftCertificateCode )
        {
            _repository.Delete( giftCertificateCode );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByOrderID( string orderID )
        {
            _repository.DeleteByOrderID( orderID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByOrderItemID( string orderItemID )
        {
            _repository.DeleteByOrderItemID( orderItemID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// The result table and the total row count are cached together in a Pair. The key is the
        /// sort text, the filter's ToString form and both page bounds, so a hit can still report
        /// the count.
        /// </summary>
        public DataTable SearchGiftCertificate( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            Pair retValue = (Pair)_dataCache.GetValue( SearchGiftCertificateSignature, _cacheDependency,
                sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( retValue == null )
            {
                retValue = new Pair();
                retValue.First = _repository.SearchGiftCertificate( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                retValue.Second = howManyItems;

                _dataCache.SetValue( SearchGiftCertificateSignature, retValue, sortBy,
                    searchFilter.ToString(), startIndex, endIndex );
            }

            // The count is read back from the Pair on both paths, so a hit and a miss report the
            // same number.
            howManyItems = ConvertUtilities.ToInt32( retValue.Second );
            return (DataTable)retValue.First;
        }
    }
}
