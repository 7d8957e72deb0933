using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.Marketing;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IAffiliatePaymentRepository
    {
        /// <summary>
        /// Pages one affiliate's payments; howManyItems is the count of all matches before paging.
        /// </summary>
        IList<AffiliatePayment> SearchAffiliatePayment( string affiliateCode, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems );
    }
}
