using System.Linq;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Payments.BankTransfer;
using Torvalio.Domain.Payments.Custom;
using Torvalio.Domain.Payments.OfflineCreditCard;
using Torvalio.Domain.Payments.PurchaseOrder;
using Torvalio.Domain.Payments.Zero;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Users;
using Torvalio.WebUI;
using Torvalio.WebUI.Orders;
using Xunit;

namespace Torvalio.Tests
{
    public class PaymentTests
    {
        public PaymentTests()
        {
            // xUnit makes a new instance for each test, so each test starts in a request of its
            // own.
            Storefront.BeginRequest();
        }

        private static Order PlaceOrder( Customer customer, decimal price, string paymentOptionName )
        {
            // A new request for each order, so the cart and checkout details read through
            // StoreContext belong to this order alone.
            Storefront.BeginRequest();
            StoreContext.ShoppingCart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), price, 10, 0, "0" ) ), 1 );
            // Shipping is free, so the order total is the product price alone: a price of 12 gives
            // the Total of 12 checked below.
            ShippingOption free = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 0, 0, 0 );
            return Storefront.CheckOut( customer, free, paymentOptionName );
        }

        [Fact]
        public void OfflineMethodsLeaveTheNewOrderPendingAndAZeroAmountOrderIsPaid()
        {
            Customer customer = Storefront.SaveCustomer();
            // The order of these names must match the type checks that follow and the name
            // comparison.
            string[] offline = { "Bank Transfer", "Purchase Order", "OfflineCreditCard", "Custom" };
            PaymentMethod[] methods = offline.Select( name =>
                DataAccessContext.PaymentOptionRepository.GetOne( Storefront.Culture, name ).CreatePaymentMethod() ).ToArray();

            Assert.IsType<BankTransferPaymentMethod>( methods[ 0 ] );
            Assert.IsType<PurchaseOrderPaymentMethod>( methods[ 1 ] );
            Assert.IsType<OfflineCreditCardPaymentMethod>( methods[ 2 ] );
            Assert.IsType<CustomPaymentMethod>( methods[ 3 ] );
            Assert.Equal( offline, methods.Select( m => m.Name ) );
            // The order is read back from the repository, so the checks see stored values, not the
            // object CheckOut returned.
            Order pending = DataAccessContext.OrderRepository.GetOne( PlaceOrder( customer, 12, "Bank Transfer" ).OrderID );
            Assert.Equal( "Bank Transfer", pending.PaymentMethod );
            Assert.False( pending.PaymentComplete );
            Assert.Equal( 12m, pending.Total );

            // A price of 0 with the no-payment option is what makes the checkout choose
            // ZeroPaymentMethod.
            Order free = PlaceOrder( customer, 0, PaymentOption.NoPaymentName );
            Assert.IsType<ZeroPaymentMethod>( StoreContext.CheckoutDetails.PaymentMethod );
            new OrderNotifyService( free.OrderID ).ProcessPaymentComplete();
            Order paid = DataAccessContext.OrderRepository.GetOne( free.OrderID );
            Assert.True( paid.PaymentComplete );
            Assert.Equal( PaymentOption.NoPaymentName, paid.PaymentMethod );
            // A failure reported after completion clears PaymentComplete again.
            new OrderNotifyService( free.OrderID ).ProcessPaymentFailed();
            Assert.False( DataAccessContext.OrderRepository.GetOne( free.OrderID ).PaymentComplete );
        }
    }
}
