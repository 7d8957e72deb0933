/*
 * Wraps CategoryRepositoryNoCache with a read-through cache. Every query first asks a DataCache
 * named "CategoryRepository" for an entry keyed by a per-query signature string plus the call's
 * arguments, and only on a null result calls the uncached repository and stores its answer. Writes
 * such as Save, Delete, sort-order changes and RefreshUrlName go straight to the uncached
 * repository and then call ClearRepositoryCache, so later reads load again from it. Paged queries
 * cache a Pair holding the page and the total count, so a hit can also fill the out parameter. The
 * cache dependency object is handed to every GetValue call, while SetValue is called without it.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    /// <summary>
    /// Implements ICategoryRepository by delegating each call to _repository; no method here reads
    /// or writes data itself.
    /// </summary>
    public class CategoryRepository : ICategoryRepository
    {
        /// <summary>
        /// RepositoryName names the DataCache instance. The signature strings below identify which
        /// query a cache entry belongs to, and each method passes its own signature together with
        /// its arguments as the key. Some signatures are shared by several overloads, which then
        /// differ only in the number and kind of key arguments.
        /// </summary>
        private const string RepositoryName = "CategoryRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetOneByUrlNameSignature = "GetOneByUrlName";
        private const string GetByParentIDSignature = "GetByParentID";
        private const string GetByParentIDAndRootIDSignature = "GetByParentIDAndRootID";
        private const string GetByRootIDSignature = "GetByRootID";
        private const string GetByRootIDLeafOnlySignature = "GetByRootIDLeafOnly";
        private const string GetByRootIDNotLeafSignature = "GetByRootIDNotLeaf";
        private const string GetByRootIDNoProductSignature = "GetByRootIDNoProduct";
        private const string GetRootCategorySignature = "GetRootCategory";
        private const string GetAllSignature = "GetAll";
        private const string GetAllWithoutRootCategorySignature = "GetAllWithoutRootCategory";
        private const string GetAllLeafCategorySignature = "GetAllLeafCategory";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetByParentUrlNameSignature = "GetByParentUrlName";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string IsLeafSignature = "IsLeaf";
        private const string IsNotLeafSignature = "IsNotLeaf";
        private const string IsUrlNameNotLeafSignature = "IsUrlNameNotLeaf";
        private const string HasCategoryInDiscountGroupSignature = "HasCategoryInDescountGroup";
        private const string SearchCategorySignature = "SearchCategory";
        private const string SearchCategoryByRootIDSignature = "SearchCategoryByRootID";
        private const string SearchRootCategorySignature = "SearchRootCategory";
        private const string GetLeafFromCategoryIDSignature = "GetLeafFromCategoryID";

        /// <summary>
        /// Turns a list into a single key argument by copying it and joining the items with commas
        /// in their given order. For example, {"12","7"} becomes "12,7" while {"7","12"} becomes
        /// "7,12", so the same IDs in another order make a different cache entry. A null list makes
        /// the List constructor throw ArgumentNullException.
        /// </summary>
        private string GenerateUniqueStringFromList( IList<string> list )
        {
            List<string> list1 = new List<string>( list );
            return string.Join( ",", list1.ToArray() );
        }

        /// <summary>
        /// Shared by every read and write in this instance; the write methods empty it through
        /// ClearRepositoryCache.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Built over the names "CategoryLocale" and "Category" and passed to every GetValue call;
        /// the second constructor replaces it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new string[] { "CategoryLocale", "Category" } );
        /// <summary>
        /// Does the actual data work; this class only decides when to call it.
        /// </summary>
        private CategoryRepositoryNoCache _repository = new CategoryRepositoryNoCache();

        public CategoryRepository()
        {
        }

        /// <summary>
        /// Field initializers run before this body, so a default CacheDependencyUtility is still
        /// built and then replaced, while _dataCache and _repository keep their defaults. A null
        /// argument is stored as is and later handed to each GetValue call.
        /// </summary>
        public CategoryRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// The cache is cleared only after the write returns. If _repository.Save throws, the clear
        /// is skipped and cached entries stay as they were.
        /// </summary>
        public Category Save( Category category )
        {
            Category result = _repository.Save( category );
            _dataCache.ClearRepositoryCache();
            return result;
        }

        /// <summary>
        /// Follows the same order as Save: the result is returned only after the cache has been
        /// cleared.
        /// </summary>
        public Category SaveWithIdentity( Category category )
        {
            Category result = _repository.SaveWithIdentity( category );
            _dataCache.ClearRepositoryCache();

            return result;
        }

        public void Delete( string categoryID )
        {
            _repository.Delete( categoryID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// The whole repository cache is cleared, not just the GetLocales entries.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Reordering changes what the sorted list queries return, so the cache is cleared once the
        /// repository call has finished.
        /// </summary>
        public void ReArrangeSortOrder( Culture culture, string parentCategoryID, string categoryID, BoolFilter isEnabled )
        {
            _repository.ReArrangeSortOrder( culture, parentCategoryID, categoryID, isEnabled );
            _dataCache.ClearRepositoryCache();
        }

        public void ReArrangeSortOrderByParentCategoryID( Culture culture, string parentCategoryID, BoolFilter isEnabled )
        {
            _repository.ReArrangeSortOrderByParentCategoryID( culture, parentCategoryID, isEnabled );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// The IDs in sortedCategoryIDs are passed to the repository in their given order, and the
        /// cache is cleared afterwards as in the other writes.
        /// </summary>
        public void UpdateSortOrder( string[] sortedCategoryIDs )
        {
            _repository.UpdateSortOrder( sortedCategoryIDs );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Not cached, so each call reaches the repository.
        /// </summary>
        public int GetCountAllWithoutRootCategory()
        {
            return _repository.GetCountAllWithoutRootCategory();
        }

        /// <summary>
        /// This is the read-through pattern all list queries use. The method looks up the key
        /// (signature, culture ID, parent ID, sortBy, isEnabled) and treats a null result as a
        /// miss. On a miss it asks the repository and stores the list under the same arguments. An
        /// empty list returned by the repository is not null, so once it is cached, later calls
        /// count it as a hit.
        /// </summary>
        public IList<Category> GetByParentID( Culture culture, string parentCategoryID, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue( GetByParentIDSignature, _cacheDependency, culture.CultureID, parentCategoryID, sortBy, isEnabled );

            if ( list == null )
            {
                list = _repository.GetByParentID( culture, parentCategoryID, sortBy, isEnabled );
                _dataCache.SetValue( GetByParentIDSignature, list, culture.CultureID, parentCategoryID, sortBy, isEnabled );
            }

            return list;
        }

        /// <summary>
        /// The key adds rootID between the parent ID and sortBy. GetValue and SetValue must receive
        /// the same arguments in the same order, or stored entries would never be found.
        /// </summary>
        public IList<Category> GetByParentIDAndRootID( Culture culture, string parentCategoryID, string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue( GetByParentIDAndRootIDSignature, _cacheDependency, culture.CultureID, parentCategoryID, rootID, sortBy, isEnabled );

            if ( list == null )
            {
                list = _repository.GetByParentIDAndRootID( culture, parentCategoryID, rootID, sortBy, isEnabled );
                _dataCache.SetValue( GetByParentIDAndRootIDSignature, list, culture.CultureID, parentCategoryID, rootID, sortBy, isEnabled );
            }

            return list;
        }

        /// <summary>
        /// Shares GetByParentIDSignature with the unpaged overload; the extra startIndex and
        /// endIndex arguments set its entries apart. The Pair keeps the page in First and the total
        /// count in Second. For example, if the repository reports 35 matches, Second holds 35, and
        /// a later hit sets howManyItems to 35 without calling the repository.
        /// </summary>
        public IList<Category> GetByParentID( Culture culture, string parentCategoryID, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            Pair pair = (Pair)_dataCache.GetValue( GetByParentIDSignature, _cacheDependency, culture.CultureID, parentCategoryID, sortBy, isEnabled, startIndex, endIndex );

            if ( pair == null )
            {
                pair = new Pair();
                pair.First = _repository.GetByParentID( culture, parentCategoryID, sortBy, isEnabled, startIndex, endIndex, out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( GetByParentIDSignature, pair, culture.CultureID, parentCategoryID, sortBy, isEnabled, startIndex, endIndex );
            }

            // On a miss, howManyItems was already set by the repository call, and reading Second
            // gives the same number. On a hit, this is the only assignment to the out parameter
            // before returning.
            howManyItems = pair.Second.ToInt32();

            return ( IList<Category> ) pair.First;
        }

        /// <summary>
        /// Uses the same key shape as GetByParentID, with rootID in place of the parent ID.
        /// </summary>
        public IList<Category> GetByRootID( Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue( GetByRootIDSignature, _cacheDependency, culture.CultureID, rootID, sortBy, isEnabled );

            if ( list == null )
            {
                list = _repository.GetByRootID( culture, rootID, sortBy, isEnabled );
                _dataCache.SetValue( GetByRootIDSignature, list, culture.CultureID, rootID, sortBy, isEnabled );
            }

            return list;
        }

        /// <summary>
        /// The leaf-only, not-leaf and no-product variants each use their own signature, so their
        /// entries stay separate from GetByRootID even when the arguments are identical.
        /// </summary>
        public IList<Category> GetByRootIDLeafOnly( Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue(GetByRootIDLeafOnlySignature, _cacheDependency, culture.CultureID, rootID, sortBy, isEnabled);

            if (list == null)
            {
                list = _repository.GetByRootIDLeafOnly( culture, rootID, sortBy, isEnabled );
                _dataCache.SetValue(GetByRootIDLeafOnlySignature, list, culture.CultureID, rootID, sortBy, isEnabled );
            }

            return list;
        }

        /// <summary>
        /// Cached as a separate entry per culture, root, sort order and filter.
        /// </summary>
        public IList<Category> GetByRootIDNotLeaf( Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue( GetByRootIDNotLeafSignature, _cacheDependency, culture.CultureID, rootID, sortBy, isEnabled );

            if ( list == null )
            {
                list = _repository.GetByRootIDNotLeaf( culture, rootID, sortBy, isEnabled );
                _dataCache.SetValue( GetByRootIDNotLeafSignature, list, culture.CultureID, rootID, sortBy, isEnabled );
            }

            return list;
        }

        /// <summary>
        /// Stored under GetByRootIDNoProductSignature with the same four key arguments as the two
        /// previous queries.
        /// </summary>
        public IList<Category> GetByRootIDNoProduct( Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue(GetByRootIDNoProductSignature, _cacheDependency, culture.CultureID, rootID, sortBy, isEnabled);

            if (list == null)
            {
                list = _repository.GetByRootIDNoProduct( culture, rootID, sortBy, isEnabled );
                _dataCache.SetValue(GetByRootIDNoProductSignature, list, culture.CultureID, rootID, sortBy, isEnabled );
            }

            return list;
        }


        /// <summary>
        /// Paged counterpart of GetByRootID. It shares that method's signature and is distinguished
        /// by the page bounds in the key.
        /// </summary>
        public IList<Category> GetByRootID( Culture culture, string rootID, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            Pair pair = ( Pair )_dataCache.GetValue( GetByRootIDSignature, _cacheDependency, culture.CultureID, rootID, sortBy, isEnabled, startIndex, endIndex );

            if ( pair == null )
            {
                pair = new Pair();
                pair.First = _repository.GetByRootID( culture, rootID, sortBy, isEnabled, startIndex, endIndex, out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( GetByRootIDSignature, pair, culture.CultureID, rootID, sortBy, isEnabled, startIndex, endIndex );
            }

            howManyItems = pair.Second.ToInt32();

            return (IList<Category>) pair.First;
        }

        /// <summary>
        /// Root categories need no ID in the key; culture, sortBy and isEnabled make up the whole
        /// key.
        /// </summary>
        public IList<Category> GetRootCategory( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = ( IList<Category> ) _dataCache.GetValue( GetRootCategorySignature, _cacheDependency, culture.CultureID, sortBy, isEnabled );
            
            if ( list == null )
            {
                list = _repository.GetRootCategory( culture, sortBy, isEnabled );
                _dataCache.SetValue( GetRootCategorySignature, list, culture.CultureID, sortBy, isEnabled );
            }
            
            return list;
        }

        /// <summary>
        /// A list cannot go into the key directly, so it is flattened through
        /// GenerateUniqueStringFromList. No culture is part of this key because the method takes
        /// none. The repository still receives the original list, not the joined string.
        /// </summary>
        public IList<string> GetLeafFromCategoryID( string parentCategoryID, IList<string> list )
        {
            string stringinList = GenerateUniqueStringFromList( list );
            IList<string> returnList = (IList<string>)_dataCache.GetValue(GetLeafFromCategoryIDSignature, _cacheDependency, parentCategoryID,
                                                                            stringinList);

            if (returnList == null)
            {
                returnList = _repository.GetLeafFromCategoryID(parentCategoryID, list);
                _dataCache.SetValue( GetLeafFromCategoryIDSignature, returnList, parentCategoryID, stringinList);
            }

            return returnList;
        }
        /// <summary>
        /// Paged root query. The page and the count both come from one cache entry, as in the other
        /// paged methods.
        /// </summary>
        public IList<Category> GetRootCategory( Culture culture, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            Pair pair = ( Pair )_dataCache.GetValue( GetRootCategorySignature, _cacheDependency, culture.CultureID, sortBy, isEnabled, startIndex, endIndex );

            if ( pair == null )
            {
                pair = new Pair();
                pair.First = _repository.GetRootCategory( culture, sortBy, isEnabled, startIndex, endIndex, out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( GetRootCategorySignature, pair, culture.CultureID, sortBy, isEnabled, startIndex, endIndex );
            }

            howManyItems = pair.Second.ToInt32();

            return ( List<Category> )pair.First;
        }

        /// <summary>
        /// Keyed by the parent's URL name instead of its ID, under a signature of its own.
        /// </summary>
        public IList<Category> GetByParentUrlName(Culture culture, string parentCategoryName, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems)
        {
            Pair pair = (Pair)_dataCache.GetValue(GetByParentUrlNameSignature, _cacheDependency, culture.CultureID, parentCategoryName, sortBy, isEnabled, startIndex, endIndex);

            if (pair == null)
            {
                pair = new Pair();
                pair.First = _repository.GetByParentUrlName(culture, parentCategoryName, sortBy, isEnabled, startIndex, endIndex, out howManyItems);
                pair.Second = howManyItems;
                _dataCache.SetValue(GetByParentUrlNameSignature, pair, culture.CultureID, parentCategoryName, sortBy, isEnabled, startIndex, endIndex);
            }

            howManyItems = pair.Second.ToInt32();

            return (IList<Category>)pair.First;
        }

        /// <summary>
        /// If the repository returns null for an unknown ID, the next call treats that as a miss
        /// again. Lookups of missing categories therefore reach the repository every time.
        /// </summary>
        public Category GetOne( Culture culture, string categoryID )
        {
            Category category = ( Category )_dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, categoryID );

            if ( category == null )
            {
                category = _repository.GetOne( culture, categoryID );
                _dataCache.SetValue( GetOneSignature, category, culture.CultureID, categoryID );
            }

            return category;
        }

        /// <summary>
        /// Uses its own signature, keyed by culture and URL name.
        /// </summary>
        public Category GetOneByUrlName( Culture culture, string urlName )
        {
            Category category = (Category)_dataCache.GetValue( GetOneByUrlNameSignature, _cacheDependency, culture.CultureID, urlName );

            if ( category == null )
            {
                category = _repository.GetOneByUrlName( culture, urlName );
                _dataCache.SetValue( GetOneByUrlNameSignature, category, culture.CultureID, urlName );
            }

            return category;
        }

        /// <summary>
        /// GetAll has three overloads that share one signature; this one keys on culture and sortBy
        /// only.
        /// </summary>
        public IList<Category> GetAll( Culture culture, string sortBy )
        {
            IList<Category> list = ( IList<Category> ) _dataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID, sortBy );
            if ( list == null )
            {
                list = _repository.GetAll( culture, sortBy );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID, sortBy );
            }

            return list;
        }

        public IList<Category> GetAllLeafCategory( Culture culture, string sortBy )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue(GetAllLeafCategorySignature, _cacheDependency, culture.CultureID, sortBy);
            if (list == null)
            {
                list = _repository.GetAllLeafCategory( culture, sortBy );
                _dataCache.SetValue(GetAllLeafCategorySignature, list, culture.CultureID, sortBy );
            }

            return list;
        }

        /// <summary>
        /// Here isEnabled goes into the key as a string, whereas the other methods pass the
        /// BoolFilter itself. It adds a third key argument compared with the two-argument GetAll.
        /// </summary>
        public IList<Category> GetAll( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            IList<Category> list = ( IList<Category> ) _dataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID, sortBy, isEnabled.ToString() );
            if ( list == null )
            {
                list = _repository.GetAll( culture, sortBy, isEnabled );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID, sortBy, isEnabled.ToString() );
            }

            return list;
        }

        /// <summary>
        /// Paged GetAll without a BoolFilter; the key is culture, sortBy and the two page bounds.
        /// </summary>
        public IList<Category> GetAll( Culture culture, string sortBy, int startIndex, int endIndex, out int howManyItems )
        {
            Pair pair = ( Pair )_dataCache.GetValue( GetAllSignature, _cacheDependency, culture.CultureID, sortBy, startIndex, endIndex );
            if ( pair == null )
            {
                pair = new Pair();
                pair.First = _repository.GetAll( culture, sortBy, startIndex, endIndex, out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( GetAllSignature, pair, culture.CultureID, sortBy, startIndex, endIndex );
            }

            howManyItems = pair.Second.ToInt32();

            return ( IList<Category> ) pair.First;
        }

        /// <summary>
        /// Keyed like the two-argument GetAll but under its own signature, so the two result sets
        /// are cached apart.
        /// </summary>
        public IList<Category> GetAllWithoutRootCategory( Culture culture, string sortBy )
        {
            IList<Category> list = ( IList<Category> ) _dataCache.GetValue( GetAllWithoutRootCategorySignature, _cacheDependency, culture.CultureID, sortBy );
            if ( list == null )
            {
                list = _repository.GetAllWithoutRootCategory( culture, sortBy );
                _dataCache.SetValue( GetAllWithoutRootCategorySignature, list, culture.CultureID, sortBy );
            }

            return list;
        }

        /// <summary>
        /// Locales are keyed by category ID alone, with no culture, so one entry holds the list
        /// returned for that category.
        /// </summary>
        public IList<ILocale> GetLocales( string categoryID )
        {
            IList<ILocale> list = ( IList<ILocale> ) _dataCache.GetValue( GetLocalesSignature, _cacheDependency, categoryID );
            if ( list == null )
            {
                list = _repository.GetLocales( categoryID );
                _dataCache.SetValue( GetLocalesSignature, list, categoryID );
            }

            return list;
        }

        /// <summary>
        /// No arguments besides the signature, so a single entry serves every caller of this
        /// DataCache until the next write clears it.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> list = ( IList<TableSchemaItem> )_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if ( list == null )
            {
                list = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, list );
            }

            return list;
        }

        /// <summary>
        /// The bool is stored boxed, and since only null means a miss, false results are cached
        /// just like true ones. This method unboxes with a direct cast, while the checks below
        /// convert through ToBoolean.
        /// </summary>
        public bool IsLeaf( string categoryID )
        {
            object boolObject = _dataCache.GetValue( IsLeafSignature, _cacheDependency, categoryID );
            if ( boolObject == null )
            {
                boolObject = _repository.IsLeaf( categoryID );
                _dataCache.SetValue( IsLeafSignature, boolObject, categoryID );
            }

            return ( bool )boolObject;
        }

        /// <summary>
        /// Keyed by the parent category ID under IsNotLeafSignature, separate from the IsLeaf
        /// entries for the same ID.
        /// </summary>
        public bool IsCategoryIDNotLeaf( string parentCategoryID )
        {
            object boolObject = _dataCache.GetValue( IsNotLeafSignature, _cacheDependency, parentCategoryID );
            if ( boolObject == null )
            {
                boolObject = _repository.IsCategoryIDNotLeaf( parentCategoryID );
                _dataCache.SetValue( IsNotLeafSignature, boolObject, parentCategoryID );
            }

            return boolObject.ToBoolean();
        }

        /// <summary>
        /// The key is the URL name, so RefreshUrlName must clear these entries for a renamed
        /// category to be found under its new name.
        /// </summary>
        public bool IsUrlNameNotLeaf( string parentCategoryUrlName )
        {
            object boolObject = _dataCache.GetValue( IsUrlNameNotLeafSignature, _cacheDependency, parentCategoryUrlName );
            if ( boolObject == null )
            {
                boolObject = _repository.IsUrlNameNotLeaf( parentCategoryUrlName );
                _dataCache.SetValue( IsUrlNameNotLeafSignature, boolObject, parentCategoryUrlName );
            }

            return boolObject.ToBoolean();
        }

        /// <summary>
        /// The cache is cleared after renaming because GetOneByUrlName and IsUrlNameNotLeaf entries
        /// are keyed by URL name and would otherwise still answer for the old one.
        /// </summary>
        public void RefreshUrlName( string categoryID, string name )
        {
            _repository.RefreshUrlName( categoryID, name );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Keyed by discount group ID only; the boxed answer stays cached until the next write
        /// clears the cache.
        /// </summary>
        public bool HasCategoryInDiscountGroup( string discountgroupID )
        {
            object boolObject = _dataCache.GetValue( HasCategoryInDiscountGroupSignature, _cacheDependency, discountgroupID );
            if ( boolObject == null )
            {
                boolObject = _repository.HasCategoryInDiscountGroup( discountgroupID );
                _dataCache.SetValue( HasCategoryInDiscountGroupSignature, boolObject, discountgroupID );
            }

            return boolObject.ToBoolean();
        }

        /// <summary>
        /// searchFilter enters the key through ToString, so two filters with the same string form
        /// share one entry. The repository itself receives the SearchFilter object.
        /// </summary>
        public IList<Category> SearchCategory( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            IList<Category> list = ( IList<Category> )_dataCache.GetValue( SearchCategorySignature, _cacheDependency, culture.CultureID, sortBy, searchFilter.ToString() );

            if ( list == null )
            {
                list = _repository.SearchCategory( culture, sortBy, searchFilter );
                _dataCache.SetValue( SearchCategorySignature, list, culture.CultureID, sortBy, searchFilter.ToString() );
            }

            return list;
        }

        /// <summary>
        /// rootID comes last in the key, after the filter string, in both the lookup and the store.
        /// </summary>
        public IList<Category> SearchCategoryByRootID( Culture culture, string sortBy, SearchFilter searchFilter, string rootID )
        {
            IList<Category> list = ( IList<Category> )_dataCache.GetValue( SearchCategoryByRootIDSignature, _cacheDependency, culture.CultureID, sortBy, searchFilter.ToString(), rootID );

            if ( list == null )
            {
                list = _repository.SearchCategoryByRootID( culture, sortBy, searchFilter, rootID );
                _dataCache.SetValue( SearchCategoryByRootIDSignature, list, culture.CultureID, sortBy, searchFilter.ToString(), rootID );
            }

            return list;
        }

        /// <summary>
        /// Same key shape as SearchCategory but under its own signature, so root-only results are
        /// cached apart from the general search.
        /// </summary>
        public IList<Category> SearchRootCategory( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            IList<Category> list = (IList<Category>)_dataCache.GetValue( SearchRootCategorySignature, _cacheDependency, culture.CultureID, sortBy, searchFilter.ToString() );

            if ( list == null )
            {
                list = _repository.SearchRootCategory(culture, sortBy, searchFilter);
                _dataCache.SetValue( SearchRootCategorySignature, list, culture.CultureID, sortBy, searchFilter.ToString() );
            }

            return list;
        }
    }
}
