/*
 * Declares storage for content menu items. Reads take a Culture and select items by ID, content
 * menu, position, store or enabled state, with a sort key where order matters. Separate members
 * delete items and their locales, return the highest sort order of a menu, and rewrite item order.
 */
using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IContentMenuItemRepository
    {
        ContentMenuItem Save( ContentMenuItem contentmenuitem );
        ContentMenuItem GetOne( Culture culture, string contentmenuitemID );
        string GetContentMenuItemIDFromUrlName( string urlName );
        IList<ContentMenuItem> GetByContentMenuID( Culture culture, string contentMenuID, string sortBy, BoolFilter isEnabled );
        /// <summary>
        /// Adds a second BoolFilter, contentIsEnabled, beside the item's own isEnabled filter.
        /// </summary>
        IList<ContentMenuItem> GetByContentMenuID( Culture culture, string contentMenuID, string sortBy, BoolFilter isEnabled, BoolFilter contentIsEnabled );
        void Delete( string contentmenuitemID );
        void DeleteLocalesByCultureID( string cultureID );
        IList<ILocale> GetLocales( string contentmenuitemID );
        IList<ContentMenuItem> SearchContentMenuItem( Culture culture, string menuPosition, String sortBy, SearchFilter searchFilter );
        IList<ContentMenuItem> GetAll( Culture culture, BoolFilter enabled );
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// Returns the highest sort order as a string, not a number, so callers must convert it
        /// before doing arithmetic.
        /// </summary>
        string GetMaxSortOrder( string contentMenuID );
        /// <summary>
        /// Two reorder calls take a parent content menu ID, one for a whole menu and one for a
        /// single item; UpdateSortOrder takes only an ordered ID array.
        /// </summary>
        void ReArrangeSortOrderByContentMenuID( Culture culture, string parentContentMenuID, BoolFilter enabled );
        void ReArrangeSortOrder( Culture culture, string parentContentMenuID, string contentMenuItemID, BoolFilter enabled );
        void UpdateSortOrder( string[] sortList );
        IList<ContentMenuItem> GetByPosition( Culture culture, string menuPosition, string sortBy, BoolFilter isEnabled );
        IList<ContentMenuItem> GetByStoreID( Culture culture, string storeID, string sortBy, BoolFilter isEnabled );
    }
}
