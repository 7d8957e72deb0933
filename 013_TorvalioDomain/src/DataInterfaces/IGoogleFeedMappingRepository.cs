/*
 * Declares storage for two kinds of mapping used by the Google feed: option mappings keyed by a
 * feed tag ID plus an option group ID, and spec mappings keyed by a tag value ID plus a
 * specification value. Each kind has its own table schema, save, update, fetch, list, paged search
 * and delete. Saves, reads and searches take a Culture; deletes take only the two-part key.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.GoogleFeed;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IGoogleFeedMappingRepository
    {
        IList<TableSchemaItem> GetGoogleOptionMappingTableSchema();
        GoogleOptionMapping SaveGoogleOptionMapping( Culture culture, GoogleOptionMapping googleOptionMapping );
        /// <summary>
        /// Receives the old two-part key apart from the new mapping, so an update can change the
        /// key itself.
        /// </summary>
        GoogleOptionMapping UpdateGoogleOptionMapping( Culture culture, string oldGoogleFeedTagID, string oldOptionGroupID, GoogleOptionMapping newGoogleOptionMapping );
        GoogleOptionMapping GetOneGoogleOptionMapping( Culture culture, string googleFeedTagID, string optionGroupID );
        IList<GoogleOptionMapping> GetAllGoogleOptionMapping( Culture culture );
        IList<GoogleOptionMapping> SearchGoogleOptionMapping( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        /// <summary>
        /// Deletes by the same two-part key used to fetch one option mapping.
        /// </summary>
        void DeleteGoogleOptionMapping( string googleFeedTagID, string optionGroupID );

        IList<TableSchemaItem> GetGoogleSpecMappingTableSchema();
        GoogleSpecMapping SaveGoogleSpecMapping( Culture culture, GoogleSpecMapping googleSpecMapping );
        /// <summary>
        /// As with option mappings, the old tag value ID and old spec value identify the row to
        /// replace.
        /// </summary>
        GoogleSpecMapping UpdateGoogleSpecMapping( Culture culture, string oldTagValueID, string oldSpecValue, GoogleSpecMapping newGoogleSpecMapping );
        GoogleSpecMapping GetOneGoogleSpecMapping( Culture culture, string googleFeedTagValueID, string specificationItemValue );
        IList<GoogleSpecMapping> GetAllGoogleSpecMapping( Culture culture );
        IList<GoogleSpecMapping> SearchGoogleSpecMapping( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
        /// <summary>
        /// Deletes by the two-part key of tag value ID and specification value.
        /// </summary>
        void DeleteGoogleSpecMapping( string googleFeedTagValueID, string specificationValue );
    }
}
