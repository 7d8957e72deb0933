/*
 * Puts a cache in front of NewsLetterRepositoryNoCache, which runs the SQL. Each read asks the
 * shared DataCache for an entry keyed by a signature constant plus the call's arguments. Only on a
 * miss does it call the uncached repository, and it then stores the result under the same key.
 * Each write goes to the uncached repository first and only afterwards calls ClearRepositoryCache,
 * so a write that throws leaves the cache as it was.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Marketing;


namespace Torvalio.Data
{
    public class NewsLetterRepository : INewsLetterRepository
    {
        #region Private

        private const string RepositoryName = "NewsLetterRepository";

        /// <summary>
        /// Each read method uses its own constant as the first key part, so GetAll("Email") and
        /// GetAllByStore for a store whose ID is "Email" do not share an entry.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string SearchNewsletterSignature = "SearchNewsletter";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetAllSignature = "GetAll";
        private const string GetAllByStoreSignature = "GetAllByStore";

        DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Built from the names of the tables the uncached queries read: Newsletter, Customer and
        /// Store. It is passed to each GetValue call but not to SetValue.
        /// </summary>
        ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new[] { "Newsletter", "Customer", "Store" } );

        NewsLetterRepositoryNoCache _repository = new NewsLetterRepositoryNoCache();
        #endregion

        public NewsLetterRepository()
        {
        }
        public NewsLetterRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public NewsLetter Create( NewsLetter newsLetter )
        {
            NewsLetter objNewsLetter = _repository.Create( newsLetter );
             _dataCache.ClearRepositoryCache();
             return objNewsLetter;
        }

        public NewsLetter Update( NewsLetter newsLetter, string newEmail, string newStoreID )
        {
            NewsLetter objNewsLetter = _repository.Update( newsLetter, newEmail, newStoreID );
            _dataCache.ClearRepositoryCache();
            return objNewsLetter;
        }

        public bool DeleteEmail( string emailHash, Store store )
        {
            bool deleted = _repository.DeleteEmail( emailHash, store );
            _dataCache.ClearRepositoryCache();
            return deleted;
        }

        public bool DeleteEmailNoHash( string emailName, Store store )
        {
            bool deleted = _repository.DeleteEmailNoHash( emailName, store );
            _dataCache.ClearRepositoryCache();
            return deleted;
        }

        public bool DeleteEmailByStore( Store store )
        {
            bool deleted = _repository.DeleteEmailByStore( store );
            _dataCache.ClearRepositoryCache();
            return deleted;
        }

        /// <summary>
        /// store must not be null, since its StoreID is read for the key. When no row matches, the
        /// uncached GetOne returns NewsLetter.Null rather than null, and that placeholder is what
        /// gets handed to SetValue.
        /// </summary>
        public NewsLetter GetOne( string email, Store store )
        {
            NewsLetter objNewsLetter = (NewsLetter) _dataCache.GetValue( GetOneSignature, _cacheDependency, email, store.StoreID );

            if (objNewsLetter == null)
            {
                objNewsLetter = _repository.GetOne( email, store );
                _dataCache.SetValue( GetOneSignature, objNewsLetter, email, store.StoreID );
            }
            return objNewsLetter;
        }

        /// <summary>
        /// sortBy is a key part, so "JoinDate" and "JoinDate DESC" are cached as two separate lists
        /// even though both hold the same rows.
        /// </summary>
        public IList<NewsLetter> GetAll( string sortBy )
        {
            IList<NewsLetter> newsletterList = (IList<NewsLetter>)_dataCache.GetValue( GetAllSignature, _cacheDependency, sortBy );

            if (newsletterList == null)
            {
                newsletterList = _repository.GetAll( sortBy );
                _dataCache.SetValue( GetAllSignature, newsletterList, sortBy );
            }
            return newsletterList;
        }

        public IList<NewsLetter> GetAllByStore( Store store )
        {
            IList<NewsLetter> newsletterList = (IList<NewsLetter>)_dataCache.GetValue( GetAllByStoreSignature, _cacheDependency, store.StoreID );

            if (newsletterList == null)
            {
                newsletterList = _repository.GetAllByStore( store );
                _dataCache.SetValue( GetAllByStoreSignature, newsletterList, store.StoreID );
            }
            return newsletterList;
        }

        /// <summary>
        /// A search result is cached as a Pair, with the page of items in First and the total match
        /// count in Second. The out count could not otherwise be restored on a cache hit.
        /// </summary>
        public IList<NewsLetter> SearchNewsletter( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            // The filter enters the key through its ToString form, so filters with equal strings
            // share an entry. startIndex and endIndex are key parts too, so each page is cached on
            // its own.
            Pair searchResult = (Pair)_dataCache.GetValue( SearchNewsletterSignature, _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if (searchResult == null)
            {
                searchResult = new Pair();
                searchResult.First = _repository.SearchNewsletter( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                searchResult.Second = howManyItems;
                _dataCache.SetValue( SearchNewsletterSignature, searchResult, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // The count is read back from the Pair on both paths. For example, a cached Pair with
            // Second = 57 sets howManyItems to 57 without touching the database.
            howManyItems = ConvertUtilities.ToInt32( searchResult.Second );
            return (IList<NewsLetter>)searchResult.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> list =
                (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if (list == null)
            {
                list = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, list );
            }

            return list;
        }
    }
}
