/*
 * Recalculates a stored order's totals from its own saved data. It rebuilds checkout details and a
 * cart from the order and runs the calculator's order-editing path with the order's customer. It
 * then copies subtotal, coupon discount, shipping, handling, tax and gift certificate amount back
 * and saves the order.
 */
using System.Transactions;
using LumenWorks.Framework.IO.Csv;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Domain;

#region OrderEditService
namespace Torvalio.Domain.Orders
{
    public class OrderEditService
    {
        public void RefreshOrderAmount( string orderID )
        {
            Order order = DataAccessContext.OrderRepository.GetOne( orderID );
            CheckoutDetails checkoutDetails = order.CreateCheckoutDetails( Culture.Null );
            Cart cart = order.CreateShoppingCart();
            OrderCalculator calculator = new OrderCalculator();
            // The order's current gift certificate amount goes in, and the result's
            // GiftCertificate then overwrites it on the order. Other order fields are left as they
            // were.
            OrderAmount orderAmount = calculator.CalculateForOrderEditing(
                checkoutDetails, cart.SeparateCartItemGroups(), DataAccessContext.CustomerRepository.GetOne( order.CustomerID ), order.GiftCertificate );

            order.Subtotal = orderAmount.Subtotal;
            order.CouponDiscount = orderAmount.Discount;
            order.ShippingCost = orderAmount.ShippingCost;
            order.HandlingFee = orderAmount.HandlingFee;
            order.Tax = orderAmount.Tax;
            order.GiftCertificate = orderAmount.GiftCertificate;
            DataAccessContext.OrderRepository.Save( order );
        }
    }
}
#endregion OrderEditService
