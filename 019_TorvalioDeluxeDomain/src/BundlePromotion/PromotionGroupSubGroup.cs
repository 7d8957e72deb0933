using System;

namespace Torvalio.Deluxe.Domain.BundlePromotion
{
    /// <summary>
    /// Puts one promotion sub group into a promotion group.
    /// </summary>
    public class PromotionGroupSubGroup
    {
        /// <summary>
        /// Both IDs start as "0". Each instance links one sub group to one group.
        /// </summary>
        private string _promotionGroupID = "0";
        private string _promotionSubGroupID = "0";

        public string PromotionGroupID
        {
            get { return _promotionGroupID; }
            set { _promotionGroupID = value; }
        }

        public string PromotionSubGroupID
        {
            get { return _promotionSubGroupID; }
            set { _promotionSubGroupID = value; }
        }
    }
}
