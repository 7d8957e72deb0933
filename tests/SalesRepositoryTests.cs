using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Users;
using Torvalio.WebServices;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// These tests save through DataAccessContext repositories and read back. Each test makes its
    /// own user names, codes and store IDs, so rows left by earlier runs do not change what a
    /// search returns.
    /// </summary>
    public class SalesRepositoryTests
    {
        public SalesRepositoryTests()
        {
            // The instance is discarded, so only what its constructor does matters here. The
            // repositories below are reached through DataAccessContext, not through this object.
            new TorvalioCartWebServices();
        }

        private static string NewID( string prefix )
        {
            // The prefix plus the first 10 hex digits of a new GUID, e.g. "cu" + "3f9a0c12be"
            // gives a 12-character name that is unique in practice.
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 10 );
        }

        private static string NewStoreID()
        {
            // Six digits, 100000 to 999998, because the upper bound of Next is exclusive. The
            // generator is seeded from a GUID hash, so two calls in the same tick still differ.
            return new Random( Guid.NewGuid().GetHashCode() ).Next( 100000, 999999 ).ToString();
        }

        private static ShippingAddress NewShippingAddress( string alias, string address1 )
        {
            ShippingAddress address = new ShippingAddress(
                new Address( "Dee", "Roe", "Roe Inc", address1, "Unit 2", "Mesa", "AZ", "85201", "US", "555-1", "555-2" ), true );
            address.AliasName = alias;
            return address;
        }

        /// <summary>
        /// Subtotal and PaymentComplete go in with the insert. Processed is set only after the
        /// first Save, so it is stored by a second, updating Save.
        /// </summary>
        private static Order SaveOrder( string storeID, decimal subtotal, bool processed, bool paid )
        {
            Order order = new Order();
            order.UserName = NewID( "ru" );
            order.StoreID = storeID;
            order.Subtotal = subtotal;
            order.PaymentComplete = paid;
            order = DataAccessContext.OrderRepository.Save( order );
            order.Processed = processed;
            return DataAccessContext.OrderRepository.Save( order );
        }

        /// <summary>
        /// This only reorders the arguments of SearchOrder. startIndex and endIndex are zero-based
        /// and inclusive, as the paging test shows.
        /// </summary>
        private static IList<Order> Search( string storeID, SearchFilter filter, OrderCreateExtraFilter extraFilter,
            string sortBy, int startIndex, int endIndex, out int total )
        {
            return DataAccessContext.OrderRepository.SearchOrder(
                sortBy, filter, extraFilter, storeID, startIndex, endIndex, out total );
        }

        [Fact]
        public void CustomerWithShippingAddressIsSavedAndReadBack()
        {
            Customer customer = new Customer();
            customer.UserName = NewID( "cu" );
            customer.Email = "cu@example.com";
            customer.BillingAddress = new Address( "Al", "Poe", "Poe Co", "5 Elm St", "", "Tempe", "AZ", "85281", "US", "555", "" );
            customer.IsWholesale = true;
            customer.WholesaleLevel = 3;
            customer.MerchantNotes = "note";
            customer.StoreIDs = new List<string> { "1" };
            customer.ShippingAddresses.Add( NewShippingAddress( "Office", "9 Oak St" ) );
            customer = DataAccessContext.CustomerRepository.Save( customer );

            Customer read = DataAccessContext.CustomerRepository.GetOne( customer.CustomerID );

            Assert.False( read.IsNull );
            Assert.Equal( customer.UserName, read.UserName );
            Assert.Equal( "Tempe", read.BillingAddress.City );
            Assert.Equal( "Poe Co", read.BillingAddress.Company );
            Assert.True( read.IsWholesale );
            Assert.Equal( 3, read.WholesaleLevel );
            Assert.Equal( "note", read.MerchantNotes );
            Assert.Equal( new[] { "1" }, read.StoreIDs );
            // The user name must map back to the same CustomerID that Save assigned.
            Assert.Equal( customer.CustomerID, DataAccessContext.CustomerRepository.GetIDFromUserName( customer.UserName ) );
            ShippingAddress address = read.ShippingAddresses.Single();
            Assert.Equal( "Office", address.AliasName );
            Assert.Equal( "9 Oak St", address.Address1 );
            Assert.Equal( "555-2", address.Fax );
            Assert.True( address.Residential );
            // The repository stamps the owning CustomerID on each shipping address when it saves
            // the customer.
            Assert.Equal( customer.CustomerID, address.CustomerID );
        }

        [Fact]
        public void SavingACustomerAddsUpdatesAndRemovesItsShippingAddresses()
        {
            Customer customer = new Customer();
            customer.UserName = NewID( "ca" );
            customer.ShippingAddresses.Add( NewShippingAddress( "Old", "1 Old Rd" ) );
            customer.ShippingAddresses.Add( NewShippingAddress( "Kept", "2 Kept Rd" ) );
            customer = DataAccessContext.CustomerRepository.Save( customer );

            // The second Save works on a freshly loaded copy, so it has to reconcile the stored
            // addresses: delete "Old", update "Kept", insert "New".
            Customer loaded = DataAccessContext.CustomerRepository.GetOne( customer.CustomerID );
            loaded.ShippingAddresses.Remove( loaded.ShippingAddresses.Single( a => a.AliasName == "Old" ) );
            loaded.ShippingAddresses.Single( a => a.AliasName == "Kept" ).AliasName = "Renamed";
            loaded.ShippingAddresses.Add( NewShippingAddress( "New", "3 New Rd" ) );
            loaded.Email = "changed@example.com";
            DataAccessContext.CustomerRepository.Save( loaded );

            IList<ShippingAddress> saved = DataAccessContext.CustomerRepository.GetShippingAddressByCustomerID( customer.CustomerID );
            // Sorted because the order in which addresses are read back is not part of what is
            // checked.
            Assert.Equal( new[] { "2 Kept Rd", "3 New Rd" }, saved.Select( a => a.Address1 ).OrderBy( a => a ) );
            Assert.Equal( "Renamed", saved.Single( a => a.Address1 == "2 Kept Rd" ).AliasName );
            Assert.Equal( "changed@example.com", DataAccessContext.CustomerRepository.GetOne( customer.CustomerID ).Email );
        }

        [Fact]
        public void OrderWithItemIsSavedAndReadBack()
        {
            Order order = new Order();
            order.UserName = NewID( "ou" );
            order.CustomerID = "42";
            order.Email = "ou@example.com";
            order.Billing = new Address( "Ed", "Fox", "Fox Ltd", "7 Bay Rd", "", "Napa", "CA", "94558", "US", "555", "" );
            order.Shipping = new ShippingAddress(
                new Address( "Flo", "Fox", "", "8 Bay Rd", "", "Sonoma", "CA", "95476", "US", "", "" ), true );
            order.PaymentMethod = "Check";
            order.PaymentComplete = true;
            order.Status = "New";
            order.Subtotal = 25m;
            order.Tax = 2m;
            order.ShippingCost = 5m;
            order.CouponDiscount = 1m;
            order.StoreID = "1";
            order = DataAccessContext.OrderRepository.Save( order );
            OrderItem item = new OrderItem();
            item.OrderID = order.OrderID;
            item.ProductID = "12";
            item.Name = "Lamp";
            item.Sku = "LMP-1";
            item.Quantity = 2;
            item.UnitPrice = 12.5m;
            DataAccessContext.OrderItemRepository.Save( item );

            Order read = DataAccessContext.OrderRepository.GetOne( order.OrderID );

            Assert.Equal( order.UserName, read.UserName );
            Assert.Equal( "42", read.CustomerID );
            Assert.Equal( "Napa", read.Billing.City );
            Assert.Equal( "Fox Ltd", read.Billing.Company );
            Assert.Equal( "Sonoma", read.Shipping.City );
            Assert.True( read.Shipping.Residential );
            Assert.Equal( "Check", read.PaymentMethod );
            Assert.True( read.PaymentComplete );
            // Total is derived on read: 25 subtotal + 2 tax + 5 shipping - 1 coupon = 31.
            Assert.Equal( 31m, read.Total );
            // OrderDate is never assigned by the test, so the repository fills it. Only the date
            // part is compared.
            Assert.Equal( DateTime.Today, read.OrderDate.Date );
            OrderItem readItem = read.OrderItems.Single();
            Assert.Equal( item.OrderItemID, readItem.OrderItemID );
            Assert.Equal( "Lamp", readItem.Name );
            Assert.Equal( "LMP-1", readItem.Sku );
            Assert.Equal( "12", readItem.ProductID );
            // ItemSubtotal is derived: 2 x 12.5 = 25.
            Assert.Equal( 25m, readItem.ItemSubtotal );
        }

        [Fact]
        public void OrderItemsAreUpdatedKeepTheirRecurringDetailAndSumIntoTheSubtotal()
        {
            // An empty order is saved only to obtain an OrderID for the items.
            Order order = DataAccessContext.OrderRepository.Save( new Order() );
            OrderItem plain = new OrderItem();
            plain.OrderID = order.OrderID;
            plain.ProductID = "5";
            plain.Name = "Soap";
            plain.Quantity = 1;
            plain.UnitPrice = 4m;
            DataAccessContext.OrderItemRepository.Save( plain );
            OrderItem recurring = new OrderItem();
            recurring.OrderID = order.OrderID;
            recurring.Name = "Box";
            recurring.Quantity = 1;
            recurring.UnitPrice = 10m;
            recurring.RecurringID = "3";
            // A new OrderItem already carries an OrderItemRecurring to fill. The plain item below
            // still reads back with none.
            recurring.OrderItemRecurring.RecurringStatus = "Active";
            recurring.OrderItemRecurring.RecurringPeriod = "Monthly";
            recurring.OrderItemRecurring.UpdateTime = new DateTime( 2024, 5, 6 );
            DataAccessContext.OrderItemRepository.Save( recurring );

            // Saving the same item again updates its row. Quantity and Name change, but ProductID
            // stays "5", as asserted below.
            plain.Quantity = 3;
            plain.Name = "Soap bar";
            plain.ProductID = "6";
            DataAccessContext.OrderItemRepository.Save( plain );

            IList<OrderItem> items = DataAccessContext.OrderItemRepository.GetByOrderID( order.OrderID );
            // Items come back in the order they were first saved, not the order they were last
            // updated.
            Assert.Equal( new[] { "Soap bar", "Box" }, items.Select( i => i.Name ) );
            Assert.Equal( 3, items[ 0 ].Quantity );
            Assert.Equal( "5", items[ 0 ].ProductID );
            Assert.Null( items[ 0 ].OrderItemRecurring );
            Assert.Equal( "3", items[ 1 ].RecurringID );
            // The recurring detail is keyed by the item's own OrderItemID.
            Assert.Equal( items[ 1 ].OrderItemID, items[ 1 ].OrderItemRecurring.OrderItemID );
            Assert.Equal( "Monthly", items[ 1 ].OrderItemRecurring.RecurringPeriod );
            Assert.Equal( new DateTime( 2024, 5, 6 ), items[ 1 ].OrderItemRecurring.UpdateTime );
            // 3 x 4 + 1 x 10 = 22, so the subtotal reflects the updated quantity of the plain
            // item.
            Assert.Equal( 22m, DataAccessContext.OrderItemRepository.GetSubtotal( order.OrderID ) );
        }

        [Fact]
        public void OrderSearchPagesWithinAStoreAndFiltersAndSortsByTheComputedTotal()
        {
            string storeID = NewStoreID();
            // Four orders in one store, and one more in another store. The search must never
            // return that extra order.
            Order[] orders = new[] { 10m, 20m, 30m, 40m }.Select( s => SaveOrder( storeID, s, false, false ) ).ToArray();
            SaveOrder( NewStoreID(), 20m, false, false );
            int total;

            IList<Order> page = Search( storeID, new SearchFilter( SearchFilter.SearchFilterType.None, "", "", "" ),
                new OrderCreateExtraFilter(), "OrderID", 1, 2, out total );
            Assert.Equal( new[] { orders[ 1 ].OrderID, orders[ 2 ].OrderID }, page.Select( o => o.OrderID ) );
            Assert.Equal( 4, total );

            // Total is derived, yet it can be filtered and sorted on. With no tax or shipping it
            // equals the subtotal, so 15..35 keeps 20 and 30, and DESC puts 30 first.
            IList<Order> byTotal = Search( storeID, new SearchFilter( SearchFilter.SearchFilterType.ValueRange, "Total", "15", "35" ),
                new OrderCreateExtraFilter(), "Total DESC", 0, 9, out total );
            Assert.Equal( new[] { orders[ 2 ].OrderID, orders[ 1 ].OrderID }, byTotal.Select( o => o.OrderID ) );
            Assert.Equal( 2, total );
        }

        [Fact]
        public void OrderExtraFilterSelectsByProcessedAndPaymentStatus()
        {
            string storeID = NewStoreID();
            // The subtotals 1, 2, 4 and 8 are distinct powers of two, so any sum shows exactly
            // which orders matched: 12 = 4 + 8.
            Order processedPaid = SaveOrder( storeID, 1m, true, true );
            Order processedUnpaid = SaveOrder( storeID, 2m, true, false );
            Order newPaid = SaveOrder( storeID, 4m, false, true );
            Order newUnpaid = SaveOrder( storeID, 8m, false, false );
            SearchFilter all = new SearchFilter( SearchFilter.SearchFilterType.None, "", "", "" );
            OrderCreateExtraFilter processedNotPaid = new OrderCreateExtraFilter();
            processedNotPaid.ProcessStatus = BoolFilter.ShowTrue;
            processedNotPaid.PaymentStatus = BoolFilter.ShowFalse;
            // A status left unset in OrderCreateExtraFilter does not restrict that status. "paid"
            // matches orders whether or not they are processed.
            OrderCreateExtraFilter notProcessed = new OrderCreateExtraFilter();
            notProcessed.ProcessStatus = BoolFilter.ShowFalse;
            OrderCreateExtraFilter paid = new OrderCreateExtraFilter();
            paid.PaymentStatus = BoolFilter.ShowTrue;
            int total;

            Assert.Equal( new[] { processedUnpaid.OrderID },
                Search( storeID, all, processedNotPaid, "OrderID", 0, 9, out total ).Select( o => o.OrderID ) );
            Assert.Equal( new[] { newPaid.OrderID, newUnpaid.OrderID },
                Search( storeID, all, notProcessed, "OrderID", 0, 9, out total ).Select( o => o.OrderID ) );
            // total holds the count of the most recent search only.
            Assert.Equal( 2, total );
            Assert.Equal( new[] { processedPaid.OrderID, newPaid.OrderID },
                DataAccessContext.OrderRepository.SearchOrder( "OrderID", all, paid, storeID, out total ).Select( o => o.OrderID ) );
            Assert.Equal( 12m, DataAccessContext.OrderRepository.SumOrder( all, notProcessed, storeID ) );
        }

        [Fact]
        public void CouponWithCustomersIsCreatedAndReadBack()
        {
            Coupon coupon = new Coupon();
            coupon.CouponID = NewID( "CO" );
            coupon.DiscountType = Coupon.DiscountTypeEnum.BuyXDiscountYPrice;
            coupon.DiscountAmount = 7.5m;
            coupon.ExpirationType = Coupon.ExpirationTypeEnum.Date;
            coupon.ExpirationDate = new DateTime( 2031, 3, 4 );
            coupon.CustomerFilter = Coupon.CustomerFilterEnum.ByUserNamesOnceOnly;
            coupon.ProductCostType = Coupon.ProductCostTypeEnum.CouponEligibleProducts;
            coupon.FreeShippingType = Coupon.FreeShippingTypeEnum.ShipmentWithMatchingItem;
            coupon.MinimumSubtotal = 50m;
            coupon.MinimumQuantity = 2;
            coupon.PromotionQuantity = 1;
            coupon.RepeatDiscount = true;
            CouponCustomer customer = new CouponCustomer();
            customer.CouponID = coupon.CouponID;
            customer.CustomerUserName = "amy";
            customer.CurrentQuantity = 1;
            coupon.CouponCustomers = new List<CouponCustomer> { customer };
            // Create also stores the attached CouponCustomers, which come back through GetOne.
            DataAccessContext.CouponRepository.Create( coupon );

            Coupon read = DataAccessContext.CouponRepository.GetOne( coupon.CouponID );

            Assert.False( read.IsNull );
            Assert.Equal( Coupon.DiscountTypeEnum.BuyXDiscountYPrice, read.DiscountType );
            Assert.Equal( 7.5m, read.DiscountAmount );
            Assert.Equal( Coupon.ExpirationTypeEnum.Date, read.ExpirationType );
            Assert.Equal( new DateTime( 2031, 3, 4 ), read.ExpirationDate );
            Assert.Equal( Coupon.CustomerFilterEnum.ByUserNamesOnceOnly, read.CustomerFilter );
            Assert.Equal( Coupon.ProductCostTypeEnum.CouponEligibleProducts, read.ProductCostType );
            Assert.Equal( Coupon.FreeShippingTypeEnum.ShipmentWithMatchingItem, read.FreeShippingType );
            Assert.Equal( 50m, read.MinimumSubtotal );
            Assert.Equal( 2, read.MinimumQuantity );
            Assert.True( read.RepeatDiscount );
            CouponCustomer readCustomer = read.CouponCustomers.Single();
            Assert.Equal( "amy", readCustomer.CustomerUserName );
            Assert.Equal( 1, readCustomer.CurrentQuantity );
        }

        [Fact]
        public void GiftCertificateIsCreatedAndReadBack()
        {
            GiftCertificate gift = new GiftCertificate();
            gift.GiftCertificateCode = NewID( "GI" );
            gift.ProductID = "9";
            gift.OrderItemID = "77";
            gift.GiftValue = 100m;
            gift.RemainValue = 60m;
            gift.UrlParameter = NewID( "u" );
            gift.Recipient = "kim@example.com";
            gift.PersonalNote = "Enjoy";
            gift.IsExpirable = true;
            // Set to yesterday with IsExpirable on, so the ExpireStatus computed on read must be
            // Expired.
            gift.ExpireDate = DateTime.Today.AddDays( -1 );
            gift.NeedPhysical = true;
            gift.IsActive = true;
            DataAccessContext.GiftCertificateRepository.Create( gift );

            GiftCertificate read = DataAccessContext.GiftCertificateRepository.GetOne( gift.GiftCertificateCode );

            Assert.False( read.IsNull );
            Assert.Equal( "9", read.ProductID );
            Assert.Equal( "77", read.OrderItemID );
            Assert.Equal( 100m, read.GiftValue );
            Assert.Equal( 60m, read.RemainValue );
            Assert.Equal( "kim@example.com", read.Recipient );
            Assert.Equal( "Enjoy", read.PersonalNote );
            Assert.True( read.NeedPhysical );
            Assert.Equal( DateTime.Today.AddDays( -1 ), read.ExpireDate );
            Assert.Equal( GiftCertificate.ExpirationStatus.Expired, read.ExpireStatus );
            // The URL parameter must resolve back to the certificate's code.
            Assert.Equal( gift.GiftCertificateCode,
                DataAccessContext.GiftCertificateRepository.GetCodeFromUrlParameter( gift.UrlParameter ) );
        }

        [Fact]
        public void QuantityDiscountIsSavedWithItsRulesAndReadBack()
        {
            DiscountGroup group = new DiscountGroup();
            group.GroupName = NewID( "QG" );
            group.DiscountType = DiscountGroup.DiscountTypeEnum.Percentage;
            group.ProductOptionDiscount = true;
            foreach ( int toItems in new[] { 5, 10 } )
            {
                DiscountRule rule = new DiscountRule();
                rule.ToItems = toItems;
                // 2.0 keeps the division in floating point: 5 gives 2.5 and 10 gives 5.0, where 5
                // / 2 would give 2.
                rule.Percentage = toItems / 2.0;
                group.DiscountRules.Add( rule );
            }
            group = DataAccessContext.DiscountGroupRepository.Save( group );

            DiscountGroup read = DataAccessContext.DiscountGroupRepository.GetOne( group.DiscountGroupID );

            Assert.False( read.IsNull );
            Assert.Equal( group.GroupName, read.GroupName );
            Assert.Equal( DiscountGroup.DiscountTypeEnum.Percentage, read.DiscountType );
            Assert.True( read.ProductOptionDiscount );
            // Sorted because the order in which rules are read back is not part of what is
            // checked.
            Assert.Equal( new[] { 5, 10 }, read.DiscountRules.Select( r => r.ToItems ).OrderBy( t => t ) );
            Assert.Equal( 5.0, read.DiscountRules.Single( r => r.ToItems == 10 ).Percentage );
            // Save stamps the new group's ID on every rule.
            Assert.All( read.DiscountRules, r => Assert.Equal( group.DiscountGroupID, r.DiscountGroupID ) );
        }
    }
}
