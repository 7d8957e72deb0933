using System;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.Deluxe.Domain.CustomerReward
{
    /// <summary>
    /// Reward points a customer earns on orders and redeems at checkout.
    /// </summary>
    public class CustomerRewardPoint
    {
        /// <summary>
        /// OrderCalculator puts the checkout's redeemed price into every cart item group, so a
        /// sum over several groups counts it once per group. This gives the same amount with the
        /// point discount taken once, as the checkout's RedeemPrice.
        /// </summary>
        public static OrderAmount GetOrderAmountWithPointDiscount( OrderAmount orderAmount, CheckoutDetails checkoutDetails )
        {
            return OrderAmount.GetFactory()
                .WithSubtotal( orderAmount.Subtotal )
                .WithDiscount( orderAmount.Discount )
                .WithPointDiscount( checkoutDetails.RedeemPrice )
                .WithShippingCost( orderAmount.ShippingCost )
                .WithHandlingFee( orderAmount.HandlingFee )
                .WithTax( orderAmount.Tax )
                .WithGiftCertificate( orderAmount.GiftCertificate )
                .Create();
        }

        /// <summary>
        /// Credits the customer with the points the order earned, once: an order whose points are
        /// already applied, or that earned none, adds nothing.
        /// </summary>
        public static void UpdateRewardPoint( Order order )
        {
            if ( order.IsPointApplied || order.PointEarned <= 0 )
                return;

            DataAccessContextDeluxe.CustomerRewardPointRepository.AddPoint(
                order.CustomerID, order.OrderID, order.PointEarned, "Earned by order ID " + order.OrderID + "." );
        }

        /// <summary>
        /// Takes the points the customer redeemed at checkout from the customer's balance.
        /// </summary>
        public static void UpdateRedeemPoint( CheckoutDetails checkoutDetails, Customer customer, Order order )
        {
            if ( customer.IsNull || checkoutDetails.RedeemPoint <= 0 )
                return;

            DataAccessContextDeluxe.CustomerRewardPointRepository.AddPoint(
                customer.CustomerID, order.OrderID, -checkoutDetails.RedeemPoint, "Redeemed by order ID " + order.OrderID + "." );
        }
    }
}
