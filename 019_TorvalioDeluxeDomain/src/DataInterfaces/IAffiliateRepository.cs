using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.Marketing;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IAffiliateRepository
    {
        /// <summary>
        /// Returns the rows startIndex..endIndex (both inclusive) of the matching affiliates;
        /// howManyItems is the count of all matches before paging.
        /// </summary>
        IList<Affiliate> SearchAffiliate( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems );
    }
}
