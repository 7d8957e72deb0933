/*
 * Puts a per-instance DataCache in front of CurrencyRepositoryNoCache. Each read first looks up an
 * entry keyed by the method's signature name plus its arguments, passing the Currency table's
 * dependency utility. On a miss, it runs the uncached query and stores the result under the same
 * key. Save and Delete go straight to the uncached repository and then clear this repository's
 * whole cache, so later reads fetch fresh data.
 */
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;
using System.Collections.Generic;

namespace Torvalio.Data
{
    public class CurrencyRepository : ICurrencyRepository
    {
        private const string RepositoryName = "CurrencyRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetCodeByNameSignature = "GetCodeByName";
        private const string GetByEnabledSignature = "GetByEnabled";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string SearchCurrencySignature = "SearchCurrency";
        private const string TableName = "Currency";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private CurrencyRepositoryNoCache _repository = new CurrencyRepositoryNoCache();

        public CurrencyRepository()
        {
        }

        /// <summary>
        /// Swaps only the dependency utility; the cache and the inner repository keep their field
        /// defaults.
        /// </summary>
        public CurrencyRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public Currency Save( Currency currency, string newCurrencyCode )
        {
            Currency result = _repository.Save( currency, newCurrencyCode );
            _dataCache.ClearRepositoryCache();
            return result;
        }

        public Currency GetOne( string currencyCode )
        {
            // A null from the cache counts as a miss, so only non-null results are ever served
            // from it.
            Currency result = (Currency) _dataCache.GetValue( GetOneSignature, _cacheDependency, currencyCode );
            if ( result == null )
            {
                result = _repository.GetOne( currencyCode );
                _dataCache.SetValue( GetOneSignature, result, currencyCode );
            }

            return result;
        }

        public void Delete( string currencyCode )
        {
            _repository.Delete( currencyCode );
            _dataCache.ClearRepositoryCache();
        }

        public string GetCodeByName( string name )
        {
            // The value is held as object and turned back into text with ToString on return.
            object result = _dataCache.GetValue( GetCodeByNameSignature, _cacheDependency, name );
            if ( result == null )
            {
                result = _repository.GetCodeByName( name );
                _dataCache.SetValue( GetCodeByNameSignature, result, name );
            }

            return result.ToString();
        }

        public IList<Currency> GetByEnabled( BoolFilter enabled )
        {
            // The text of the BoolFilter argument forms the key, so each filter value gets its own
            // entry.
            IList<Currency> result = (IList<Currency>) _dataCache.GetValue( GetByEnabledSignature, _cacheDependency, enabled.ToString() );
            if ( result == null )
            {
                result = _repository.GetByEnabled( enabled );
                _dataCache.SetValue( GetByEnabledSignature, result, enabled.ToString() );
            }

            return result;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> result = (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if ( result == null )
            {
                result = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, result );
            }

            return result;
        }

        public IList<Currency> SearchCurrency( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            // The key includes the sort text, the filter's ToString text and both indices, so each
            // page of each search is cached separately, and two filters with the same text share
            // an entry.
            Pair pair = (Pair) _dataCache.GetValue( SearchCurrencySignature, _cacheDependency, sortBy, searchFilter.ToString(),
                startIndex, endIndex );

            if ( pair == null )
            {
                // A System.Web.UI Pair keeps the page in First and the total match count in
                // Second, so a cache hit can restore howManyItems without a query.
                pair = new Pair();
                pair.First = _repository.SearchCurrency( sortBy, searchFilter, startIndex, endIndex,
                    out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( SearchCurrencySignature, pair, sortBy, searchFilter.ToString(), startIndex,
                    endIndex );
            }

            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<Currency>) pair.First;
        }
    }
}
