/*
 * Caches reads of blog data in front of BlogRepositoryNoCache, which does the actual data access.
 * Each read method looks up _dataCache under its own signature constant plus its arguments. On a
 * null result it calls the matching BlogRepositoryNoCache method and stores what comes back under
 * the same key. Save and Delete write through to the inner repository and then clear this
 * repository's cache. Paged searches also return a row count through an out parameter, so they
 * cache the list and the count together in a Pair, and a cache hit restores the count as well as
 * the list.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using Torvalio.Domain;
using Torvalio.Domain.Blogs;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class BlogRepository : IBlogRepository
    {
        /// <summary>
        /// Passed to DataCache as the name that groups every entry this class stores, which lets
        /// ClearRepositoryCache target them together.
        /// </summary>
        private const string RepositoryName = "BlogRepository";
        private DataCache _dataCache = new DataCache ( RepositoryName );
        /// <summary>
        /// The default dependency is built over the single name "Blog"; it is passed to every cache
        /// read.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility (
            new string[] { "Blog" } );

        /// <summary>
        /// Does all the database work; this class only adds caching around its calls.
        /// </summary>
        BlogRepositoryNoCache _repository =
            new BlogRepositoryNoCache();

        public BlogRepository ()
        {
        }

        /// <summary>
        /// Replaces the default "Blog" dependency with the one supplied; the DataCache and inner
        /// repository are still created by the field initializers.
        /// </summary>
        public BlogRepository ( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #region Public Methods

        public Blog Save ( Blog blog )
        {
            Blog newBlog = _repository.Save ( blog );
            // Cleared after the write so that cached reads, such as lists and lookups by ID, are
            // not served from before the save.
            _dataCache.ClearRepositoryCache();
            return newBlog;
        }

        private const string GetOneSignature = "GetOne";
        public Blog GetOne ( string blogID )
        {
            // The cache key is the "GetOne" signature plus blogID, so each blog ID is cached
            // separately.
            Blog info = (Blog) _dataCache.GetValue ( GetOneSignature, _cacheDependency, blogID );
            if (info == null)
            {
                info = _repository.GetOne ( blogID );
                _dataCache.SetValue ( GetOneSignature, info, blogID );
            }
            return info;
        }

        private const string GetBlogIDFromUrlNameSignature = "GetBlogIDFromUrlName";
        public string GetBlogIDFromUrlName ( string urlName )
        {
            // The value is held as object and turned into a string only on return, so the cached
            // entry is whatever the inner repository returned.
            object info = _dataCache.GetValue ( GetBlogIDFromUrlNameSignature, _cacheDependency, urlName );
            if (info == null)
            {
                info = _repository.GetBlogIDFromUrlName ( urlName );
                _dataCache.SetValue ( GetBlogIDFromUrlNameSignature, info, urlName );
            }
            return info.ToString();
        }

        private const string GetIDByTitleSignature = "GetIDByTitle";
        public string GetIDByTitle ( string blogTitle )
        {
            object info = _dataCache.GetValue ( GetIDByTitleSignature, _cacheDependency, blogTitle );
            if (info == null)
            {
                info = _repository.GetIDByTitle ( blogTitle );
                _dataCache.SetValue ( GetIDByTitleSignature, info, blogTitle );
            }
            return info.ToString();
        }



        public void Delete ( string blogID )
        {
            // Deletes first and clears the cache afterwards, so a read that follows cannot find
            // the deleted blog among cached results.
            _repository.Delete ( blogID );
            _dataCache.ClearRepositoryCache();
        }

        private const string GetAllSignature = "GetAll";
        public IList<Blog> GetAll ( string sortBy )
        {
            // Each distinct sortBy string gets its own cached list, even when two strings order
            // the rows the same way.
            IList<Blog> list = (IList<Blog>) _dataCache.GetValue ( GetAllSignature, _cacheDependency, sortBy );
            if (list == null)
            {
                list = _repository.GetAll ( sortBy );
                _dataCache.SetValue ( GetAllSignature, list, sortBy );
            }
            return list;
        }

        private const string GetTableSchemaSignature = "GetTableSchema";
        public IList<TableSchemaItem> GetTableSchema ()
        {
            // No arguments go into the key, so one schema list is shared by every caller.
            IList<TableSchemaItem> list = (IList<TableSchemaItem>) _dataCache.GetValue ( GetTableSchemaSignature, _cacheDependency );
            if (list == null)
            {
                list = _repository.GetTableSchema ();
                _dataCache.SetValue ( GetTableSchemaSignature, list );
            }
            return list;
        }

        #endregion

        #region Search Blog

        private const string SearchBlogSignature = "SearchBlog";
        public IList<Blog> SearchBlog ( string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems, string storeID,
            bool allDate, BoolFilter isEnabled )
        {
            // The out parameter is set on both the hit and miss paths; the value actually returned
            // is read back from the Pair at the end.
            howManyItems = 0;
            // The search filter takes part in the key through its ToString text. Two filters that
            // print the same text therefore share one cached result.
            Pair blogAndCount = (Pair) _dataCache.GetValue ( SearchBlogSignature, _cacheDependency, sortBy,
                searchFilter.ToString (), startIndex, endIndex, storeID, allDate, isEnabled );
            if (blogAndCount == null)
            {
                // The Pair holds the page of blogs in First and the total count in Second, because
                // an out value cannot be cached on its own.
                blogAndCount = new Pair ();
                blogAndCount.First = _repository.SearchBlog ( sortBy, searchFilter,
                    startIndex, endIndex, out howManyItems, storeID, allDate, isEnabled );
                blogAndCount.Second = howManyItems;
                _dataCache.SetValue ( SearchBlogSignature, blogAndCount, sortBy,
                searchFilter.ToString (), startIndex, endIndex, storeID, allDate, isEnabled );
            }
            // Works for both paths: on a miss Second was just set from howManyItems, and on a hit
            // it is the count stored with the cached page.
            howManyItems = ConvertUtilities.ToInt32 ( blogAndCount.Second );
            return (IList<Blog>) blogAndCount.First;
        }

        private const string GetArchiveListSignature = "GetArchiveList";
        public DataTable GetArchiveList ( string storeID )
        {
            DataTable table = (DataTable) _dataCache.GetValue ( GetArchiveListSignature, _cacheDependency, storeID );
            if (table == null)
            {
                table = _repository.GetArchiveList ( storeID );
                _dataCache.SetValue ( GetArchiveListSignature, table, storeID );
            }
            return table;
        }

        /// <summary>
        /// Uses the same signature constant as the one-argument overload but adds limitRow to the
        /// key, so limited and unlimited lists are cached apart.
        /// </summary>
        public DataTable GetArchiveList ( string storeID, string limitRow )
        {
            DataTable table = (DataTable) _dataCache.GetValue ( GetArchiveListSignature,
                _cacheDependency, storeID, limitRow );
            if (table == null)
            {
                table = _repository.GetArchiveList ( storeID, limitRow );
                _dataCache.SetValue ( GetArchiveListSignature, table, storeID, limitRow );
            }
            return table;
        }

        private const string GetRecentPostSignature = "GetRecentPost";
        public IList<Blog> GetRecentPost ( string storeID, string limitRow )
        {
            IList<Blog> list =
                (IList<Blog>) _dataCache.GetValue ( GetRecentPostSignature, _cacheDependency, storeID, limitRow );
            if (list == null)
            {
                list = _repository.GetRecentPost ( storeID, limitRow );
                _dataCache.SetValue ( GetRecentPostSignature, list, storeID, limitRow );
            }
            return list;
        }

        private const string GetBlogListByDateSignature = "GetBlogListByDate";
        public IList<Blog> GetBlogListByDate (
            string month, string year, int startIndex, int endIndex, out int howManyItems, string storeID )
        {
            howManyItems = 0;
            // Month, year, paging bounds and store ID all form the key, so each page of each month
            // is a separate cache entry.
            Pair blogAndCount = (Pair) _dataCache.GetValue ( GetBlogListByDateSignature, _cacheDependency, month,
                year, startIndex, endIndex, storeID );
            if (blogAndCount == null)
            {
                blogAndCount = new Pair ();
                blogAndCount.First = _repository.GetBlogListByDate (
                    month, year, startIndex, endIndex, out howManyItems, storeID );
                blogAndCount.Second = howManyItems;
                _dataCache.SetValue ( GetBlogListByDateSignature, blogAndCount,
                    month, year, startIndex, endIndex, storeID );
            }
            howManyItems = ConvertUtilities.ToInt32 ( blogAndCount.Second );
            return (IList<Blog>) blogAndCount.First;
        }

        private const string GetBlogListByCategoryIDSignature = "GetBlogListByCategoryID";
        public IList<Blog> GetBlogListByCategoryID ( string sortBy, string categoryID,
            int startIndex, int endIndex, out int howManyItems, string storeID, BoolFilter isEnabled )
        {

            howManyItems = 0;
            // isEnabled enters the key as its ToString text, while the inner call receives the
            // BoolFilter value itself.
            Pair blogAndCount = (Pair) _dataCache.GetValue ( GetBlogListByCategoryIDSignature, _cacheDependency,
                sortBy, categoryID, startIndex, endIndex, storeID, isEnabled.ToString () );
            if (blogAndCount == null)
            {
                blogAndCount = new Pair ();
                blogAndCount.First = _repository.GetBlogListByCategoryID (
                    sortBy, categoryID, startIndex, endIndex, out howManyItems, storeID, isEnabled );
                blogAndCount.Second = howManyItems;
                _dataCache.SetValue ( GetBlogListByCategoryIDSignature, blogAndCount, sortBy,
                    categoryID, startIndex, endIndex, storeID, isEnabled.ToString () );
            }
            howManyItems = ConvertUtilities.ToInt32 ( blogAndCount.Second );
            return (IList<Blog>) blogAndCount.First;


        }

        /// <summary>
        /// Not cached: each call goes straight to the inner repository.
        /// </summary>
        public int GetBlogCountByCategoryID ( string categoryID, string storeID, BoolFilter isEnabled )
        {
            return _repository.GetBlogCountByCategoryID ( categoryID, storeID, isEnabled );
        }

        private const string GetQuickSearchSignature = "GetQuickSearch";
        public IList<Blog> QuickSearch ( string searchTerm, string[] searchFieldList,
            int startIndex, int endIndex, out int howManyItems, string storeID )
        {
            howManyItems = 0;

            // The field list is joined with commas into one key part; for example {"Title","Body"}
            // becomes "Title,Body". The same fields in another order therefore make a different
            // key.
            Pair result = (Pair) _dataCache.GetValue ( GetQuickSearchSignature, _cacheDependency,
                searchTerm, string.Join(",",searchFieldList), startIndex, endIndex, storeID );

            if (result == null)
            {
                result = new Pair ();
                result.First = _repository.QuickSearch ( searchTerm, searchFieldList,
                    startIndex, endIndex, out howManyItems, storeID );
                result.Second = howManyItems;

                _dataCache.SetValue ( GetQuickSearchSignature, result, searchTerm,
                    string.Join(",",searchFieldList), startIndex, endIndex, storeID );
            }
            howManyItems = ConvertUtilities.ToInt32 ( result.Second );
            return (IList<Blog>) result.First;
        }
        #endregion
    }
}
