/*
 * Declares storage for Content pages: save, fetch by culture and ID, resolve IDs from a name or a
 * URL name, delete with locale cleanup, list, paged search, and a broader paged advanced search.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IContentRepository
    {
        Content Save( Content content );
        Content GetOne( Culture culture, string contentID );
        string GetIDByName( Culture culture, string contentName );
        string GetContentIDFromUrlName( string urlName );
        void Delete( string contentID );
        void DeleteLocalesByCultureID( string cultureID );
        IList<ILocale> GetLocales( string contentID );
        /// <summary>
        /// sortBy defaults to "Name" when the caller leaves it out, and showInSiteMap is passed as
        /// a BoolFilter.
        /// </summary>
        IList<Content> GetAll( Culture culture, BoolFilter showInSiteMap, string sortBy = "Name" );
        IList<Content> SearchContent( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// Takes menu item IDs as one string, a search term with field list, index bounds and a
        /// searchType string, and returns the matching count through out howManyItems.
        /// </summary>
        IList<Content> AdvancedSearch( Culture culture, string storeID, string contentMenuItemIDs, string sortBy, string searchTerm, string[] searchFieldList, int startIndex, int endIndex, string searchType, out int howManyItems );
    }
}
