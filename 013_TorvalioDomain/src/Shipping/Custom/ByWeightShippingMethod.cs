/*
 * Prices shipping by the total weight of the cart items that carry no shipping override of their
 * own, using a tiered table of weight rates for this shipping option. GetShippingCost first asks
 * the base class whether the non-overridden items ship free. If they do, only the overridden
 * items' amount is charged; otherwise the price of the matching weight tier is added to it. The
 * tier is the first rate, in the order the repository returns them when asked to sort by ToWeight,
 * whose upper bound is at or above the weight.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain.Exceptions;
using System.Collections;

namespace Torvalio.Domain.Shipping.Custom
{
    public class ByWeightShippingMethod : CustomShippingMethod
    {
        public const string ShippingOptionTypeName = "ByWeight";

        decimal GetByWeightShippingCost( CartItemGroup cartItemGroup )
        {
            // Overridden items are removed before weighing. When none are left, the weight table
            // is never consulted and no weight charge applies.
            CartItemGroup shippingCartItems = new CartItemGroup( GetNonOverriddenShippingCartItems( cartItemGroup ) );
            if ( shippingCartItems.CartItems.Count == 0 )
            {
                return 0;
            }
            double totalItemWeight = shippingCartItems.GetTotalWeight();
            ShippingWeightRate selectedRate = SelectApplicableWeightRate( totalItemWeight );

            return selectedRate.WeightRate;
        }

        /// <summary>
        /// Takes the (ShippingOption, ShippingChoice) pair that ShippingOption passes when it
        /// builds shipping methods by reflection.
        /// </summary>
        public ByWeightShippingMethod( ShippingOption shippingOption, ShippingChoice selectedShippingChoice )
            : base( shippingOption )
        {

        }

        public override decimal GetShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, decimal discount )
        {
            if ( IsFreeShippingForNonOverriddenItems( cartItemGroup, wholesaleStatus ) )
                return GetOverriddenShippingAmount( cartItemGroup );

            return GetOverriddenShippingAmount( cartItemGroup ) + GetByWeightShippingCost( cartItemGroup );
        }

        public ShippingWeightRate SelectApplicableWeightRate( double weight )
        {
            IList<ShippingWeightRate> weightRateList = DataAccessContext.ShippingWeightRateRepository.GetAllByShippingID( ShippingOption.ShippingID, "ToWeight" );
            int i = 0;

            // This is a linear scan. With bounds 5, 10 and 20 and a weight of 7.5, the first bound
            // at or above the weight is 10, so that tier's rate is returned; a weight of exactly
            // 10 also lands in that tier.
            while ( i < weightRateList.Count )
            {
                if ( weightRateList[i].ToWeight >= weight )
                {
                    return weightRateList[i];
                }

                i++;
            }

            // Reached when every bound lies below the weight. The message reads the last entry as
            // the maximum, which relies on the list being sorted by ToWeight.
            throw new ShippingException( "Weight is out of range. Weight: " + weight + ", Maximum Weight: " + weightRateList[weightRateList.Count - 1].ToWeight.ToString() + ", ShippingID: " + ShippingOption.ShippingID );
        }
    }
}
