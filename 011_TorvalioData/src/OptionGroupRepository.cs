/*
 * Adds caching in front of OptionGroupRepositoryNoCache, which does the actual data access. Each
 * read first looks in the data cache under a method signature plus its arguments. On a miss, it
 * asks the inner repository and stores the answer under the same key. Every write is passed
 * straight through, then clears this repository's cache and also the cache named for the Google
 * feed spec mapping repository, so later reads from either go back to the database.
 */
using System.Collections.Generic;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain;
using Torvalio.Base.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Base.Data.Caching;
using Torvalio.Domain.Base;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Data;
using System.Web.UI;

namespace Torvalio.Data
{
    public class OptionGroupRepository : IOptionGroupRepository
    {
        private const string RepositoryName = "OptionGroupRepository";
        private const string RepositoryName1 = "GoogleFeedSpecMappingRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string SearchOptionGroupSignature = "SearchOptionGroup";
        private const string GetAllSignature = "GetAll";
        private const string ProductIsOptionGroupSignature = "ProductIsOptionGroup";
        private const string IsUseStockSignature = "IsUseStock";

        /// <summary>
        /// Dependency passed to every cache lookup, covering the OptionGroup, OptionGroupLocale and
        /// ProductOptionGroup tables. The second constructor replaces it.
        /// </summary>
        ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "OptionGroup", "OptionGroupLocale", "ProductOptionGroup");
        DataCache _dataCache = new DataCache( "OptionGroupRepository" );
        /// <summary>
        /// Cache of a different repository; it is cleared together with this one on every write.
        /// </summary>
        DataCache _dataCache1 = new DataCache( "GoogleFeedSpecMappingRepository" );
        OptionGroupRepositoryNoCache _repository = new OptionGroupRepositoryNoCache();

        #region Constructors

        public OptionGroupRepository()
        {
        }

        public OptionGroupRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion

        #region IOptionGroupRepository Members

        public OptionGroup Save( OptionGroup optionGroup )
        {
            OptionGroup result = _repository.Save( optionGroup );
            _dataCache.ClearRepositoryCache();
            _dataCache1.ClearRepositoryCache();
            return result;
        }

        public void Delete( string optionGroupID )
        {
            _repository.Delete( optionGroupID );
            _dataCache.ClearRepositoryCache();
            _dataCache1.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache.ClearRepositoryCache();
            _dataCache1.ClearRepositoryCache();
        }
        /// <summary>
        /// The cache key includes the culture, so each culture's version of an option group is
        /// cached separately. A null from the cache is treated as a miss.
        /// </summary>
        public OptionGroup GetOne( Culture culture, string optionGroupID )
        {
            OptionGroup optionGroup = (OptionGroup) _dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, optionGroupID );
            if ( optionGroup == null )
            {
                optionGroup = _repository.GetOne( culture, optionGroupID );
                _dataCache.SetValue( GetOneSignature, optionGroup, culture.CultureID, optionGroupID );
            }
            return optionGroup;
        }

        public IList<ILocale> GetLocales( string optionGroupID )
        {
            IList<ILocale> localeList = (IList<ILocale>) _dataCache.GetValue( GetLocalesSignature, _cacheDependency, optionGroupID );
            if ( localeList == null )
            {
                localeList = _repository.GetLocales( optionGroupID );
                _dataCache.SetValue( GetLocalesSignature, localeList, optionGroupID );
            }
            return localeList;
        }

        public IList<OptionGroup> GetAll( Culture culture )
        {
            IList<OptionGroup> optionGroupList = (IList<OptionGroup>) _dataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID );
            if ( optionGroupList == null )
            {
                optionGroupList = new List<OptionGroup>();
                optionGroupList = _repository.GetAll( culture );
                _dataCache.SetValue( GetAllSignature, optionGroupList, culture.CultureID );
            }
            return optionGroupList;
        }

        /// <summary>
        /// The list and the total count are cached together in a Pair, so a cache hit can still
        /// report howManyItems. The key uses searchFilter.ToString(), the sort text and both page
        /// bounds, so each distinct page and filter has its own entry.
        /// </summary>
        public IList<OptionGroup> SearchOptionGroup( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            Pair list = (Pair) _dataCache.GetValue( SearchOptionGroupSignature, _cacheDependency, culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            if ( list == null )
            {
                list = new Pair();
                list.First = _repository.SearchOptionGroup( culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                list.Second = howManyItems;
                _dataCache.SetValue( SearchOptionGroupSignature, list, culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }
            howManyItems = ConvertUtilities.ToInt32( list.Second );

            return (IList<OptionGroup>) list.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> list = (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if ( list == null )
            {
                list = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, list );
            }
            return list;
        }

        /// <summary>
        /// The boolean is stored as a boxed object, so a null result means a miss and not false.
        /// ToBoolean converts the cached or fresh value back.
        /// </summary>
        public bool ProductIsOptionGroup( Culture culture, string productID )
        {
            object result = _dataCache.GetValue( ProductIsOptionGroupSignature, _cacheDependency, culture.CultureID, productID );
            if ( result == null )
            {
                result = _repository.ProductIsOptionGroup( culture, productID );
                _dataCache.SetValue( ProductIsOptionGroupSignature, result, culture.CultureID, productID );
            }
            return ConvertUtilities.ToBoolean( result );
        }

        /// <summary>
        /// Cached per product and option group pair, and converted back to bool in the same way as
        /// ProductIsOptionGroup.
        /// </summary>
        public bool IsUseStock( string productID, string optionGroupID )
        {
            object result = _dataCache.GetValue( IsUseStockSignature, _cacheDependency, productID, optionGroupID );
            if ( result == null )
            {
                result = _repository.IsUseStock( productID, optionGroupID );
                _dataCache.SetValue( IsUseStockSignature, result, productID, optionGroupID );
            }
            return ConvertUtilities.ToBoolean( result );
        }

        #endregion
    }
}
