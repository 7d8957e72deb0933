/*
 * Defines storage for RmaAction records: save, read and delete by string ID, a listing filtered by
 * BoolFilter, and a search with no paging and no out count.
 */
using System.Collections.Generic;
using Torvalio.Domain.Returns;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IRmaActionRepository
    {
        RmaAction Save( RmaAction rmaAction );
        RmaAction GetOne( string rmaActionID );

        IList<RmaAction> GetAll( BoolFilter isEnabled );
        void Delete( string rmaActionID );

        IList<RmaAction> SearchRmaAction( string sortBy, SearchFilter searchFilter );
        IList<TableSchemaItem> GetTableSchema();
    }
}
