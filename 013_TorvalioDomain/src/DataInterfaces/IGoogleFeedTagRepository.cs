/*
 * Defines storage operations for GoogleFeedTag records: save, lookup by string ID, listing all or
 * by tag type ID, delete, schema listing and a paged search. Each listing comes in an unsorted
 * overload and one that takes sortBy.
 */
using System.Collections.Generic;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IGoogleFeedTagRepository
    {
        GoogleFeedTag Save( GoogleFeedTag googleFeedTag );
        IList<TableSchemaItem> GetTableSchema();
        GoogleFeedTag GetOne( string googleFeedTagID );
        IList<GoogleFeedTag> GetAll();
        IList<GoogleFeedTag> GetAll( string sortBy );
        IList<GoogleFeedTag> GetAllByTagTypeID( string googleFeedTagTypeID );
        IList<GoogleFeedTag> GetAllByTagTypeID( string sortBy, string googleFeedTagTypeID );
        void Delete( string googleFeedTagID );

        /// <summary>
        /// startIndex and endIndex bound the page returned, and howManyItems is an out value that
        /// every implementation must assign before returning.
        /// </summary>
        IList<GoogleFeedTag> SearchGoogleFeedTag( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
    }
}
