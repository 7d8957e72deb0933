using System.Collections.Generic;
using Torvalio.Deluxe.Domain.BundlePromotion;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IPromotionGroupRepository
    {
        /// <summary>
        /// Returns the sub-group links of one promotion group, found by that group's ID.
        /// </summary>
        IList<PromotionGroupSubGroup> GetPromotionGroupSubGroup( string promotionGroupID );
    }
}
