/*
 * Defines storage for News items that are localized by Culture and scoped by a store ID. Items are
 * saved, read and deleted singly, by store, or by culture locale. Listing members filter by
 * enabled state or hot-news flag, search in pages, or return the latest entries.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Contents;
using Torvalio.Domain.Base;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface INewsRepository
    {
        News Save( News news );
        News GetOne( Culture culture, string newsID );
        void Delete( string newsID );
        void DeleteLocalesByCultureID( string cultureID );
        void DeleteByStoreID( string storeID );
        IList<ILocale> GetLocales( string newsID );

        IList<News> GetAll( Culture culture, string sortBy, string storeID );
        IList<News> GetAll( Culture culture, string sortBy, string storeID, BoolFilter isEnabled );
        IList<News> GetHotNews( Culture culture, BoolFilter isHotNews, string storeID );
        IList<TableSchemaItem> GetTableSchema();

        /// <summary>
        /// Unlike most paged searches in these contracts, storeID and isEnabled come after the out
        /// howManyItems parameter, so they must be passed last.
        /// </summary>
        IList<News> SearchNews( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex,
            out int howManyItems, string storeID, BoolFilter isEnabled );

        /// <summary>
        /// Returns only an ID string and takes no Culture or store ID.
        /// </summary>
        String GetNewsIDFromUrlName( String urlName );
        IList<News> GetLatestNews( string latestNews, Culture culture, string storeID );
    }
}
