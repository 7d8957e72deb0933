/*
 * Caches banner reads in front of BannerRepositoryNoCache, using a data cache named for the
 * repository and a dependency object naming both the Banner and BannerLocale tables. Each read
 * looks up a key built from its signature and arguments and treats null as a miss. On a miss it
 * asks the uncached repository and stores the result under the same key. Save, Delete and
 * UpdateBannerSortOrder write through the uncached repository first and only then call
 * ClearRepositoryCache. Reads that take a Culture put its CultureID in the key, so each culture
 * gets its own entry.
 */
#region USING STATEMENTS

using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Marketing;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class BannerRepository : IBannerRepository
    {
        #region Private

        #region Constants

        private const string RepositoryName = "BannerRepository";
        private const string GetOneByIDSignature = "GetOneByID";
        private const string GetAllByStoreIDSignature = "GetAllByStoreID";
        private const string SearchBannerSignature = "SearchBanner";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetTableSchemaSignature = "GetTableSchema";

        #endregion

        #region Private Members

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Every cached read passes this object to GetValue, and it names both the Banner and the
        /// BannerLocale tables.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new string[] { "Banner", "BannerLocale" } );
        private BannerRepositoryNoCache _repository = new BannerRepositoryNoCache();

        #endregion

        #endregion

        #region Constructor

        public BannerRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply the dependency object passed to each GetValue, in place of the
        /// default two-table one.
        /// </summary>
        public BannerRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion

        #region Public Methods

        public Banner Save( Banner banner )
        {
            Banner bannerToReturn = _repository.Save( banner );

            // Reached only if the save did not throw, so a failed write leaves cached entries
            // untouched.
            _dataCache.ClearRepositoryCache();

            return bannerToReturn;
        }

        public void Delete( string bannerID )
        {
            _repository.Delete( bannerID );
            _dataCache.ClearRepositoryCache();
        }

        public Banner GetOneByID( Culture culture, string bannerID )
        {
            // The key is the culture's CultureID plus the banner ID, so a banner cached for one
            // culture is not returned for another.
            Banner banner = ( Banner )_dataCache.GetValue( GetOneByIDSignature, _cacheDependency, culture.CultureID, bannerID );

            if ( banner == null )
            {
                banner = _repository.GetOneByID( culture, bannerID );
                _dataCache.SetValue( GetOneByIDSignature, banner, culture.CultureID, bannerID );
            }

            return banner;
        }

        public IList<Banner> GetAllByStoreID( Culture culture, string storeID, BoolFilter isEnabled, string sortBy )
        {
            // isEnabled enters the key as its ToString text and sortBy is part of the key, so each
            // filter and sort combination is cached separately.
            IList<Banner> banners = ( IList<Banner> )_dataCache.GetValue( GetAllByStoreIDSignature, _cacheDependency, culture.CultureID, storeID, isEnabled.ToString(), sortBy );

            if ( banners == null )
            {
                banners = _repository.GetAllByStoreID( culture, storeID, isEnabled, sortBy );
                _dataCache.SetValue( GetAllByStoreIDSignature, banners, culture.CultureID, storeID, isEnabled.ToString(), sortBy );
            }

            return banners;
        }

        public IList<Banner> SearchBanner( Culture culture, string sortBy, string storeID, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            // The key covers culture, sort, store, filter text and page bounds. The Pair holds
            // both the page and the total count, so a cache hit still sets howManyItems.
            Pair pairToReturn = ( Pair )_dataCache.GetValue( SearchBannerSignature, _cacheDependency, culture.CultureID, sortBy, storeID, searchFilter.ToString(), startIndex, endIndex );

            if ( pairToReturn == null )
            {
                pairToReturn = new Pair();
                pairToReturn.First = _repository.SearchBanner( culture, sortBy, storeID, searchFilter, startIndex, endIndex, out howManyItems );
                pairToReturn.Second = howManyItems;

                _dataCache.SetValue( SearchBannerSignature, pairToReturn, culture.CultureID, sortBy, storeID, searchFilter.ToString(), startIndex, endIndex );
            }

            howManyItems = ConvertUtilities.ToInt32( pairToReturn.Second );
            return ( IList<Banner> )pairToReturn.First;
        }

        public void UpdateBannerSortOrder( string storeID, string[] sortedBanner )
        {
            // Reordering is a write, so the cache is cleared after it, the same as after Save and
            // Delete.
            _repository.UpdateBannerSortOrder( storeID, sortedBanner );
            _dataCache.ClearRepositoryCache();
        }

        public IList<ILocale> GetLocales( string bannerID )
        {
            IList<ILocale> list;

            // Keyed by banner ID alone with no culture part, so one entry serves callers in every
            // culture.
            list = ( IList<ILocale> )_dataCache.GetValue( GetLocalesSignature, _cacheDependency, bannerID );

            if ( list == null )
            {
                list = _repository.GetLocales( bannerID );

                _dataCache.SetValue( GetLocalesSignature, list, bannerID );
            }

            return list;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Keyed by the signature only, since the schema takes no arguments.
            IList<TableSchemaItem> tableSchemaList = ( IList<TableSchemaItem> )_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if ( tableSchemaList == null )
            {
                tableSchemaList = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, tableSchemaList );
            }

            return tableSchemaList;
        }

        #endregion
    }
}
