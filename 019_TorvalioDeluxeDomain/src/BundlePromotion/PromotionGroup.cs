using System;

namespace Torvalio.Deluxe.Domain.BundlePromotion
{
    /// <summary>
    /// A bundle promotion: a set of sub groups of products sold together at Price.
    /// </summary>
    public class PromotionGroup
    {
        /// <summary>
        /// Every field starts non-null: the ID is "0", Price is 0 and the strings are empty. A
        /// property is null only after its setter is given null.
        /// </summary>
        private string _promotionGroupID = "0";
        private string _name = string.Empty;
        private string _description = string.Empty;
        private decimal _price = 0;
        private string _imageFile = string.Empty;
        private string _urlName = string.Empty;

        public string PromotionGroupID
        {
            get { return _promotionGroupID; }
            set { _promotionGroupID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public decimal Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public string ImageFile
        {
            get { return _imageFile; }
            set { _imageFile = value; }
        }

        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }
    }
}
