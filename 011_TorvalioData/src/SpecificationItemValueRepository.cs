/*
 * Wraps the uncached specification item value repository with a read-through cache. Each read
 * builds a key from a fixed signature string plus its arguments and returns the cached object when
 * one is found. On a miss it asks the uncached repository and stores the result under the same key
 * parts. Save and the three delete methods pass the call on and then clear the whole repository
 * cache, so a cached read never outlives a write made through this class. The search method caches
 * the page list and the total count together, so a cache hit can still fill its out parameter.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using Torvalio;
using Torvalio.DataAccessLib;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Base;

namespace Torvalio.Data
{
    public class SpecificationItemValueRepository : ISpecificationItemValueRepository
    {
        /// <summary>
        /// RepositoryName names the DataCache instance. Each signature constant is the first part
        /// of its method's cache keys, so every read method needs its own signature; otherwise two
        /// methods with matching arguments would share entries.
        /// </summary>
        const string RepositoryName = "SpecificationItemValueRepository";
        const string GetLocalesSignature = "GetLocales";
        const string GetTableSchemaSignature = "GetTableSchema";
        const string GetAllSignature = "GetAll";
        const string GetOneSignature = "GetOne";
        const string GetOneBySpecItemIDAndValueSignature = "GetOneBySpecItemIDAndValue";
        const string GetOneByValueSignature = "GetOneByValue";
        const string GetBySpecificationItemIDSignature = "GetBySpecificationItemID";
        const string SearchSpecificationItemValueSignature = "SearchSpecificationItemValue";
        const string IsSpecificationItemValueExistSignature = "IsSpecificationItemValueExist";

        /// <summary>
        /// The two table names given here form the default dependency. Every GetValue lookup
        /// receives it, but SetValue is called without it.
        /// </summary>
        ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(
            "SpecificationItemValue", "SpecificationItemValueLocale" );
        /// <summary>
        /// One cache per repository instance, named by RepositoryName; ClearRepositoryCache empties
        /// it after every write.
        /// </summary>
        DataCache _dataCache = new DataCache(RepositoryName);
        /// <summary>
        /// All database work goes through this instance; this class adds only the cache lookups and
        /// the cache clearing.
        /// </summary>
        SpecificationItemValueRepositoryNoCache _repository = new SpecificationItemValueRepositoryNoCache();

        public SpecificationItemValueRepository()
        {
        }

        /// <summary>
        /// Replaces only the dependency used for lookups; the cache and the inner repository still
        /// come from the field initializers.
        /// </summary>
        public SpecificationItemValueRepository(ICacheDependencyUtility cacheDependency)
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// Gets the locales of the specified specification item value.
        /// </summary>
        /// <param name="specificationItemValueID">The specification item value ID.</param>
        /// <returns>IList.</returns>
        public IList<ILocale> GetLocales( string specificationItemValueID )
        {
            // A null result means a miss. The list loaded from the database is stored under the
            // same signature and ID, so the next call with this ID skips the database.
            IList<ILocale> item = (IList<ILocale>) _dataCache.GetValue( GetLocalesSignature, _cacheDependency, specificationItemValueID );
            if (item == null)
            {
                item = _repository.GetLocales( specificationItemValueID );
                _dataCache.SetValue(GetLocalesSignature, item, specificationItemValueID);
            }
            return item;
        }

        /// <summary>
        /// GetTableSchema
        /// </summary>
        /// <returns>IList TableSchemaItem</returns>
        public IList<TableSchemaItem> GetTableSchema()
        {
            // With no arguments in the key, a single schema entry is shared by every caller.
            IList<TableSchemaItem> schemaTable = (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if ( schemaTable == null )
            {
                schemaTable = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, schemaTable );
            }
            return schemaTable;
        }

        /// <summary>
        /// Save specification item value.
        /// </summary>
        /// <param name="specificationItemValue"></param>
        /// <returns>SpecificationItemValue.</returns>
        public SpecificationItemValue Save( SpecificationItemValue specificationItemValue )
        {
            SpecificationItemValue result = _repository.Save( specificationItemValue );

            // The whole cache is cleared rather than single keys, because the saved value can
            // appear in any cached list, search page, lookup or existence answer.
            _dataCache.ClearRepositoryCache();
            return result;
        }

        /// <summary>
        /// Delete the specified specification item value.
        /// </summary>
        /// <param name="specificationItemID">The specification item value ID.</param>
        public void Delete( string specificationItemID )
        {
            _repository.Delete( specificationItemID );
            // Cleared after the delete, so the next read of any key goes back to the database.
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            // Locale rows supply DisplayValue to every culture-specific read, so those cached
            // results are dropped as well.
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteBySpecificationItemID( string specificationItemID )
        {
            _repository.DeleteBySpecificationItemID( specificationItemID );
            // One clear covers every value the inner call removed, however many there were.
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// GetAll
        /// </summary>
        /// <returns></returns>
        public DataTable GetAll( Culture culture )
        {
            // Keyed by culture ID, so each culture has its own cached table.
            DataTable dataTable = (DataTable) _dataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID );
            if ( dataTable == null )
            {
                dataTable = _repository.GetAll( culture );
                _dataCache.SetValue( GetAllSignature, dataTable, culture.CultureID );
            }
            return dataTable;
        }

        /// <summary>
        /// GetOne
        /// </summary>
        /// <param name="specificationItemValueID"></param>
        /// <returns>SpecificationItemValue</returns>
        public SpecificationItemValue GetOne( Culture culture, string specificationItemValueID )
        {
            // The key holds both culture and ID, because DisplayValue in the result depends on the
            // culture.
            SpecificationItemValue item = (SpecificationItemValue) _dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, specificationItemValueID );
            if ( item == null )
            {
                item = _repository.GetOne( culture, specificationItemValueID );
                _dataCache.SetValue( GetOneSignature, item, culture.CultureID, specificationItemValueID );
            }
            return item;
        }

        /// <summary>
        /// GetOneBySpecificationItem
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="specificationItemID"></param>
        /// <param name="value"></param>
        /// <returns>SpecificationItemValue</returns>
        public SpecificationItemValue GetOneBySpecItemIDAndValue( Culture culture, string specificationItemID, string value )
        {
            // Three-part key: culture, item ID and value, matching the three inputs of the inner
            // query.
            SpecificationItemValue item = (SpecificationItemValue) _dataCache.GetValue( GetOneBySpecItemIDAndValueSignature, _cacheDependency, culture.CultureID, specificationItemID, value );
            if ( item == null )
            {
                item = _repository.GetOneBySpecItemIDAndValue( culture, specificationItemID, value );
                _dataCache.SetValue( GetOneBySpecItemIDAndValueSignature, item, culture.CultureID, specificationItemID, value );
            }
            return item;
        }

        /// <summary>
        /// GetOneByValue
        /// </summary>
        /// <param name="culture"></param>       
        /// <param name="value"></param>
        /// <returns>SpecificationItemValue</returns>
        public SpecificationItemValue GetOneByValue( Culture culture, string value )
        {
            // The key is the culture plus the value alone, since the inner query filters on
            // nothing else.
            SpecificationItemValue item = (SpecificationItemValue) _dataCache.GetValue( GetOneByValueSignature, _cacheDependency, culture.CultureID, value );
            if ( item == null )
            {
                item = _repository.GetOneByValue( culture, value );
                _dataCache.SetValue( GetOneByValueSignature, item, culture.CultureID, value );
            }
            return item;
        }

        /// <summary>
        /// Gets the by specification item ID.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <param name="specificationItemID">The specification item ID.</param>
        /// <returns>IList.</returns>
        public IList<SpecificationItemValue> GetBySpecificationItemID( Culture culture, string specificationItemID )
        {
            // One cached list per culture and specification item pair.
            IList<SpecificationItemValue> itemList = (IList<SpecificationItemValue>) _dataCache.GetValue( GetBySpecificationItemIDSignature, _cacheDependency, culture.CultureID, specificationItemID );
            if ( itemList == null )
            {
                itemList = _repository.GetBySpecificationItemID( culture, specificationItemID );
                _dataCache.SetValue( GetBySpecificationItemIDSignature, itemList, culture.CultureID, specificationItemID );
            }
            return itemList;
        }

        /// <summary>
        /// Get list of SpecValues by Specification Item ID
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="specificationItemID"></param>
        /// <param name="sortBy"></param>
        /// <param name="searchfilter"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="howManyItems"></param>
        /// <returns>IList<SpecificationItemValue></returns>
        public IList<SpecificationItemValue> SearchSpecificationItemValue( Culture culture, 
            string specificationItemID, string sortBy, SearchFilter searchfilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            // An out parameter has to be assigned on every path; this value is overwritten from
            // the pair below on both a hit and a miss.
            howManyItems = 0;

            // The key covers every input that changes the result. The filter takes part through
            // its ToString text, so two filters with equal text share an entry. Different pages
            // are separate entries: asking for rows 0–9 and then 10–19 stores two pairs.
            Pair itemListPairs = (Pair) _dataCache.GetValue( SearchSpecificationItemValueSignature, _cacheDependency,
                culture.CultureID, specificationItemID,
                sortBy, searchfilter.ToString(),
                startIndex, endIndex );
            if ( itemListPairs == null )
            {
                // First holds the page list and Second the total match count, so a cache hit can
                // restore the count without a query.
                itemListPairs = new Pair();

                itemListPairs.First = _repository.SearchSpecificationItemValue( culture, specificationItemID,
                    sortBy, searchfilter,
                    startIndex, endIndex, out howManyItems );
                itemListPairs.Second = howManyItems;
                _dataCache.SetValue( SearchSpecificationItemValueSignature, itemListPairs, culture.CultureID, specificationItemID,
                sortBy, searchfilter.ToString(),
                startIndex, endIndex );
            }
            // On both paths the count is read back from the pair; on a miss this is the int just
            // stored.
            howManyItems = ConvertUtilities.ToInt32( itemListPairs.Second );
            return (IList<SpecificationItemValue>) itemListPairs.First;
        }

        public bool IsSpecificationItemValueExist( string value, string specificationItemID )
        {
            // Kept as object so a miss (null) can be told apart from a cached answer. A boxed
            // false is not null, so a "does not exist" answer is also served from the cache until
            // the next write clears it.
            object exist = _dataCache.GetValue( IsSpecificationItemValueExistSignature, _cacheDependency, value, specificationItemID );
            if ( exist == null )
            {
                exist = _repository.IsSpecificationItemValueExist( value, specificationItemID );
                _dataCache.SetValue( IsSpecificationItemValueExistSignature, exist, value, specificationItemID );
            }
            return (bool) exist;
        }
    }
}
