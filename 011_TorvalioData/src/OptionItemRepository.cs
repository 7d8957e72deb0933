/*
 * Wraps OptionItemRepositoryNoCache with a DataCache named after this repository. Each read builds
 * a key from a signature string plus its arguments, asks the cache with a dependency on the
 * OptionItemLocale and OptionItem tables, and on a null result loads from the inner repository and
 * stores the value. Each write or delete is passed to the inner repository first and then clears
 * this repository's whole cache, so later reads reload. Because null means a miss, a null result
 * from the inner repository is fetched again on every call.
 */
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class OptionItemRepository : IOptionItemRepository
    {
        private const string RepositoryName = "OptionItemRepository";
        private DataCache _dataCache = new DataCache( RepositoryName );
        private OptionItemRepositoryNoCache _repository = new OptionItemRepositoryNoCache();
        private const string GetOneSignature = "GetOne";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetByOptionGroupIDSignature = "GetByOptionGroupIDSignature";
        private const string SearchOptionItemSignature = "SearchOptionItem";
        private const string GetTableSchemaSignature = "GetTableSchema";

        /// <summary>
        /// Default dependency on both option item tables; the second constructor lets a caller
        /// supply another utility in its place.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( new string[] { "OptionItemLocale", "OptionItem" } );

        public OptionItemRepository()
        {
        }

        public OptionItemRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// The cache is cleared only after the save returns, so a save that throws leaves the cache
        /// untouched.
        /// </summary>
        public OptionItem Save( OptionItem optionItem )
        {
            OptionItem returnOptionItem = _repository.Save( optionItem );
            _dataCache.ClearRepositoryCache();
            return returnOptionItem;
        }

        public void Delete( string optionItemID )
        {
            _repository.Delete( optionItemID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByOptionGroupID( string optionGroupID )
        {
            _repository.DeleteByOptionGroupID( optionGroupID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<ILocale> GetLocales( string optionItemID )
        {
            IList<ILocale> returnValue =
                (IList<ILocale>) _dataCache.GetValue( GetLocalesSignature, _cacheDependency, optionItemID );

            if (returnValue == null)
            {
                returnValue = _repository.GetLocales( optionItemID );
                _dataCache.SetValue( GetLocalesSignature, returnValue, optionItemID );
            }

            return returnValue;
        }

        /// <summary>
        /// Keyed by culture and item ID, so each culture's view of an item is cached separately.
        /// </summary>
        public OptionItem GetOne( Culture culture, string optionItemID )
        {
            OptionItem returnValue =
                (OptionItem) _dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, optionItemID );

            if (returnValue == null)
            {
                returnValue = _repository.GetOne( culture, optionItemID );
                _dataCache.SetValue( GetOneSignature, returnValue, culture.CultureID, optionItemID );
            }

            return returnValue;
        }

        public IList<OptionItem> GetByOptionGroupID( Culture culture, string optionGroupID )
        {
            IList<OptionItem> returnValue =
                (IList<OptionItem>) _dataCache.GetValue( GetByOptionGroupIDSignature, _cacheDependency,
                    culture.CultureID, optionGroupID );

            if (returnValue == null)
            {
                returnValue = _repository.GetByOptionGroupID( culture, optionGroupID );
                _dataCache.SetValue( GetByOptionGroupIDSignature, returnValue, culture.CultureID, optionGroupID );
            }

            return returnValue;
        }

        /// <summary>
        /// The cache holds a Pair of the page list and the total count, so a hit restores
        /// howManyItems without a query. The key includes the filter's ToString text and both
        /// indexes, so each page is its own entry.
        /// </summary>
        public IList<OptionItem> SearchOptionItem( Culture culture, string optionGroupID, string sortBy,
            SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            Pair returnValue = (Pair) _dataCache.GetValue( SearchOptionItemSignature, _cacheDependency,
                culture.CultureID, optionGroupID, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if (returnValue == null)
            {
                returnValue = new Pair();
                returnValue.First = _repository.SearchOptionItem
                    ( culture, optionGroupID, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                returnValue.Second = (int) howManyItems;

                _dataCache.SetValue( SearchOptionItemSignature, returnValue, culture.CultureID, optionGroupID,
                    sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // On both paths the count is read back from the Pair and converted from the stored
            // object.
            howManyItems = ConvertUtilities.ToInt32( returnValue.Second );

            return (IList<OptionItem>) returnValue.First;
        }

        /// <summary>
        /// Cached under the signature alone, since the method takes no arguments.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> returnValue =
                (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if (returnValue == null)
            {
                returnValue = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, returnValue );
            }

            return returnValue;
        }
    }
}
