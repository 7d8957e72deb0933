/*
 * Storage contract for marketing banners: save and delete, culture-specific reads by ID, per store
 * and by paged search, reordering within a store, and each banner's locales.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Marketing;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IBannerRepository
    {
        Banner Save( Banner banner );

        void Delete( string bannerID );

        Banner GetOneByID( Culture culture, string bannerID );

        /// <summary>
        /// The isEnabled value narrows by enabled state, and ShowAll leaves that state unfiltered.
        /// </summary>
        IList<Banner> GetAllByStoreID( Culture culture, String storeID, BoolFilter isEnabled, string sortBy );

        IList<Banner> SearchBanner( Culture culture, string sortBy, string storeID, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems );

        void UpdateBannerSortOrder( string storeID, string[] sortedBanner );

        IList<ILocale> GetLocales( string bannerID );

        IList<TableSchemaItem> GetTableSchema();
    }
}
