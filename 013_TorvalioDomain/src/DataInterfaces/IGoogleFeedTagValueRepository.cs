/*
 * Defines storage operations for GoogleFeedTagValue records, shaped like the tag contract but
 * listed per parent tag ID instead of per tag type. Each listing has an unsorted overload and one
 * that takes sortBy.
 */
using System.Collections.Generic;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IGoogleFeedTagValueRepository
    {
        GoogleFeedTagValue Save( GoogleFeedTagValue googleFeedTag );
        IList<TableSchemaItem> GetTableSchema();
        GoogleFeedTagValue GetOne( string googleFeedTagValueID );
        IList<GoogleFeedTagValue> GetAll();
        IList<GoogleFeedTagValue> GetAll( string sortBy );
        IList<GoogleFeedTagValue> GetAllByTagID( string googleFeedTagID );
        IList<GoogleFeedTagValue> GetAllByTagID( string sortBy, string googleFeedTagID );
        void Delete( string googleFeedTagID );
    }
}
