/*
 * Wraps the uncached specification item repository in a read-through cache: each read first looks
 * up a DataCache entry keyed by an operation signature plus its arguments, and on a miss calls the
 * uncached repository and stores the result. Reads pass a cache dependency built over the
 * SpecificationItem and SpecificationItemLocale tables. Save and each delete method write through
 * the uncached repository first, then clear three caches so later reads reload. Because null marks
 * a miss, a null result from the uncached repository is fetched again on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Data;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Domain;
using Torvalio.Base.Data.Caching;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;


namespace Torvalio.Data
{
    /// <summary>
    /// Implements ISpecificationItemRepository by delegating all storage work to
    /// SpecificationItemRepositoryNoCache and adding caching around it.
    /// </summary>
    public class SpecificationItemRepository : ISpecificationItemRepository
    {
        private const string RepositoryName = "SpecificationItemRepository";
        /// <summary>
        /// Name of another repository's cache, which writes here also clear.
        /// </summary>
        private const string RepositoryName1 = "GoogleFeedMappingRepository";
        private const string Product_Repository = "ProductRepository";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetAllSignature = "GetAll";
        private const string GetOneSignature = "GetOne";
        private const string GetOneByNameSignature = "GetOneByName";
        private const string GetAllProductSpecificationValueByItemIDSignature = "GetAllProductSpecificationValueByItemID";
        private const string GetAllProductSpecificationValueByItemIDAndValueSignature = "GetAllProductSpecificationValueByItemIDAndValue";
        private const string GetBySpecificationGroupIDSignature = "GetBySpecificationGroupID";
        private const string SearchSpecificationItemSignature = "SearchSpecificationItem";
        private const string IsSpecificationItemNameExistSignature = "IsSpecificationItemNameExist";

        /// <summary>
        /// Default dependency tying cached reads to the two specification item tables; the second
        /// constructor can replace it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new string[]
            { "SpecificationItem", "SpecificationItemLocale" } );

        /// <summary>
        /// Each DataCache is created with a repository name, and ClearRepositoryCache empties the
        /// entries held under that name.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private DataCache _dataCache1 = new DataCache( RepositoryName1 );
        private DataCache _productCache = new DataCache( Product_Repository );
        private SpecificationItemRepositoryNoCache _repository =
            new SpecificationItemRepositoryNoCache();

        public SpecificationItemRepository()
        {
        }

        /// <summary>
        /// Swaps in a caller-supplied dependency; the three caches and the uncached repository stay
        /// as the field initializers built them.
        /// </summary>
        public SpecificationItemRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<ILocale> GetLocales( string specificationItemID )
        {
            // The item ID joins the signature in the lookup, so each item's locales are cached
            // separately.
            IList<ILocale> retVal =
                    (IList<ILocale>) _dataCache.GetValue(
                        GetLocalesSignature, _cacheDependency, specificationItemID );

            if (retVal == null)
            {
                retVal = _repository.GetLocales( specificationItemID );
                _dataCache.SetValue( GetLocalesSignature, retVal, specificationItemID );
            }

            return retVal;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // No arguments follow the signature, so the whole schema list shares one entry.
            IList<TableSchemaItem> retVal =
                    (IList<TableSchemaItem>) _dataCache.GetValue(
                        GetTableSchemaSignature, _cacheDependency );

            if (retVal == null)
            {
                retVal = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, retVal );
            }

            return retVal;
        }

        public SpecificationItem Save( SpecificationItem specificationItem )
        {
            // The write runs before any cache is cleared; if Save throws, the caches are left
            // untouched.
            SpecificationItem retVal = _repository.Save( specificationItem );

            // Clearing this repository's cache, the feed mapping cache and the product cache means
            // reads through any of them reload after the change.
            _dataCache.ClearRepositoryCache();
            _dataCache1.ClearRepositoryCache();
            _productCache.ClearRepositoryCache();

            return retVal;
        }

        public void Delete( string specificationItemID )
        {
            // Same pattern as Save: remove through the uncached repository, then clear all three
            // caches.
            _repository.Delete( specificationItemID );

            _dataCache.ClearRepositoryCache();
            _dataCache1.ClearRepositoryCache();
            _productCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            // Removes locale rows for one culture across items, so every cache is cleared rather
            // than single entries.
            _repository.DeleteLocalesByCultureID( cultureID );

            _dataCache.ClearRepositoryCache();
            _dataCache1.ClearRepositoryCache();
            _productCache.ClearRepositoryCache();
        }

        public void DeleteBySpecificationGroupID( string specificationGroupID )
        {
            // Deleting a group's items can affect many cached lists, hence the full clear.
            _repository.DeleteBySpecificationGroupID( specificationGroupID );

            _dataCache.ClearRepositoryCache();
            _dataCache1.ClearRepositoryCache();
            _productCache.ClearRepositoryCache();
        }

        public DataTable GetAll( Culture culture )
        {
            // Keyed by CultureID, so each culture gets its own DataTable; a null culture throws
            // here before any lookup.
            DataTable retVal = (DataTable) _dataCache.GetValue(
                GetAllSignature, _cacheDependency, culture.CultureID );

            if (retVal == null)
            {
                retVal = _repository.GetAll( culture );
                _dataCache.SetValue( GetAllSignature,  retVal, culture.CultureID );
            }

            return retVal;
        }

        public IList<ProductSpecification> GetAllProductSpecificationValueByItemID( string specificationItemID )
        {
            IList<ProductSpecification> retVal = (IList<ProductSpecification>) _dataCache.GetValue(
                GetAllProductSpecificationValueByItemIDSignature, _cacheDependency,
                specificationItemID );

            if (retVal == null)
            {
                retVal = _repository.GetAllProductSpecificationValueByItemID( specificationItemID );
                _dataCache.SetValue( GetAllProductSpecificationValueByItemIDSignature, retVal, specificationItemID );
            }

            return retVal;
        }

        public IList<ProductSpecification> GetAllProductSpecificationValueByItemIDAndValue( string specificationItemID, string specificationItemValue )
        {
            // Both the item ID and the value form the lookup, so "5"/"Red" and "5"/"Blue" are
            // cached apart.
            IList<ProductSpecification> retVal = (IList<ProductSpecification>) _dataCache.GetValue(
                GetAllProductSpecificationValueByItemIDAndValueSignature, _cacheDependency,
                specificationItemID, specificationItemValue );

            if (retVal == null)
            {
                retVal = _repository.GetAllProductSpecificationValueByItemIDAndValue( specificationItemID, specificationItemValue );
                _dataCache.SetValue( GetAllProductSpecificationValueByItemIDAndValueSignature, retVal, specificationItemID, specificationItemValue );
            }

            return retVal;
        }

        public SpecificationItem GetOne( Culture culture, string specificationItemID )
        {
            // Culture and item ID together form the lookup, since the same item is cached once per
            // culture.
            SpecificationItem retVal = (SpecificationItem) _dataCache.GetValue(
                GetOneSignature, _cacheDependency, culture.CultureID, specificationItemID );

            if (retVal == null)
            {
                retVal = _repository.GetOne( culture, specificationItemID );
                _dataCache.SetValue( GetOneSignature, retVal, culture.CultureID, specificationItemID );
            }

            return retVal;
        }

        public SpecificationItem GetOneByName( Culture culture, string name )
        {
            // Lookup by name is cached separately from lookup by ID, so the same item may sit
            // under both signatures.
            SpecificationItem retVal = (SpecificationItem) _dataCache.GetValue(
                GetOneByNameSignature, _cacheDependency, culture.CultureID, name );

            if (retVal == null)
            {
                retVal = _repository.GetOneByName( culture, name );
                _dataCache.SetValue( GetOneByNameSignature, retVal, culture.CultureID, name );
            }

            return retVal;
        }

        public IList<SpecificationItem> GetBySpecificationGroupID( Culture culture, string specificationGroupID )
        {
            IList<SpecificationItem> retVal;
            // Culture and group ID form the lookup, giving one cached list per culture and group.
            retVal = (IList<SpecificationItem>) _dataCache.GetValue( GetBySpecificationGroupIDSignature, _cacheDependency, culture.CultureID, specificationGroupID );

            if (retVal == null)
            {
                retVal = _repository.GetBySpecificationGroupID( culture, specificationGroupID );
                _dataCache.SetValue( GetBySpecificationGroupIDSignature, retVal, culture.CultureID, specificationGroupID );
            }

            return retVal;
        }

        public IList<SpecificationItem> SearchSpecificationItem( Culture culture, string specificationGroupID, string sortBy, SearchFilter searchfilter, int startIndex, int endIndex, out int howManyItems )
        {
            // The out parameter must be assigned on every path; this value is always overwritten
            // from the cached pair below.
            howManyItems = 0;
            Pair retVal;
            // Every paging and sorting input is part of the lookup, so startIndex 0 to 9 and 10 to
            // 19 are separate entries. The filter joins as its ToString text, so a null filter
            // throws.
            retVal = (Pair) _dataCache.GetValue( SearchSpecificationItemSignature, _cacheDependency,
                                     culture.CultureID, specificationGroupID,
                                     sortBy, searchfilter.ToString(), startIndex, endIndex );

            if (retVal == null)
            {
                // A Pair keeps the page in First and the total count in Second, because an out
                // value cannot be cached by itself.
                retVal = new Pair();
                retVal.First = _repository.SearchSpecificationItem( culture, specificationGroupID, sortBy, searchfilter, startIndex, endIndex, out howManyItems );
                retVal.Second = howManyItems;
                _dataCache.SetValue( SearchSpecificationItemSignature, retVal, culture.CultureID, specificationGroupID, sortBy, searchfilter.ToString(), startIndex, endIndex );
            }
            // On both hit and miss the count comes from the pair, e.g. a cached Second of 42
            // yields howManyItems = 42.
            howManyItems = ConvertUtilities.ToInt32( retVal.Second );
            return (IList<SpecificationItem>) retVal.First;
        }

        public bool IsSpecificationItemNameExist(string name, string specificationGroupID)
        {
            // Declared as Object so that a null return can signal a cache miss, which a bool
            // variable could not hold.
            Object retVal;
            retVal = _dataCache.GetValue(IsSpecificationItemNameExistSignature, 
                _cacheDependency, name, specificationGroupID);

            if (retVal == null)
            {
                // On a miss the repository's bool result is boxed into retVal, and the cast on
                // return unboxes it.
                retVal = _repository.IsSpecificationItemNameExist( name, specificationGroupID );
                _dataCache.SetValue( IsSpecificationItemNameExistSignature, name,
                                     specificationGroupID );
            }
            return (bool) retVal;
        }
    }
}
