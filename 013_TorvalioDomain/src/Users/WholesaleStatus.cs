using System;

namespace Torvalio.Domain.Users
{
    /// <summary>
    /// The price rule a shopper buys under: a wholesale level (1 to 3, matching the products'
    /// WholesalePrice, WholesalePrice2 and WholesalePrice3) and that level's discount percentage
    /// (the "DiscountLevel1" to "DiscountLevel3" settings). Null is the retail rule, which leaves
    /// every price as it is. Instances are immutable, so the Null instance can be shared.
    /// </summary>
    [Serializable]
    public class WholesaleStatus
    {
        private static WholesaleStatus _null = new WholesaleStatus( 0, 0 );

        private int _wholesaleLevel;
        private decimal _discountPercentage;

        /// <summary>
        /// Retail pricing: no wholesale level and no discount.
        /// </summary>
        public static WholesaleStatus Null
        {
            get { return _null; }
        }

        public WholesaleStatus( int wholesaleLevel, decimal discountPercentage )
        {
            _wholesaleLevel = wholesaleLevel;
            _discountPercentage = discountPercentage;
        }

        /// <summary>
        /// Picks the wholesale price of this level (level 1 takes wholesalePrice, 2 takes
        /// wholesalePrice2, 3 takes wholesalePrice3, any other level the retail price) and then
        /// takes the level's discount percentage off it. For example, level 2 with a 10 percent
        /// discount and wholesalePrice2 of 50 gives 45. Null returns price unchanged.
        /// </summary>
        public decimal GetPrice( decimal price, decimal wholesalePrice, decimal wholesalePrice2, decimal wholesalePrice3 )
        {
            decimal levelPrice;

            switch ( _wholesaleLevel )
            {
                case 1:
                    levelPrice = wholesalePrice;
                    break;
                case 2:
                    levelPrice = wholesalePrice2;
                    break;
                case 3:
                    levelPrice = wholesalePrice3;
                    break;
                default:
                    levelPrice = price;
                    break;
            }

            return GetPricePercentageOnly( levelPrice );
        }

        /// <summary>
        /// Takes only the discount percentage off the given amount, for amounts that have no
        /// wholesale price of their own (entered amounts, trial amounts). With 10 percent, 80 gives
        /// 72; with no discount the amount comes back unchanged.
        /// </summary>
        public decimal GetPricePercentageOnly( decimal price )
        {
            if ( _discountPercentage == 0 )
                return price;

            return price * ( 100 - _discountPercentage ) / 100;
        }
    }
}
