using System;
using System.Collections.Generic;

namespace Torvalio.Deluxe.Domain.BundlePromotion
{
    /// <summary>
    /// The products a shopper picked for one bundle of a promotion group; a promotion cart line
    /// (CartItemPromotion) holds one per bundle.
    /// </summary>
    [Serializable]
    public class PromotionSelected
    {
        private string _promotionGroupID = "0";
        private IList<PromotionSelectedItem> _promotionSelectedItems = new List<PromotionSelectedItem>();

        public string PromotionGroupID
        {
            get { return _promotionGroupID; }
            set { _promotionGroupID = value; }
        }

        public IList<PromotionSelectedItem> PromotionSelectedItems
        {
            get { return _promotionSelectedItems; }
        }
    }
}
