/*
 * Wraps BlogCategoryRepositoryNoCache with a DataCache so repeated reads skip the database. Each
 * read first asks the cache under a fixed signature plus the call's arguments and the dependency
 * utility. On a miss, it calls the underlying repository and stores the result under the same
 * signature and arguments. Each write is delegated first and then clears the whole repository
 * cache, so the next read of any kind reloads.
 */
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Blogs;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class BlogCategoryRepository : IBlogCategoryRepository
    {
        private const string RepositoryName = " BlogCategoryRepository";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetOneSignature = "GetOne";
        private const string GetOneByUrlNameSignature = "GetOneByUrlName";
        private const string GetBlogCategoryIDFromBlogCategoryNameSignature = "GetBlogCategoryIDFromBlogCategoryName";
        private const string GetBlogCategoryIDFromBlogCategoryURLSignature = "GetBlogCategoryIDFromBlogCategoryURL";
        private const string GetBlogCategoryNameFromBlogCategoryURLSignature = "GetBlogCategoryNameFromBlogCategoryURL";
        private const string GetAllSignature = "GetAll";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string SearchBlogCategorySignature = "SearchBlogCategory";
        /// <summary>
        /// All entries of this repository live in one DataCache under this name, which is what
        /// ClearRepositoryCache empties.
        /// </summary>
        private DataCache _blogCategoryDataCache = new DataCache( RepositoryName );
        /// <summary>
        /// The default dependency is built from the BlogCategoryLocale and BlogCategory table names
        /// and is passed to every GetValue call.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new string[] {"BlogCategoryLocale", "BlogCategory"} );
        private BlogCategoryRepositoryNoCache _repository = new BlogCategoryRepositoryNoCache();

        public BlogCategoryRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply its own dependency utility in place of the default one; the cache
        /// and the underlying repository are still the field defaults.
        /// </summary>
        public BlogCategoryRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public BlogCategory Save( BlogCategory blogcategory )
        {
            BlogCategory savedblogcategory = _repository.Save( blogcategory );
            // Clearing happens after the save returns, so a failed save leaves the cache as it
            // was.
            _blogCategoryDataCache.ClearRepositoryCache();
            return savedblogcategory;
        }

        public void Delete( string blogcategoryID )
        {
            _repository.Delete( blogcategoryID );
            _blogCategoryDataCache.ClearRepositoryCache();
        }

        public void DeleteLocales( string blogcategoryID )
        {
            _repository.DeleteLocales( blogcategoryID );
            _blogCategoryDataCache.ClearRepositoryCache();
        }

        public IList<ILocale> GetLocales( string blogcategoryID )
        {
            // Keyed by category ID alone, since the locale list covers every culture.
            IList<ILocale> localeList = (IList<ILocale>)_blogCategoryDataCache.GetValue( GetLocalesSignature, _cacheDependency, blogcategoryID );

            if (localeList == null)
            {
                localeList = _repository.GetLocales( blogcategoryID );
                _blogCategoryDataCache.SetValue( GetLocalesSignature, localeList, blogcategoryID );
            }

            return localeList;
        }

        public void DeleteAll()
        {
            _repository.DeleteAll();
            _blogCategoryDataCache.ClearRepositoryCache();
        }

        public BlogCategory GetOne( Culture culture, string blogcategoryID )
        {
            // Keyed by culture ID and category ID, so each culture keeps its own cached category.
            BlogCategory blogcategory = (BlogCategory)_blogCategoryDataCache.GetValue(
                GetOneSignature, _cacheDependency, culture.CultureID, blogcategoryID );

            if (blogcategory == null)
            {
                blogcategory = _repository.GetOne( culture, blogcategoryID );
                _blogCategoryDataCache.SetValue(
                    GetOneSignature, blogcategory, culture.CultureID, blogcategoryID );
            }

            return blogcategory;
        }

        public string GetBlogCategoryIDFromBlogCategoryName( string blogcategoryName )
        {
            string id = (string)_blogCategoryDataCache.GetValue(
                GetBlogCategoryIDFromBlogCategoryNameSignature, _cacheDependency, blogcategoryName );

            // An empty string is treated like a miss, so an ID that resolves to "" is looked up in
            // the database again on every call.
            if (id == string.Empty || id == null)
            {
                id = _repository.GetBlogCategoryIDFromBlogCategoryName( blogcategoryName );
                _blogCategoryDataCache.SetValue(
                    GetBlogCategoryIDFromBlogCategoryNameSignature, blogcategoryName );
            }
            return id;
        }

        public string GetBlogCategoryIDFromBlogCategoryURL( string blogCategoryName )
        {
            string id = (string)_blogCategoryDataCache.GetValue(
                GetBlogCategoryIDFromBlogCategoryURLSignature, _cacheDependency, blogCategoryName );

            // As with the name lookup, an empty or null cached value sends the call to the
            // database.
            if (id == string.Empty || id == null)
            {
                id = _repository.GetBlogCategoryIDFromBlogCategoryURL( blogCategoryName );
                _blogCategoryDataCache.SetValue(
                    GetBlogCategoryIDFromBlogCategoryURLSignature, blogCategoryName );
            }
            return id;
        }

        public string GetBlogCategoryNameFromBlogCategoryURL( string blogCategoryURL )
        {
            string name = (string)_blogCategoryDataCache.GetValue(
                GetBlogCategoryNameFromBlogCategoryURLSignature, _cacheDependency, blogCategoryURL );

            // An empty or null cached name sends the call to the database.
            if (name == string.Empty || name == null)
            {
                name = _repository.GetBlogCategoryNameFromBlogCategoryURL( blogCategoryURL );
                _blogCategoryDataCache.SetValue(
                    GetBlogCategoryNameFromBlogCategoryURLSignature, blogCategoryURL );
            }
            return name;
        }

        public IList<BlogCategory> GetAll( Culture culture, BoolFilter isEnabled, string sortBy )
        {
            // Keyed by culture ID, the enabled filter and the sort text, so each combination is
            // cached separately.
            IList<BlogCategory> blogcategoryList = (IList<BlogCategory>)_blogCategoryDataCache.GetValue(
                GetAllSignature, _cacheDependency, culture.CultureID, isEnabled, sortBy );

            if (blogcategoryList == null)
            {
                blogcategoryList = _repository.GetAll( culture, isEnabled, sortBy );
                _blogCategoryDataCache.SetValue( GetAllSignature, blogcategoryList, culture.CultureID, isEnabled, sortBy );
            }

            return blogcategoryList;
        }

        public IList<BlogCategory> GetAll( Culture culture, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            // The key includes startIndex and endIndex, so every page is cached as its own entry.
            Pair result = (Pair)_blogCategoryDataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID, sortBy, isEnabled, startIndex, endIndex );

            if (result == null)
            {
                // A Pair stores the page together with its total count, so a cache hit can restore
                // both.
                result = new Pair();

                result.First = _repository.GetAll( culture, sortBy, isEnabled, startIndex, endIndex, out howManyItems );
                result.Second = howManyItems;

                _blogCategoryDataCache.SetValue( GetAllSignature, result, culture.CultureID, sortBy, isEnabled, startIndex, endIndex );
            }

            // Set from the Pair on both paths; on a hit the out parameter has not yet been
            // assigned.
            howManyItems = ConvertUtilities.ToInt32( result.Second );

            return (IList<BlogCategory>)result.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Keyed on the signature alone, as the schema takes no arguments.
            IList<TableSchemaItem> schema = (IList<TableSchemaItem>)_blogCategoryDataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if (schema == null)
            {
                schema = _repository.GetTableSchema();
                _blogCategoryDataCache.SetValue( GetTableSchemaSignature, schema );
            }

            return schema;
        }

        public IList<BlogCategory> SearchBlogCategory( Culture culture, string sortBy, SearchFilter searchFilter, BoolFilter isActive, out int howManyItems )
        {
            // The search filter object is part of the key together with culture, sort text and
            // active filter.
            Pair result = (Pair)_blogCategoryDataCache.GetValue( SearchBlogCategorySignature, _cacheDependency, culture.CultureID, sortBy, searchFilter, isActive );

            if (result == null)
            {
                result = new Pair();

                // On a miss the page and total come from the underlying search and are cached as
                // one Pair.
                result.First = _repository.SearchBlogCategory( culture, sortBy, searchFilter, isActive, out howManyItems );
                result.Second = howManyItems;

                _blogCategoryDataCache.SetValue( SearchBlogCategorySignature, result, culture.CultureID, sortBy, searchFilter, isActive );
            }

            howManyItems = ConvertUtilities.ToInt32( result.Second );

            return (IList<BlogCategory>)result.First;
        }

        public void UpdateSortOrder( string[] sortedBlogCategoryIDs )
        {
            _repository.UpdateSortOrder( sortedBlogCategoryIDs );
            _blogCategoryDataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// This lookup has its own signature and keys on the URL name where GetOne keys on the
        /// category ID.
        /// </summary>
        public BlogCategory GetOneByUrlName(Culture culture, string urlName)
        {
            BlogCategory blogcategory = (BlogCategory)_blogCategoryDataCache.GetValue(
                GetOneByUrlNameSignature, _cacheDependency, culture.CultureID, urlName);

            if (blogcategory == null)
            {
                // On a miss the underlying repository resolves the URL name, and its result is
                // cached under the same culture and URL name.
                blogcategory = _repository.GetOneByUrlName(culture, urlName);
                _blogCategoryDataCache.SetValue(
                    GetOneByUrlNameSignature, blogcategory, culture.CultureID, urlName);
            }

            return blogcategory;
        }
    }
}
