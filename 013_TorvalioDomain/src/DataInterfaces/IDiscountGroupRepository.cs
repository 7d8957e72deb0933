/*
 * Declares storage for discount groups: read a group's DiscountRule list, save, fetch, delete,
 * list all, read table schema and run a paged search.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Discounts;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IDiscountGroupRepository
    {
        /// <summary>
        /// Returns the rules of one group by its ID, separately from GetOne, which returns the
        /// DiscountGroup itself.
        /// </summary>
        IList<DiscountRule> GetDiscountRulesByDiscountGroupID( string discountGroupID );
        DiscountGroup Save( DiscountGroup discountGroup );
        DiscountGroup GetOne( string discountGroupID );
        void Delete( string discountGroupID );
        IList<DiscountGroup> GetAll();
        IList<TableSchemaItem> GetTableSchema();
        IList<DiscountGroup> SearchDiscountGroup( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
    }
}
