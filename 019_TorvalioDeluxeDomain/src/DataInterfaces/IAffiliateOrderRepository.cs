using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.Marketing;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IAffiliateOrderRepository
    {
        /// <summary>
        /// Pages one affiliate's orders. extraFilter is an SQL condition added with AND, or empty
        /// for none; howManyItems is the count of all matches before paging.
        /// </summary>
        IList<AffiliateOrder> SearchAffiliateOrder( string affiliateCode, string sortBy, SearchFilter searchFilter, string extraFilter,
            int startIndex, int endIndex, out int howManyItems );
    }
}
