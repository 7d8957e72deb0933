/*
 * Wraps BlogCommentRepositoryNoCache with a DataCache named for this repository. Read methods
 * first look up a key made of a method signature plus the call's arguments; on a null result they
 * query the inner repository and store what comes back. Save and Delete pass through and then
 * clear this repository's whole cache, so cached reads are dropped after any write made through
 * this class. Paged searches cache the list and the total together so the out count can be filled
 * in from the cache as well.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.Blogs;
using Torvalio.Domain.DataInterfaces;
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using Torvalio.Base.Data;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    // This repository is created once, but can be called by many different threads
    // so we can not use ThreadStatic or store state inside. 
    public class BlogCommentRepository : IBlogCommentRepository
    {

        #region Private

        /// <summary>
        /// Names this repository's cache, and ClearRepositoryCache empties that cache on every
        /// write.
        /// </summary>
        private const string RepositoryName = "BlogCommentRepository";

        /// <summary>
        /// Each signature is joined with the call's arguments to form a cache key, so different
        /// arguments get separate entries.
        /// </summary>
        const string GetOneSignature = "GetOne";
        const string GetAllByBlogIDSignature = "GetAllByBlogID";
        const string SearchBlogCommentSignature = "SearchBlogComment";
        const string GetTableSchemaSignature = "GetTableSchema";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( new string[] { "BlogComment" } ); // only listen for changes from BlogComment
        private BlogCommentRepositoryNoCache _repository = new BlogCommentRepositoryNoCache();

        #endregion

        #region Public

        public BlogCommentRepository() { }

        /// <summary>
        /// Lets a caller supply the dependency passed to each cache read in place of the default
        /// one.
        /// </summary>
        public BlogCommentRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// The write goes through first, and the cache is cleared only after it returns. If Save
        /// throws, the clear never runs.
        /// </summary>
        public BlogComment Save( BlogComment blogComment )
        {
            BlogComment newOption = _repository.Save( blogComment );
            _dataCache.ClearRepositoryCache();

            return newOption;

        }
        public void Delete( string blogCommentID )
        {
            _repository.Delete( blogCommentID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// A null from the cache means a miss. The inner repository's result is then stored under
        /// this id.
        /// </summary>
        public BlogComment GetOne( string blogCommentID )
        {
            BlogComment comment =
                (BlogComment) _dataCache.GetValue( GetOneSignature, _cacheDependency, blogCommentID );
            if ( comment == null )
            {
                comment = _repository.GetOne( blogCommentID );
                _dataCache.SetValue( GetOneSignature, comment, blogCommentID );
            }

            return comment;
        }

        public IList<BlogComment> GetAllByBlogID( string blogCommentID, string sortBy )
        {
            IList<BlogComment> comment =
                (IList<BlogComment>) _dataCache.GetValue( GetAllByBlogIDSignature, _cacheDependency, blogCommentID, sortBy );
            if ( comment == null )
            {
                comment = _repository.GetAllByBlogID( blogCommentID, sortBy );
                _dataCache.SetValue( GetAllByBlogIDSignature, comment, blogCommentID, sortBy );
            }

            return comment;
        }

        /// <summary>
        /// Takes no arguments, so a single entry covers the schema.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> items =
                (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if ( items == null )
            {
                items = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, items );
            }

            return items;
        }

        /// <summary>
        /// Caches a Pair holding the result list in First and the total count in Second, so a cache
        /// hit can still fill howManyItems. The filter and isEnabled go into the key as their
        /// ToString text.
        /// </summary>
        public IList<BlogComment> SearchBlogComment( string blogID, string sortBy, SearchFilter searchFilter, int startIndex,
            int endIndex, out int howManyItems, BoolFilter isEnabled )
        {
            howManyItems = 0;

            Pair data = (Pair) (_dataCache.GetValue( SearchBlogCommentSignature, _cacheDependency, blogID,
                 sortBy, searchFilter.ToString(), startIndex, endIndex, isEnabled.ToString() ));
            if ( data == null )
            {
                data = new Pair();
                data.First = _repository.SearchBlogComment( blogID, sortBy, searchFilter, startIndex,
                    endIndex, out howManyItems, isEnabled );
                data.Second = howManyItems;
                _dataCache.SetValue( SearchBlogCommentSignature, data, blogID, sortBy, searchFilter.ToString(), startIndex, endIndex, isEnabled.ToString() );
            }
            // On both hit and miss the count is read back from the Pair, so the two paths return
            // it the same way.
            howManyItems = ConvertUtilities.ToInt32( data.Second );
            return (IList<BlogComment>) data.First;
        }

        /// <summary>
        /// Shares the search signature with the filtered overload, but its argument list has no
        /// filter text, so its entries are keyed apart.
        /// </summary>
        public IList<BlogComment> SearchBlogComment( string blogID, string sortBy, int startIndex, int endIndex, 
            out int howManyItems, BoolFilter isEnabled )
        {
            howManyItems = 0;

            Pair data = (Pair) ( _dataCache.GetValue( SearchBlogCommentSignature, _cacheDependency, blogID, 
                sortBy, startIndex, endIndex, isEnabled.ToString() ) );
            if ( data == null )
            {
                data = new Pair();
                data.First = _repository.SearchBlogComment( blogID, sortBy, startIndex,
                    endIndex, out howManyItems, isEnabled );
                data.Second = howManyItems;
                _dataCache.SetValue( SearchBlogCommentSignature, data, blogID, sortBy, startIndex, endIndex, isEnabled.ToString() );
            }
            howManyItems = ConvertUtilities.ToInt32( data.Second );
            return (IList<BlogComment>) data.First;        
        }        

        #endregion
    }
}
