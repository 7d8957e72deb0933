using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.WebServices;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Coupons;
using Torvalio.WebServices.Customers;
using Torvalio.WebServices.GiftCertificates;
using Torvalio.WebServices.Orders;
using Torvalio.WebServices.QuantityDiscounts;
using Torvalio.WebServices.SearchFilters;
using Torvalio.WebServices.Security;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// These tests call TorvalioCartWebServices with a session ticket, then check the result
    /// directly through DataAccessContext.
    /// </summary>
    public class SalesServiceTests
    {
        private readonly TorvalioCartWebServices _service;
        private readonly string _ticket;

        public SalesServiceTests()
        {
            _service = new TorvalioCartWebServices();
            // Every request below carries this ticket. The last test shows that a ticket the pool
            // did not create is refused.
            _ticket = WcfSessionPool.CreateSession();
        }

        private static string NewID( string prefix )
        {
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 10 );
        }

        /// <summary>
        /// A text search on one field. The 0..99 range is wide enough for the few rows each test
        /// creates.
        /// </summary>
        private static SearchFilterConstraints TextFilter( string fieldName, string value )
        {
            SearchFilterConstraints filter = new SearchFilterConstraints();
            filter.SearchType = SearchFilterConstraints.FilterType.Text;
            filter.FieldName = fieldName;
            filter.Value1 = value;
            filter.Value2 = "";
            filter.StartIndex = 0;
            filter.EndIndex = 99;
            return filter;
        }

        /// <summary>
        /// The order is saved first so that its OrderID can be given to the items. Subtotal is
        /// fixed at 20, whatever the items are.
        /// </summary>
        private static Order SaveOrder( string userName, string city, params string[] itemNames )
        {
            Order order = new Order();
            order.UserName = userName;
            order.Billing = new Address( "Ann", "Lee", "Acme", "1 Main St", "", city, "CA", "90001", "US", "555", "" );
            order.Shipping = new ShippingAddress(
                new Address( "Bob", "Lee", "", "2 Side St", "", city, "CA", "90002", "US", "", "" ), true );
            order.Subtotal = 20m;
            order = DataAccessContext.OrderRepository.Save( order );
            foreach ( string name in itemNames )
            {
                OrderItem item = new OrderItem();
                item.OrderID = order.OrderID;
                item.Name = name;
                item.Quantity = 2;
                item.UnitPrice = 10m;
                DataAccessContext.OrderItemRepository.Save( item );
            }
            return order;
        }

        /// <summary>
        /// Total is expected to come out as Subtotal + Tax = 33. No StoreID is set.
        /// </summary>
        private static OrderConstraints NewOrderConstraints( string userName, string city )
        {
            OrderConstraints order = new OrderConstraints();
            order.UserName = userName;
            order.Email = userName + "@example.com";
            order.Status = "New";
            order.Subtotal = 30m;
            order.Tax = 3m;
            order.OrderDate = DateTime.Today;
            order.UserConversionRate = 1;
            order.Billing = new AddressConstraints();
            order.Billing.FirstName = "Ann";
            order.Billing.City = city;
            order.Shipping = new ShippingAddressConstraints();
            order.Shipping.LastName = "Lee";
            order.Shipping.City = city;
            order.Shipping.IsResidential = true;
            return order;
        }

        private static List<OrderItemConstraints> Items( string name )
        {
            OrderItemConstraints item = new OrderItemConstraints();
            // Every ID field is sent as "0", and the item is added as a new row in both the add
            // and the update tests.
            item.OrderItemID = "0";
            item.ProductID = "0";
            item.GiftRegistryItemID = "0";
            item.RecurringID = "0";
            item.Name = name;
            item.Quantity = 1;
            item.UnitPrice = 5m;
            return new List<OrderItemConstraints> { item };
        }

        /// <summary>
        /// Searches every store (empty store ID) by user name, ordered by OrderID.
        /// </summary>
        private static IList<Order> FindOrders( string userName )
        {
            int total;
            return DataAccessContext.OrderRepository.SearchOrder( "OrderID",
                new SearchFilter( SearchFilter.SearchFilterType.Text, "UserName", userName, "" ),
                new OrderCreateExtraFilter(), "", 0, 99, out total );
        }

        private static Customer SaveCustomer( string userName, bool isWholesale )
        {
            Customer customer = new Customer();
            customer.UserName = userName;
            customer.Email = userName + "@example.com";
            customer.IsWholesale = isWholesale;
            customer.WholesaleLevel = 2;
            customer.BillingAddress = new Address( "Cy", "Doe", "", "3 Hill Rd", "", "Reno", "NV", "89501", "US", "", "" );
            ShippingAddress home = new ShippingAddress(
                new Address( "Cy", "Doe", "", "4 Home Rd", "", "Elko", "NV", "89801", "US", "", "" ), true );
            home.AliasName = "Home";
            customer.ShippingAddresses.Add( home );
            return DataAccessContext.CustomerRepository.Save( customer );
        }

        [Fact]
        public void ListOrdersRunsTheEBayUpdateAndReturnsMatchingOrdersWithAddressesAndItems()
        {
            string userName = NewID( "lo" );
            Order first = SaveOrder( userName, "Fresno", "Pen", "Ink" );
            Order second = SaveOrder( userName, "Irvine", "Pad" );
            // With a token set and the last update time cleared, ListOrders runs the eBay update.
            // The update time is no longer empty afterwards.
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations[ "eBayConfigToken" ], "token" );
            DataAccessContext.ConfigurationRepository.UpdateValue(
                DataAccessContext.Configurations[ "eBayOrderLastestUpdateTime" ], "" );
            // An unchanged maximum OrderID afterwards shows that the update added no orders.
            string maxOrderID = DataAccessContext.OrderRepository.GetMaximumOrderID();

            OrderListRequestMessage request = new OrderListRequestMessage();
            request.Ticket = _ticket;
            // An empty StoreID. The orders saved here have no StoreID either.
            request.StoreID = "";
            request.SearchFilter = TextFilter( "UserName", userName );
            OrderListResponseMessage response = _service.ListOrders( request );

            Assert.Equal( "", response.ErrorMessage );
            // The orders come back in OrderID order, so in the order they were saved, each with
            // its billing, shipping and items.
            Assert.Equal( new[] { first.OrderID, second.OrderID }, response.Orders.Select( o => o.OrderID ) );
            Assert.Equal( "Fresno", response.Orders[ 0 ].Billing.City );
            Assert.Equal( "2 Side St", response.Orders[ 0 ].Shipping.Address1 );
            Assert.True( response.Orders[ 0 ].Shipping.IsResidential );
            Assert.Equal( new[] { "Pen", "Ink" }, response.Orders[ 0 ].OrderItems.Select( i => i.Name ) );
            Assert.Equal( "Irvine", response.Orders[ 1 ].Billing.City );
            Assert.Equal( maxOrderID, DataAccessContext.OrderRepository.GetMaximumOrderID() );
            Assert.NotEqual( "", DataAccessContext.Configurations.GetValue( "eBayOrderLastestUpdateTime" ) );
        }

        [Fact]
        public void AddOrdersStoresEachOrderWithItsAddresses()
        {
            string userName = NewID( "ao" );
            OrderSaveRequestMessage request = new OrderSaveRequestMessage();
            request.Ticket = _ticket;
            request.Orders = new List<OrderConstraints> {
                NewOrderConstraints( userName, "Austin" ), NewOrderConstraints( userName, "Dallas" ) };
            // Only the second order has items, so an order without any is accepted too.
            request.Orders[ 1 ].OrderItems = Items( "Boots" );

            ResponseMessage response = _service.AddOrders( request );

            Assert.Equal( "", response.ErrorMessage );
            IList<Order> saved = FindOrders( userName );
            Assert.Equal( new[] { "Austin", "Dallas" }, saved.Select( o => o.Billing.City ) );
            Assert.Equal( "Ann", saved[ 0 ].Billing.FirstName );
            // Company was never set in the request, yet it reads back as an empty string, not
            // null.
            Assert.Equal( "", saved[ 0 ].Billing.Company );
            Assert.Equal( "Lee", saved[ 1 ].Shipping.LastName );
            Assert.True( saved[ 1 ].Shipping.Residential );
            // 30 subtotal + 3 tax = 33.
            Assert.Equal( 33m, saved[ 1 ].Total );
            Assert.Equal( userName + "@example.com", saved[ 1 ].Email );
            Assert.Equal( "Boots", saved[ 1 ].OrderItems.Single().Name );
        }

        [Fact]
        public void UpdateOrdersSavesKnownOrdersAndReportsUnknownOnesByPosition()
        {
            string userName = NewID( "uo" );
            Order first = SaveOrder( userName, "Boise", "Old" );
            Order second = SaveOrder( userName, "Nampa" );
            OrderConstraints firstUpdate = NewOrderConstraints( userName, "Eagle" );
            firstUpdate.OrderID = first.OrderID;
            firstUpdate.OrderItems = Items( "New" );
            firstUpdate.Processed = true;
            OrderConstraints unknown = NewOrderConstraints( userName, "Nowhere" );
            // No order has this ID. It sits second in the batch so that the error position can be
            // checked.
            unknown.OrderID = "999999999";
            OrderConstraints secondUpdate = NewOrderConstraints( userName, "Meridian" );
            secondUpdate.OrderID = second.OrderID;
            secondUpdate.Status = "Shipped";
            secondUpdate.TrackingNumber = "TRK1";

            OrderSaveRequestMessage request = new OrderSaveRequestMessage();
            request.Ticket = _ticket;
            request.Orders = new List<OrderConstraints> { firstUpdate, unknown, secondUpdate };
            ResponseMessage response = _service.UpdateOrders( request );

            // The position is 1-based and sits in a fixed message text. The orders before and
            // after it are still saved, so one unknown ID does not stop the batch.
            Assert.Equal( "Error: Cannot update order(s) at :2", response.ErrorMessage );
            Order firstSaved = DataAccessContext.OrderRepository.GetOne( first.OrderID );
            Order secondSaved = DataAccessContext.OrderRepository.GetOne( second.OrderID );
            Assert.Equal( "Eagle", firstSaved.Billing.City );
            Assert.True( firstSaved.Processed );
            // The sent items replace the stored ones: "Old" is gone and only "New" remains.
            Assert.Equal( "New", firstSaved.OrderItems.Single().Name );
            Assert.Equal( "Meridian", secondSaved.Shipping.City );
            Assert.Equal( "Shipped", secondSaved.Status );
            Assert.Equal( "TRK1", secondSaved.TrackingNumber );
            // The unknown order was not inserted as a new one.
            Assert.Equal( 2, FindOrders( userName ).Count );
        }

        [Fact]
        public void DeleteOrdersRemovesTheOrdersWithTheirItemsAndGiftCertificates()
        {
            string userName = NewID( "do" );
            Order first = SaveOrder( userName, "Provo", "Card" );
            Order second = SaveOrder( userName, "Ogden", "Mug", "Cup" );
            GiftCertificate gift = new GiftCertificate();
            gift.GiftCertificateCode = NewID( "G" );
            // The certificate hangs off an item of the first order, so deleting the order must
            // remove it too.
            gift.OrderItemID = first.OrderItems[ 0 ].OrderItemID;
            gift.ExpireDate = DateTime.Today;
            DataAccessContext.GiftCertificateRepository.Create( gift );

            OrderDeleteRequestMessage request = new OrderDeleteRequestMessage();
            request.Ticket = _ticket;
            request.OrderID = new List<string> { first.OrderID, second.OrderID };
            ResponseMessage response = _service.DeleteOrders( request );

            Assert.Equal( "", response.ErrorMessage );
            Assert.Empty( FindOrders( userName ) );
            // The items of the second order are gone as well, not only the order rows.
            Assert.Empty( DataAccessContext.OrderItemRepository.GetByOrderID( second.OrderID ) );
            Assert.True( DataAccessContext.GiftCertificateRepository.GetOne( gift.GiftCertificateCode ).IsNull );
        }

        [Fact]
        public void ListCustomersReturnsMatchingCustomersWithTheirShippingAddresses()
        {
            string userName = NewID( "lc" );
            // The "a" and "b" suffixes make both names begin with userName. The Text filter then
            // matches both, so it is not an exact match.
            Customer retail = SaveCustomer( userName + "a", false );
            Customer wholesale = SaveCustomer( userName + "b", true );

            CustomerListRequestMessage request = new CustomerListRequestMessage();
            request.Ticket = _ticket;
            request.SearchFilter = TextFilter( "UserName", userName );
            CustomerListResponseMessage response = _service.ListCustomers( request );

            Assert.Equal( "", response.ErrorMessage );
            // Customers come back in the order they were saved, each with its single shipping
            // address.
            Assert.Equal( new[] { retail.CustomerID, wholesale.CustomerID }, response.Customers.Select( c => c.CustomerID ) );
            Assert.Equal( "Reno", response.Customers[ 0 ].BillingAddress.City );
            Assert.Equal( "Home", response.Customers[ 0 ].ShippingAddress.Single().AliasName );
            Assert.Equal( "Elko", response.Customers[ 1 ].ShippingAddress.Single().City );
            // Each returned shipping address carries the ID of the customer that owns it.
            Assert.Equal( wholesale.CustomerID, response.Customers[ 1 ].ShippingAddress[ 0 ].CustomerID );
            Assert.True( response.Customers[ 1 ].IsWholesale );
        }

        [Fact]
        public void ListWholesalesReturnsOnlyWholesaleCustomers()
        {
            string userName = NewID( "lw" );
            Customer first = SaveCustomer( userName + "a", true );
            // A retail customer between the two wholesale ones must be left out.
            SaveCustomer( userName + "b", false );
            Customer second = SaveCustomer( userName + "c", true );

            CustomerListRequestMessage request = new CustomerListRequestMessage();
            request.Ticket = _ticket;
            request.SearchFilter = TextFilter( "UserName", userName );
            CustomerListResponseMessage response = _service.ListWholesales( request );

            Assert.Equal( "", response.ErrorMessage );
            Assert.Equal( new[] { first.CustomerID, second.CustomerID }, response.Customers.Select( c => c.CustomerID ) );
            // SaveCustomer always sets WholesaleLevel to 2.
            Assert.Equal( 2, response.Customers[ 1 ].WholesaleLevel );
        }

        [Fact]
        public void ListGiftCertificatesReturnsCertificatesOfOrderedItems()
        {
            string code = NewID( "GC" );
            Order order = SaveOrder( NewID( "lg" ), "Tulsa", "Gift A", "Gift B" );
            IList<OrderItem> items = order.OrderItems;
            for ( int i = 0; i < 2; i++ )
            {
                GiftCertificate gift = new GiftCertificate();
                // The codes end in "0" and "1", and both begin with the filter value.
                gift.GiftCertificateCode = code + i;
                gift.OrderItemID = items[ i ].OrderItemID;
                // 50 and 51, so a value of 51 identifies the second certificate.
                gift.GiftValue = 50m + i;
                gift.RemainValue = 40m;
                gift.Recipient = "r" + i + "@example.com";
                gift.IsActive = true;
                gift.ExpireDate = new DateTime( 2030, 1, 2 );
                DataAccessContext.GiftCertificateRepository.Create( gift );
            }

            GiftCertificateListRequestMessage request = new GiftCertificateListRequestMessage();
            request.Ticket = _ticket;
            request.SearchFilter = TextFilter( "GiftCertificateCode", code );
            GiftCertificateListResponseMessage response = _service.ListGiftCertificates( request );

            Assert.Equal( "", response.ErrorMessage );
            Assert.Equal( new[] { code + "0", code + "1" }, response.GiftCertificates.Select( g => g.GiftCertificateCode ) );
            Assert.Equal( 51m, response.GiftCertificates[ 1 ].GiftValue );
            Assert.Equal( items[ 1 ].OrderItemID, response.GiftCertificates[ 1 ].OrderItemID );
            Assert.Equal( "r0@example.com", response.GiftCertificates[ 0 ].Recipient );
            Assert.True( response.GiftCertificates[ 0 ].IsActive );
            Assert.Equal( new DateTime( 2030, 1, 2 ), response.GiftCertificates[ 0 ].ExpireDate );
        }

        [Fact]
        public void ListCouponsReturnsMatchingCoupons()
        {
            string code = NewID( "CP" );
            for ( int i = 0; i < 2; i++ )
            {
                Coupon coupon = new Coupon();
                coupon.CouponID = code + i;
                coupon.DiscountType = Coupon.DiscountTypeEnum.Percentage;
                // 10 and 11, so 11 identifies the second coupon.
                coupon.Percentage = 10 + i;
                coupon.ExpirationType = Coupon.ExpirationTypeEnum.Quantity;
                coupon.ExpirationQuantity = 5;
                coupon.ExpirationDate = DateTime.Today;
                coupon.ProductFilter = Coupon.ProductFilterEnum.ByProductIDs;
                coupon.ProductIDs = "1,2";
                DataAccessContext.CouponRepository.Create( coupon );
            }

            CouponListRequestMessage request = new CouponListRequestMessage();
            request.Ticket = _ticket;
            request.SearchFilter = TextFilter( "CouponID", code );
            CouponListResponseMessage response = _service.ListCoupons( request );

            Assert.Equal( "", response.ErrorMessage );
            Assert.Equal( new[] { code + "0", code + "1" }, response.Coupons.Select( c => c.CouponID ) );
            Assert.Equal( 11, response.Coupons[ 1 ].Percentage );
            Assert.Equal( Coupon.DiscountTypeEnum.Percentage, response.Coupons[ 1 ].DiscountType );
            Assert.Equal( Coupon.ExpirationTypeEnum.Quantity, response.Coupons[ 0 ].ExpirationType );
            Assert.Equal( Coupon.ProductFilterEnum.ByProductIDs, response.Coupons[ 0 ].ProductFilter );
            Assert.Equal( "1,2", response.Coupons[ 0 ].ProductIDs );
        }

        [Fact]
        public void ListQuantityDiscountsReturnsGroupsWithTheirRules()
        {
            string name = NewID( "QD" );
            for ( int i = 0; i < 2; i++ )
            {
                DiscountGroup group = new DiscountGroup();
                group.GroupName = name + i;
                group.DiscountType = DiscountGroup.DiscountTypeEnum.Price;
                DiscountRule rule = new DiscountRule();
                // 5 and 6, so 6 identifies the second group's rule.
                rule.ToItems = 5 + i;
                rule.Amount = 1.5m;
                group.DiscountRules.Add( rule );
                DataAccessContext.DiscountGroupRepository.Save( group );
            }

            QuantityDiscountListRequestMessage request = new QuantityDiscountListRequestMessage();
            request.Ticket = _ticket;
            request.SearchFilter = TextFilter( "GroupName", name );
            QuantityDiscountListResponseMessage response = _service.ListQuantityDiscounts( request );

            Assert.Equal( "", response.ErrorMessage );
            Assert.Equal( new[] { name + "0", name + "1" }, response.QuantityDiscounts.Select( q => q.GroupName ) );
            Assert.Equal( DiscountGroup.DiscountTypeEnum.Price, response.QuantityDiscounts[ 0 ].DiscountType );
            Assert.Equal( 6, response.QuantityDiscounts[ 1 ].DiscountRules.Single().ToItems );
            Assert.Equal( 1.5m, response.QuantityDiscounts[ 1 ].DiscountRules[ 0 ].Amount );
            Assert.Equal( response.QuantityDiscounts[ 1 ].DiscountGroupID, response.QuantityDiscounts[ 1 ].DiscountRules[ 0 ].DiscountGroupID );
        }

        [Fact]
        public void EveryOperationRefusesAnUnknownTicket()
        {
            // A new GUID that was not created through WcfSessionPool, so it names no session.
            string ticket = Guid.NewGuid().ToString();
            string userName = NewID( "wt" );
            Order order = SaveOrder( userName, "Salem" );
            OrderListRequestMessage listOrders = new OrderListRequestMessage();
            listOrders.Ticket = ticket;
            listOrders.SearchFilter = TextFilter( "UserName", userName );
            OrderSaveRequestMessage addOrders = new OrderSaveRequestMessage();
            addOrders.Ticket = ticket;
            addOrders.Orders = new List<OrderConstraints> { NewOrderConstraints( userName, "Bend" ) };
            OrderSaveRequestMessage updateOrders = new OrderSaveRequestMessage();
            updateOrders.Ticket = ticket;
            updateOrders.Orders = new List<OrderConstraints> { NewOrderConstraints( userName, "Bend" ) };
            // This points at a real order, so a refused update or delete shows in that order
            // staying unchanged.
            updateOrders.Orders[ 0 ].OrderID = order.OrderID;
            OrderDeleteRequestMessage deleteOrders = new OrderDeleteRequestMessage();
            deleteOrders.Ticket = ticket;
            deleteOrders.OrderID = new List<string> { order.OrderID };
            CustomerListRequestMessage customers = new CustomerListRequestMessage();
            customers.Ticket = ticket;
            customers.SearchFilter = TextFilter( "UserName", "" );
            GiftCertificateListRequestMessage gifts = new GiftCertificateListRequestMessage();
            gifts.Ticket = ticket;
            gifts.SearchFilter = TextFilter( "GiftCertificateCode", "" );
            CouponListRequestMessage coupons = new CouponListRequestMessage();
            coupons.Ticket = ticket;
            coupons.SearchFilter = TextFilter( "CouponID", "" );
            QuantityDiscountListRequestMessage discounts = new QuantityDiscountListRequestMessage();
            discounts.Ticket = ticket;
            discounts.SearchFilter = TextFilter( "GroupName", "" );

            OrderListResponseMessage orderList = _service.ListOrders( listOrders );
            CustomerListResponseMessage customerList = _service.ListCustomers( customers );
            // The same request is reused, so ListWholesales is refused on the ticket alone.
            CustomerListResponseMessage wholesaleList = _service.ListWholesales( customers );
            GiftCertificateListResponseMessage giftList = _service.ListGiftCertificates( gifts );
            CouponListResponseMessage couponList = _service.ListCoupons( coupons );
            QuantityDiscountListResponseMessage discountList = _service.ListQuantityDiscounts( discounts );
            string[] messages = {
                orderList.ErrorMessage,
                _service.AddOrders( addOrders ).ErrorMessage,
                _service.UpdateOrders( updateOrders ).ErrorMessage,
                _service.DeleteOrders( deleteOrders ).ErrorMessage,
                customerList.ErrorMessage, wholesaleList.ErrorMessage, giftList.ErrorMessage,
                couponList.ErrorMessage, discountList.ErrorMessage };

            // Every operation fails with the same fixed text. The list fields are null, not empty
            // lists.
            Assert.All( messages, m => Assert.Equal( "Error: Authentication is failed.", m ) );
            Assert.Null( orderList.Orders );
            Assert.Null( customerList.Customers );
            Assert.Null( wholesaleList.Customers );
            Assert.Null( giftList.GiftCertificates );
            Assert.Null( couponList.Coupons );
            Assert.Null( discountList.QuantityDiscounts );
            // Exactly one order with the original city remains. Add inserted nothing, and neither
            // update nor delete was applied.
            Assert.Equal( "Salem", FindOrders( userName ).Single().Billing.City );
        }
    }
}
