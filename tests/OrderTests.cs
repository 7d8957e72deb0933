using System;
using System.IO;
using System.Linq;
using System.Text;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.WebUI;
using Xunit;

namespace Torvalio.Tests
{
    public class OrderTests
    {
        private readonly Cart _cart;

        public OrderTests()
        {
            // Started before StoreContext is read, as in every test class here.
            Storefront.BeginRequest();
            _cart = StoreContext.ShoppingCart;
        }

        [Fact]
        public void AnonymousOrderIsSavedWithItsItemsAndTakesStockCouponUseAndGiftCertificates()
        {
            // Stock 5, so that the purchase can be seen taking 2.
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 10, 5, 1, "0" );
            GiftCertificateProduct card = new GiftCertificateProduct( Storefront.Culture );
            card.Name = card.Sku = Storefront.Unique( "Card" );
            card.GiftAmount = 15;
            card.SetPrice( Store.RegularStoreID, 15, 15, 0, 0, 0 );
            card.UseInventory = false;
            card = (GiftCertificateProduct)DataAccessContext.ProductRepository.Save( card );
            // Subtotal: 2 pens at 10 + 2 cards at 15 = 50.
            _cart.AddItem( Storefront.Reload( pen ), 2 );
            _cart.AddItem( Storefront.Reload( card ), 2, new CartItemGiftDetails( "Bo", "Enjoy", false, 0 ), false );
            Coupon coupon = new Coupon();
            coupon.CouponID = Storefront.Unique( "C" );
            coupon.DiscountType = Coupon.DiscountTypeEnum.Price;
            coupon.DiscountAmount = 5;
            coupon.ExpirationType = Coupon.ExpirationTypeEnum.Quantity;
            coupon.ExpirationQuantity = 10;
            DataAccessContext.CouponRepository.Create( coupon );
            CheckoutDetails checkout = StoreContext.CheckoutDetails;
            checkout.SetCouponID( coupon.CouponID );
            checkout.SetShippingDetails( Storefront.Address( "NY" ) );
            checkout.SetShipping( ShippingFactory.CreateShipping(
                Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 4, 0, 0 ).ShippingID ) );
            // The last argument is the buyer's IP address, checked on the saved order.
            OrderCreateService service = new OrderCreateService( _cart, checkout, StoreContext.Culture, StoreContext.Currency, "", "10.0.0.9" );
            Address billing = Storefront.Address( "NY" );

            // An anonymous order has no customer, so it is stored with CustomerID "0".
            Order placed = service.PlaceOrderAnonymous( service.GetOrderAmount( Customer.Null ), "Anonymous User", billing,
                "guest@example.com", new StoreRetriever(), StoreContext.Culture );

            Order order = DataAccessContext.OrderRepository.GetOne( placed.OrderID );
            Assert.Equal( new[] { "0", "Anonymous User", "guest@example.com", "New", "10.0.0.9" },
                new[] { order.CustomerID, order.UserName, order.Email, order.Status, order.IPAddress } );
            // 50 subtotal - 5 coupon + 4 fixed shipping = 49.
            Assert.Equal( new[] { 50m, 5m, 4m, 49m }, new[] { order.Subtotal, order.CouponDiscount, order.ShippingCost, order.Total } );
            Assert.Equal( new[] { pen.ProductID, card.ProductID }, order.OrderItems.Select( i => i.ProductID ) );
            // Placing the order takes stock: 5 - 2 = 3.
            Assert.Equal( 3, Storefront.Reload( pen ).GetPurchasableStock( 0 ) );
            // One coupon use is counted per order.
            Assert.Equal( 1, DataAccessContext.CouponRepository.GetOne( coupon.CouponID ).CurrentQuantity );
            // One certificate for each card bought, each worth the full 15.
            Assert.Equal( new[] { 15m, 15m }, DataAccessContext.GiftCertificateRepository.GetAllByOrderID( order.OrderID ).Select( g => g.RemainValue ) );
        }

        [Fact]
        public void RefreshOrderAmountRecalculatesTheStoredTotalsFromTheItems()
        {
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 10, 50, 1, "0" );
            _cart.AddItem( Storefront.Reload( pen ), 2 );
            ShippingOption perItem = Storefront.SaveShippingOption( PerItemShippingMethod.ShippingOptionTypeName, 0, 3, 1 );
            Order order = Storefront.CheckOut( Storefront.SaveCustomer(), perItem, "Bank Transfer" );
            OrderItem item = order.OrderItems[ 0 ];
            // Only the item row changes. The order's stored totals stay as they were until
            // RefreshOrderAmount.
            item.Quantity = 5;
            DataAccessContext.OrderItemRepository.Save( item );

            new OrderEditService().RefreshOrderAmount( order.OrderID );

            Order read = DataAccessContext.OrderRepository.GetOne( order.OrderID );
            // After the edit: 5 pens at 10 = 50, shipping 7, total 57.
            Assert.Equal( new[] { 50m, 7m, 57m }, new[] { read.Subtotal, read.ShippingCost, read.Total } );
        }

        [Fact]
        public void ExportersWriteTheOrdersAndTheirItems()
        {
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 10, 50, 1, "0" );
            _cart.AddItem( Storefront.Reload( pen ), 2 );
            Order order = Storefront.CheckOut( Storefront.SaveCustomer(),
                Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 4, 0, 0 ), "Bank Transfer" );
            order = DataAccessContext.OrderRepository.GetOne( order.OrderID );

            MemoryStream orders = new OrderExporter().ExportToStream( new[] { order } );
            MemoryStream items = new OrderItemExporter().ExportToStream( new OrderItemExporter().GetOrderItemList( new[] { order } ) );

            // Orders are exported as UTF-16. GetString keeps the byte-order mark, so it is trimmed
            // before splitting; both line endings are accepted.
            string[] orderLines = Encoding.Unicode.GetString( orders.ToArray() ).TrimStart( '\uFEFF' ).Split( new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries );
            string[] header = orderLines[ 0 ].Split( '\t' );
            string[] row = orderLines[ 1 ].Split( '\t' );
            Assert.Equal( header.Length, row.Length );
            // Columns are found by their quoted header name, so the column order does not matter.
            // Values are compared unquoted.
            Assert.Equal( order.OrderID, row[ Array.IndexOf( header, "\"OrderID\"" ) ] );
            Assert.Equal( "Bank Transfer", row[ Array.IndexOf( header, "\"PaymentMethod\"" ) ] );
            // 2 × 10 = 20. Trailing zeros are trimmed so that "20.00" and "20.0000" both match.
            Assert.Equal( "20", row[ Array.IndexOf( header, "\"Subtotal\"" ) ].TrimEnd( '0' ).TrimEnd( '.' ) );
            // Items are exported as UTF-8, unlike the orders.
            string[] itemLines = Encoding.UTF8.GetString( items.ToArray() ).Split( new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries );
            // A header line and one line for the single item.
            Assert.Equal( 2, itemLines.Length );
            Assert.StartsWith( order.OrderItems[ 0 ].OrderItemID + "," + order.OrderID + "," + pen.ProductID + ",2," + pen.Name + "," + pen.Sku, itemLines[ 1 ] );
        }
    }
}
