/*
 * Puts a read-through cache in front of DepartmentRepositoryNoCache, which does the actual
 * department queries and writes. Each read first asks a DataCache named after this repository for
 * an entry. That entry is identified by a signature constant plus the call's arguments. On a miss,
 * the read calls the uncached repository and stores the result under the same key. Writes go
 * straight to the uncached repository and then clear this repository's cache, so later reads load
 * fresh data. Paged reads keep a page and its total count together in a System.Web.UI.Pair, so a
 * cache hit can still fill the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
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
    /// Implements IDepartmentRepository by delegation. Every public member forwards to _repository,
    /// and the only extra work is the cache lookup, store or clear around that call.
    /// </summary>
    public class DepartmentRepository : IDepartmentRepository
    {
        /// <summary>
        /// Passed to the DataCache constructor as its repository name.
        /// </summary>
        private const string RepositoryName = "DepartmentRepository";
        /// <summary>
        /// Each signature constant is the first key part of one query's cache entries. Two queries
        /// with the same text would read each other's entries unless their remaining key parts
        /// differ, which is how the overloads sharing the GetByParentID, GetByRootID,
        /// GetRootDepartment and GetAll signatures stay apart.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string GetOneByUrlNameSignature = "GetOneByUrlName";
        private const string GetByParentIDSignature = "GetByParentID";
        private const string GetByParentIDAndRootIDSignature = "GetByParentIDAndRootID";
        private const string GetByRootIDSignature = "GetByRootID";
        private const string GetByRootIDLeafOnlySignature = "GetByRootIDLeafOnly";
        private const string GetByRootIDNotLeafSignature = "GetByRootIDNotLeaf";
        private const string GetByRootIDNoProductSignature = "GetByRootIDNoProduct";
        private const string GetRootDepartmentSignature = "GetRootDepartment";
        private const string GetAllSignature = "GetAll";
        private const string GetAllWithoutRootDepartmentSignature = "GetAllWithoutRootDepartment";
        private const string GetAllLeafDepartmentSignature = "GetAllLeafDepartment";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetByParentUrlNameSignature = "GetByParentUrlName";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string IsLeafSignature = "IsLeaf";
        private const string IsNotLeafSignature = "IsNotLeaf";
        private const string IsUrlNameNotLeafSignature = "IsUrlNameNotLeaf";
        /// <summary>
        /// The text is used only as a cache key part in this class, so editing it just renames the
        /// entries it labels.
        /// </summary>
        private const string HasDepartmentInDiscountGroupSignature = "HasDepartmentInDescountGroup";
        private const string SearchDepartmentSignature = "SearchDepartment";
        private const string SearchDepartmentByRootIDSignature = "SearchDepartmentByRootID";
        private const string SearchRootDepartmentSignature = "SerachRootDepartment";
        private const string GetLeafFromDepartmentIDSignature = "GetLeafFromDepartmentID";

        /// <summary>
        /// One cache per repository instance, created from RepositoryName. Every read and every
        /// clear on this instance goes through it.
        /// </summary>
        DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Dependency built on the Department and DepartmentLocale names and handed to every
        /// GetValue call. The second constructor replaces it.
        /// </summary>
        ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(
            new string[] { "DepartmentLocale", "Department" } );

        /// <summary>
        /// Uncached repository that does the real data work. It is created here and never exposed,
        /// so callers reach data only through this class's cache handling.
        /// </summary>
        private DepartmentRepositoryNoCache _repository = new DepartmentRepositoryNoCache();

        /// <summary>
        /// Keeps the default dependency built by the field initializer.
        /// </summary>
        public DepartmentRepository()
        {
        }

        public DepartmentRepository( ICacheDependencyUtility cacheDependency )
        {
            // Field initializers run before this body, so the default CacheDependencyUtility is
            // built first and then replaced. The argument is stored as given and passed to every
            // later GetValue.
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// Saves through the uncached repository, then clears the whole repository cache rather
        /// than single keys, since any list, leaf flag or lookup may now be stale. If the save
        /// throws, the clear does not run.
        /// </summary>
        public Department Save( Department department )
        {
            Department savedDepartment = _repository.Save( department );

            _dataCache.ClearRepositoryCache();

            return savedDepartment;
        }

        /// <summary>
        /// Same order as Save, using the uncached SaveWithIdentity. The cache is cleared only after
        /// the returned department is in hand.
        /// </summary>
        public Department SaveWithIdentity( Department department )
        {
            Department savedDepartment = _repository.SaveWithIdentity( department );

            _dataCache.ClearRepositoryCache();

            return savedDepartment;
        }

        /// <summary>
        /// Deleting one department drops every cached query, including entries unrelated to it.
        /// </summary>
        public void Delete( string departmentID )
        {
            _repository.Delete( departmentID );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Removes one culture's locales in the store, then clears everything, because any
        /// culture-keyed list may have held them.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// A sort order change can reorder any sorted list, so all entries are dropped after the
        /// uncached call returns.
        /// </summary>
        public void ReArrangeSortOrder( Culture culture, string parentDepartmentID, string departmentID, BoolFilter isEnabled )
        {
            _repository.ReArrangeSortOrder( culture, parentDepartmentID, departmentID, isEnabled );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Same pattern as ReArrangeSortOrder, working on a whole parent's children.
        /// </summary>
        public void ReArrangeSortOrderByParentDepartmentID( Culture culture, string parentDepartmentID, BoolFilter isEnabled )
        {
            _repository.ReArrangeSortOrderByParentDepartmentID( culture, parentDepartmentID, isEnabled );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// The ID array is passed unchanged, and the cache is cleared only once the update has
        /// returned.
        /// </summary>
        public void UpdateSortOrder( string[] sortedDepartmentIDs )
        {
            _repository.UpdateSortOrder( sortedDepartmentIDs );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Not cached: each call reaches the uncached repository, so this count never lags behind a
        /// write.
        /// </summary>
        public int GetCountAllWithoutRootDepartment()
        {
            return _repository.GetCountAllWithoutRootDepartment();
        }

        /// <summary>
        /// This is the read-through pattern every cached getter follows. It calls GetValue with the
        /// signature and arguments, queries _repository on null, then calls SetValue with the
        /// identical argument list so the next call hits. For example, culture en, parent 10, sort
        /// Name and isEnabled True both read and write the key built from those four values. A null
        /// culture throws at culture.CultureID before any cache access.
        /// </summary>
        public IList<Department> GetByParentID( Culture culture,
            string parentDepartmentID, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetByParentIDSignature,
                _cacheDependency,
                culture.CultureID, parentDepartmentID, sortBy, isEnabled );

            // A null from GetValue counts as a miss. A query that itself yields null therefore
            // cannot be told apart from an absent entry here.
            if (cache == null)
            {
                cache = _repository.GetByParentID( culture,
                    parentDepartmentID, sortBy, isEnabled );

                // These key arguments must match the GetValue call exactly. If a parameter were
                // added to one call but not the other, entries would be stored under keys that are
                // never read.
                _dataCache.SetValue(
                GetByParentIDSignature,
                    cache,
                    culture.CultureID, parentDepartmentID, sortBy, isEnabled );
            }

            return cache;
        }

        /// <summary>
        /// rootID sits in the key after the parent ID, so the same parent under two roots gets two
        /// entries.
        /// </summary>
        public IList<Department> GetByParentIDAndRootID( Culture culture,
            string parentDepartmentID, string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetByParentIDAndRootIDSignature,
                _cacheDependency, 
                culture.CultureID, parentDepartmentID, rootID, sortBy, isEnabled );

            if (cache == null)
            {
                cache = _repository.GetByParentIDAndRootID( culture,
                    parentDepartmentID, rootID, sortBy, isEnabled );

                _dataCache.SetValue(
                GetByParentIDAndRootIDSignature, 
                    cache,
                    culture.CultureID, parentDepartmentID, rootID, sortBy, isEnabled );
            }

            return cache;
        }

        /// <summary>
        /// Paged overload sharing GetByParentIDSignature with the unpaged one. The extra startIndex
        /// and endIndex key parts keep their entries apart, and each page is its own entry. For
        /// example, pages 0 to 9 and 10 to 19 are fetched and cached separately.
        /// </summary>
        public IList<Department> GetByParentID( Culture culture,
            string parentDepartmentID, string sortBy, BoolFilter isEnabled,
            int startIndex, int endIndex, out int howManyItems )
        {
            // The entry is a Pair. First holds the page's list and Second holds the total count
            // reported by the uncached query.
            Pair cache = (Pair) _dataCache.GetValue(
                GetByParentIDSignature,
                _cacheDependency,
                culture.CultureID, parentDepartmentID, sortBy, isEnabled,
                startIndex, endIndex );

            if ( cache == null )
            {
                // On a miss, the uncached call sets howManyItems, and that value is copied into
                // Second before storing.
                cache = new Pair();
                cache.First = _repository.GetByParentID( culture,
                    parentDepartmentID, sortBy, isEnabled, startIndex, endIndex, out howManyItems );
                cache.Second = howManyItems;

                _dataCache.SetValue(
                    GetByParentIDSignature, 
                    cache,
                    culture.CultureID, parentDepartmentID, sortBy, isEnabled,
                    startIndex, endIndex );
            }
            // Runs on both hit and miss, and on a hit it is the only assignment of the out
            // parameter. The stored count is read back through ConvertUtilities.ToInt32, so a
            // stored 37 yields howManyItems 37.
            howManyItems = ConvertUtilities.ToInt32( cache.Second );
            return (IList<Department>) cache.First;
        }

        /// <summary>
        /// Keyed by culture, root ID, sort and filter, following the lookup-then-store steps of
        /// GetByParentID.
        /// </summary>
        public IList<Department> GetByRootID( Culture culture,
            string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetByRootIDSignature,
                _cacheDependency, 
                culture.CultureID, rootID, sortBy, isEnabled );

            if (cache == null)
            {
                cache = _repository.GetByRootID( culture, rootID, sortBy, isEnabled );

                _dataCache.SetValue(
                    GetByRootIDSignature, 
                    cache,
                    culture.CultureID, rootID, sortBy, isEnabled );
            }

            return cache;
        }

        /// <summary>
        /// Has its own signature, so leaf-only results never share an entry with GetByRootID for
        /// the same arguments.
        /// </summary>
        public IList<Department> GetByRootIDLeafOnly( Culture culture,
            string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetByRootIDLeafOnlySignature,
                _cacheDependency,
                culture.CultureID, rootID, sortBy, isEnabled );

            if (cache == null)
            {
                cache = _repository.GetByRootIDLeafOnly( culture, rootID, sortBy, isEnabled );

                _dataCache.SetValue(
                    GetByRootIDLeafOnlySignature,
                    cache,
                    culture.CultureID, rootID, sortBy, isEnabled );
            }

            return cache;
        }

        /// <summary>
        /// Separate signature again, so not-leaf results for a root are cached apart from the
        /// leaf-only and full lists.
        /// </summary>
        public IList<Department> GetByRootIDNotLeaf( Culture culture,
            string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetByRootIDNotLeafSignature,
                _cacheDependency,
                culture.CultureID, rootID, sortBy, isEnabled );

            if (cache == null)
            {
                cache = _repository.GetByRootIDNotLeaf( culture, rootID, sortBy, isEnabled );

                _dataCache.SetValue(
                    GetByRootIDNotLeafSignature,
                    cache,
                    culture.CultureID, rootID, sortBy, isEnabled );
            }

            return cache;
        }

        /// <summary>
        /// Same key shape as the other root queries, kept apart only by
        /// GetByRootIDNoProductSignature.
        /// </summary>
        public IList<Department> GetByRootIDNoProduct( Culture culture,
            string rootID, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetByRootIDNoProductSignature,
                _cacheDependency,
                culture.CultureID, rootID, sortBy, isEnabled );

            if (cache == null)
            {
                cache = _repository.GetByRootIDNoProduct( culture, rootID, sortBy, isEnabled );

                _dataCache.SetValue(
                    GetByRootIDNoProductSignature,
                    cache,
                    culture.CultureID, rootID, sortBy, isEnabled );
            }

            return cache;
        }

        /// <summary>
        /// Paged root query, stored as a Pair like the paged parent query, with startIndex and
        /// endIndex as extra key parts.
        /// </summary>
        public IList<Department> GetByRootID( Culture culture,
            string rootID, string sortBy, BoolFilter isEnabled,
            int startIndex, int endIndex, out int howManyItems )
        {
            Pair cache = (Pair) _dataCache.GetValue(
                GetByRootIDSignature,
                _cacheDependency,
                culture.CultureID, rootID, sortBy, isEnabled,
                startIndex, endIndex );

            if ( cache == null )
            {
                cache = new Pair();
                cache.First = _repository.GetByRootID( culture, rootID, sortBy, isEnabled,
                    startIndex, endIndex, out howManyItems );
                cache.Second = howManyItems;

                _dataCache.SetValue(
                    GetByRootIDSignature, 
                    cache,
                    culture.CultureID, rootID, sortBy, isEnabled,
                    startIndex, endIndex );
            }
            howManyItems = ConvertUtilities.ToInt32( cache.Second );
            return (IList<Department>) cache.First;
        }

        /// <summary>
        /// With no parent or root ID, the key is just culture, sort and filter.
        /// </summary>
        public IList<Department> GetRootDepartment( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetRootDepartmentSignature,
                _cacheDependency,
                culture.CultureID, sortBy, isEnabled );

            if (cache == null)
            {
                cache = _repository.GetRootDepartment( culture, sortBy, isEnabled );

                _dataCache.SetValue(
                GetRootDepartmentSignature, 
                    cache,
                    culture.CultureID, sortBy, isEnabled );
            }

            return cache;
        }

        /// <summary>
        /// Paged form of GetRootDepartment. Its five key parts keep it apart from the three-part
        /// unpaged entries.
        /// </summary>
        public IList<Department> GetRootDepartment( Culture culture, string sortBy, BoolFilter isEnabled,
            int startIndex, int endIndex, out int howManyItems )
        {
            Pair cache = (Pair) _dataCache.GetValue(
                GetRootDepartmentSignature,
                _cacheDependency,
                culture.CultureID, sortBy, isEnabled,
                startIndex, endIndex );

            if ( cache == null )
            {
                cache = new Pair();
                cache.First = _repository.GetRootDepartment( culture, sortBy, isEnabled,
                    startIndex, endIndex, out howManyItems );
                cache.Second = howManyItems;

                _dataCache.SetValue(
                    GetRootDepartmentSignature, 
                    cache,
                    culture.CultureID, sortBy, isEnabled,
                    startIndex, endIndex );
            }
            howManyItems = ConvertUtilities.ToInt32( cache.Second );
            // This cast needs the stored First to be a List<Department>, a narrower type than the
            // IList<Department> the other paged getters cast to.
            return (List<Department>) cache.First;
        }

        /// <summary>
        /// Keyed by the parent's URL name rather than its ID, under its own signature. Lookups by
        /// name and by ID therefore never share entries, even for the same parent.
        /// </summary>
        public IList<Department> GetByParentUrlName( Culture culture,
            string parentDepartmentName, string sortBy, BoolFilter isEnabled,
            int startIndex, int endIndex, out int howManyItems )
        {
            Pair cache = (Pair) _dataCache.GetValue(
                GetByParentUrlNameSignature,
                _cacheDependency, 
                culture.CultureID, parentDepartmentName, sortBy, isEnabled,
                startIndex, endIndex );

            if ( cache == null )
            {
                cache = new Pair();
                cache.First = _repository.GetByParentUrlName( culture, parentDepartmentName, sortBy, isEnabled,
                    startIndex, endIndex, out howManyItems );
                cache.Second = howManyItems;

                _dataCache.SetValue(
                GetByParentUrlNameSignature, 
                    cache,
                    culture.CultureID, parentDepartmentName, sortBy, isEnabled,
                    startIndex, endIndex );
            }
            howManyItems = ConvertUtilities.ToInt32( cache.Second );
            return (IList<Department>) cache.First;
        }

        /// <summary>
        /// Single-department lookup keyed by culture and ID. A cached department stays until
        /// ClearRepositoryCache runs or the cache itself drops it.
        /// </summary>
        public Department GetOne( Culture culture, string departmentID )
        {
            Department cache = (Department) _dataCache.GetValue(
                GetOneSignature,
                _cacheDependency,
                culture.CultureID, departmentID );

            if (cache == null)
            {
                cache = _repository.GetOne( culture, departmentID );

                _dataCache.SetValue(
                GetOneSignature, 
                    cache,
                    culture.CultureID, departmentID );
            }

            return cache;
        }

        public Department GetOneByUrlName( Culture culture, string urlName )
        {
            // Keyed by culture and URL name, under its own signature.
            Department cache = (Department) _dataCache.GetValue(
                GetOneByUrlNameSignature,
                _cacheDependency,
                culture.CultureID, urlName );

            if (cache == null)
            {
                // Whatever the uncached lookup returns for this URL name is what gets stored and
                // returned.
                cache = _repository.GetOneByUrlName( culture, urlName );

                _dataCache.SetValue(
                GetOneByUrlNameSignature, 
                    cache,
                    culture.CultureID, urlName );
            }

            return cache;
        }

        /// <summary>
        /// Unfiltered GetAll, whose key has two parts: culture and sort.
        /// </summary>
        public IList<Department> GetAll( Culture culture, string sortBy )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetAllSignature,
                _cacheDependency,
                culture.CultureID, sortBy );

            if (cache == null)
            {
                cache = _repository.GetAll( culture, sortBy );

                _dataCache.SetValue(
                GetAllSignature, 
                    cache,
                    culture.CultureID, sortBy );
            }

            return cache;
        }

        public IList<Department> GetAllLeafDepartment( Culture culture, string sortBy )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetAllLeafDepartmentSignature,
                _cacheDependency,
                culture.CultureID, sortBy );

            if (cache == null)
            {
                cache = _repository.GetAllLeafDepartment( culture, sortBy );

                _dataCache.SetValue(
                GetAllLeafDepartmentSignature, 
                    cache,
                    culture.CultureID, sortBy );
            }

            return cache;
        }

        /// <summary>
        /// isEnabled enters the key as its ToString text here, while the other filtered getters
        /// pass the value itself. Having three parts keeps this entry apart from the two-part
        /// unfiltered GetAll.
        /// </summary>
        public IList<Department> GetAll( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetAllSignature,
                _cacheDependency,
                culture.CultureID, sortBy, isEnabled.ToString() );

            if (cache == null)
            {
                cache = _repository.GetAll( culture, sortBy, isEnabled );

                _dataCache.SetValue(
                GetAllSignature, 
                    cache,
                    culture.CultureID, sortBy, isEnabled.ToString() );
            }

            return cache;
        }

        /// <summary>
        /// Paged GetAll. Its four key parts (culture, sort, startIndex, endIndex) separate it from
        /// both other GetAll overloads.
        /// </summary>
        public IList<Department> GetAll( Culture culture, string sortBy, int startIndex, int endIndex, out int howManyItems )
        {
            Pair cache = (Pair) _dataCache.GetValue(
                GetAllSignature,
                _cacheDependency,
                culture.CultureID, sortBy,
                startIndex, endIndex );

            if (cache == null)
            {
                cache = new Pair();
                cache.First = _repository.GetAll( culture, sortBy,
                    startIndex, endIndex, out howManyItems );
                cache.Second = howManyItems;

                _dataCache.SetValue(
                GetAllSignature, 
                    cache,
                    culture.CultureID, sortBy,
                    startIndex, endIndex );
            }

            howManyItems = ConvertUtilities.ToInt32( cache.Second );
            return (IList<Department>) cache.First;
        }

        /// <summary>
        /// Separate signature, so this list never collides with the GetAll entry for the same
        /// culture and sort.
        /// </summary>
        public IList<Department> GetAllWithoutRootDepartment( Culture culture, string sortBy )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                GetAllWithoutRootDepartmentSignature,
                _cacheDependency,
                culture.CultureID, sortBy );

            if (cache == null)
            {
                cache = _repository.GetAllWithoutRootDepartment( culture, sortBy );

                _dataCache.SetValue(
                GetAllWithoutRootDepartmentSignature, 
                    cache,
                    culture.CultureID, sortBy );
            }

            return cache;
        }

        /// <summary>
        /// Keyed only by department ID, with no culture in the key.
        /// </summary>
        public IList<ILocale> GetLocales( string departmentID )
        {
            IList<ILocale> cache = (IList<ILocale>) _dataCache.GetValue(
                GetLocalesSignature,
                _cacheDependency,
                departmentID );

            if (cache == null)
            {
                cache = _repository.GetLocales( departmentID );

                _dataCache.SetValue(
                GetLocalesSignature, 
                    cache,
                    departmentID );
            }

            return cache;
        }

        /// <summary>
        /// No arguments, so the schema is a single entry under its signature alone, reused until
        /// the cache is cleared.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> cache = (IList<TableSchemaItem>) _dataCache.GetValue(
                GetTableSchemaSignature,
                _cacheDependency );

            if ( cache == null )
            {
                cache = _repository.GetTableSchema();

                _dataCache.SetValue(
                    GetTableSchemaSignature,
                    cache );
            }

            return cache;
        }

        /// <summary>
        /// The bool result is stored boxed as object, which lets the null check tell a miss from
        /// false. The direct cast needs the entry to be a boxed bool.
        /// </summary>
        public bool IsLeaf( string departmentID )
        {
            object cache = _dataCache.GetValue(
                IsLeafSignature,
                _cacheDependency,
                departmentID );

            if (cache == null)
            {
                cache = _repository.IsLeaf( departmentID );

                _dataCache.SetValue(
                    IsLeafSignature,
                    cache,
                    departmentID );
            }

            return (bool) cache;
        }

        /// <summary>
        /// Same steps as IsLeaf, but the result is returned through ConvertUtilities.ToBoolean
        /// instead of a direct cast.
        /// </summary>
        public bool IsDepartmentIDNotLeaf( string parentDepartmentID )
        {
            object cache = _dataCache.GetValue(
                IsNotLeafSignature,
                _cacheDependency,
                parentDepartmentID );

            if (cache == null)
            {
                cache = _repository.IsDepartmentIDNotLeaf( parentDepartmentID );

                _dataCache.SetValue(
                IsNotLeafSignature, 
                    cache,
                    parentDepartmentID );
            }

            return ConvertUtilities.ToBoolean( cache );
        }

        /// <summary>
        /// Name-based counterpart of IsDepartmentIDNotLeaf, cached under its own signature and
        /// keyed by the URL name.
        /// </summary>
        public bool IsUrlNameNotLeaf( string parentDepartmentUrlName )
        {
            object cache = _dataCache.GetValue(
                IsUrlNameNotLeafSignature,
                _cacheDependency,
                parentDepartmentUrlName );

            if (cache == null)
            {
                cache = _repository.IsUrlNameNotLeaf( parentDepartmentUrlName );

                _dataCache.SetValue(
                IsUrlNameNotLeafSignature, 
                    cache,
                    parentDepartmentUrlName );
            }

            return ConvertUtilities.ToBoolean( cache );
        }

        /// <summary>
        /// A URL name change can affect URL-name lookups and the name-based leaf check, so the
        /// whole cache is cleared after the uncached update.
        /// </summary>
        public void RefreshUrlName( string departmentID, string name )
        {
            _repository.RefreshUrlName( departmentID, name );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Keyed by the discount group ID alone; the result is cached boxed and read back through
        /// ConvertUtilities.ToBoolean.
        /// </summary>
        public bool HasDepartmentInDiscountGroup( string discountgroupID )
        {
            object cache = _dataCache.GetValue(
                HasDepartmentInDiscountGroupSignature,
                _cacheDependency,
                discountgroupID );

            if (cache == null)
            {
                cache = _repository.HasDepartmentInDiscountGroup( discountgroupID );

                _dataCache.SetValue(
                HasDepartmentInDiscountGroupSignature, 
                    cache,
                    discountgroupID );
            }

            return ConvertUtilities.ToBoolean( cache );
        }

        /// <summary>
        /// The filter joins the key through its ToString text, so two filters share an entry
        /// whenever that text is equal. A null searchFilter throws before the cache is consulted.
        /// </summary>
        public IList<Department> SearchDepartment( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                SearchDepartmentSignature,
                _cacheDependency, 
                culture.CultureID, sortBy, searchFilter.ToString() );

            if (cache == null)
            {
                cache = _repository.SearchDepartment( culture, sortBy, searchFilter );

                _dataCache.SetValue(
                SearchDepartmentSignature, 
                    cache,
                    culture.CultureID, sortBy, searchFilter.ToString() );
            }

            return cache;
        }

        /// <summary>
        /// rootID is the last key part, after the filter text.
        /// </summary>
        public IList<Department> SearchDepartmentByRootID( Culture culture, string sortBy, 
            SearchFilter searchFilter, string rootID )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                SearchDepartmentByRootIDSignature,
                _cacheDependency, 
                culture.CultureID, sortBy, searchFilter.ToString(), rootID );

            if (cache == null)
            {
                cache = _repository.SearchDepartmentByRootID( culture, sortBy, searchFilter, rootID );

                _dataCache.SetValue(
                SearchDepartmentByRootIDSignature, 
                    cache,
                    culture.CultureID, sortBy, searchFilter.ToString(), rootID );
            }

            return cache;
        }

        /// <summary>
        /// Same key parts as SearchDepartment, kept apart only by its own signature constant.
        /// </summary>
        public IList<Department> SearchRootDepartment( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            IList<Department> cache = (IList<Department>) _dataCache.GetValue(
                SearchRootDepartmentSignature,
                _cacheDependency,
                culture.CultureID, sortBy, searchFilter.ToString() );

            if (cache == null)
            {
                cache = _repository.SearchRootDepartment( culture, sortBy, searchFilter );

                _dataCache.SetValue(
                SearchRootDepartmentSignature, 
                    cache,
                    culture.CultureID, sortBy, searchFilter.ToString() );
            }

            return cache;
        }

        /// <summary>
        /// Builds key text from a string list by copying it and joining the items with commas in
        /// their given order, so 3 and 7 give "3,7". Nothing is removed or sorted, so 7 then 3
        /// gives a different key. A null list throws from the List constructor.
        /// </summary>
        private string GenerateUniqueStringFromList( IList<string> list )
        {
            List<string> uniqueList = new List<string>( list );

            return String.Join( ",", uniqueList.ToArray() );
        }

        /// <summary>
        /// Caches per parent ID and the joined list text, while the uncached query receives the
        /// original list object itself.
        /// </summary>
        public IList<string> GetLeafFromDepartmentID( string parentDepartmentID, IList<string> list )
        {
            IList<string> cache = (IList<string>) _dataCache.GetValue(
                GetLeafFromDepartmentIDSignature,
                _cacheDependency,
                parentDepartmentID, GenerateUniqueStringFromList(list) );

            if (cache == null)
            {
                cache = _repository.GetLeafFromDepartmentID( parentDepartmentID, list );

                // The key text is rebuilt here rather than reused. It matches the lookup key only
                // if the uncached query leaves the list unchanged.
                _dataCache.SetValue(
                GetLeafFromDepartmentIDSignature, 
                    cache,
                    parentDepartmentID, GenerateUniqueStringFromList(list) );
            }

            return cache;
        }
    }
}
