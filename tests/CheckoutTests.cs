using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;
using Torvalio.WebUI;
using Torvalio.WebUI.Orders;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Full cart-to-order checkout through the storefront, with amounts worked by hand.
    /// </summary>
    public class CheckoutTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts its own storefront request.
        /// </summary>
        public CheckoutTests()
        {
            Storefront.BeginRequest();
        }

        /// <summary>
        /// Makes a drop-down group holding one item that adds a fixed price. The group comes back
        /// through out so the caller can attach it to a product.
        /// </summary>
        private static OptionItem SaveOption( string groupName, string itemName, decimal priceToAdd, out OptionGroup group )
        {
            group = new OptionGroup( Storefront.Culture );
            group.Name = groupName;
            group.Type = OptionGroup.OptionGroupType.DropDown;
            group = DataAccessContext.OptionGroupRepository.Save( group );
            OptionItem item = new OptionItem( Storefront.Culture );
            item.OptionGroupID = group.OptionGroupID;
            item.Name = itemName;
            item.OptionItemType = OptionItem.PriceType.Price;
            item.PriceToAdd = priceToAdd;
            return DataAccessContext.OptionItemRepository.Save( item );
        }

        /// <summary>
        /// 10% off from five items of a line on.
        /// </summary>
        private static DiscountGroup SaveQuantityDiscount()
        {
            // Rules go in ascending ToItems order: 0% for up to 4 items, then 10% for the rest.
            // For example, 5 mugs at 8 = 40, and 10% of that is 4.
            DiscountGroup group = new DiscountGroup();
            group.GroupName = Storefront.Unique( "Qty" );
            group.DiscountType = DiscountGroup.DiscountTypeEnum.Percentage;
            group.ProductOptionDiscount = true;
            group.DiscountRules.Add( new DiscountRule { ToItems = 4, Percentage = 0 } );
            group.DiscountRules.Add( new DiscountRule { ToItems = DiscountRule.MaxNumberOfItems, Percentage = 10 } );
            return DataAccessContext.DiscountGroupRepository.Save( group );
        }

        private static Coupon SavePercentCoupon( double percent )
        {
            Coupon coupon = new Coupon();
            coupon.CouponID = Storefront.Unique( "C" );
            coupon.DiscountType = Coupon.DiscountTypeEnum.Percentage;
            coupon.Percentage = percent;
            coupon.ExpirationType = Coupon.ExpirationTypeEnum.Date;
            // Expires 30 days ahead, so the coupon is still valid at checkout.
            coupon.ExpirationDate = DateTime.Today.AddDays( 30 );
            return DataAccessContext.CouponRepository.Create( coupon );
        }

        [Fact]
        public void FilledCartChecksOutIntoAnOrderWithTheHandWorkedAmountsAndItsMail()
        {
            TaxClass tax = Storefront.SaveTaxClass( 8 );
            OptionGroup sizes;
            OptionItem large = SaveOption( Storefront.Unique( "Size" ), "Large", 5, out sizes );
            Product shirt = Storefront.SaveProduct( Storefront.Unique( "Shirt" ), 20, 50, 1, tax.TaxClassID );
            shirt.AddOptionGroup( sizes, false );
            shirt = DataAccessContext.ProductRepository.Save( shirt );
            Product mug = Storefront.SaveProduct( Storefront.Unique( "Mug" ), 8, 50, 0.5, tax.TaxClassID );
            mug.DiscountGroupID = SaveQuantityDiscount().DiscountGroupID;
            mug = DataAccessContext.ProductRepository.Save( mug );
            Coupon coupon = SavePercentCoupon( 10 );
            ShippingOption perItem = Storefront.SaveShippingOption( PerItemShippingMethod.ShippingOptionTypeName, 0, 5, 1 );
            Customer customer = Storefront.SaveCustomer();

            Cart cart = StoreContext.ShoppingCart;
            CartAddItemService adder = new CartAddItemService( StoreContext.Culture, cart );
            OptionItemValueCollection options = new OptionItemValueCollection();
            options.Add( new OptionItemValue( large, OptionGroup.OptionGroupType.DropDown, "", false ) );
            string error;
            int stock;
            Assert.True( adder.AddToCart( Storefront.Reload( shirt ), options, ProductKitItemValueCollection.Null, 2,
                CartItemGiftDetails.Null, 0, out error, out stock ) );
            // Five mugs reach the 10% tier of the quantity discount.
            Assert.True( adder.AddToCart( Storefront.Reload( mug ), OptionItemValueCollection.Null, ProductKitItemValueCollection.Null, 5,
                CartItemGiftDetails.Null, 0, out error, out stock ) );

            CheckoutDetails checkout = StoreContext.CheckoutDetails;
            checkout.SetCouponID( coupon.CouponID );
            checkout.SetShippingDetails( Storefront.Address( Storefront.StateTaxed ) );
            checkout.SetBillingDetails( customer.BillingAddress, customer.Email );
            checkout.SetShipping( ShippingFactory.CreateShipping( perItem.ShippingID ) );
            checkout.SetPaymentMethod( DataAccessContext.PaymentOptionRepository.GetOne(
                StoreContext.Culture, "Bank Transfer" ).CreatePaymentMethod() );

            string header, body;
            Assert.True( new OrderValidator().ValidateSubtotal( StoreContext.Currency, customer.GetWholesaleStatus(), cart, out header, out body ) );
            OrderCreateService service = new OrderCreateService( cart, checkout, StoreContext.Culture, StoreContext.Currency, "", "127.0.0.1" );
            OrderAmount amount = service.GetOrderAmount( customer );
            Order placed = service.PlaceOrder( amount, customer, new StoreRetriever(), StoreContext.Culture );

            // Shirt 2 x (20 + 5 Large) = 50, mug 5 x 8 = 40. The mug's quantity discount is 10% of
            // 40 = 4; the 10% coupon skips products with a discount group: 10% of 50 = 5. Per item
            // shipping 5 + 6 x 1 = 11. Tax 8% of (90 - 9) = 6.48. Total 90 - 9 + 11 + 6.48 = 98.48.
            Order order = DataAccessContext.OrderRepository.GetOne( placed.OrderID );
            Assert.Equal( 90m, order.Subtotal );
            Assert.Equal( 9m, order.CouponDiscount );
            Assert.Equal( 11m, order.ShippingCost );
            Assert.Equal( 6.48m, order.Tax );
            Assert.Equal( 98.48m, order.Total );
            Assert.Equal( "Bank Transfer", order.PaymentMethod );
            Assert.Equal( new[] { 2, 5 }, order.OrderItems.Select( i => i.Quantity ) );
            // The shirt's unit price includes the option (20 + 5 = 25). The mug stays at 8 because
            // its quantity discount is not in the unit price.
            Assert.Equal( new[] { 25m, 8m }, order.OrderItems.Select( i => i.UnitPrice ) );

            using ( MailCatcher mail = new MailCatcher() )
            {
                // Mail goes to the catcher's port only when the port is set before sending.
                Storefront.SetConfigs( "SmtpPort", mail.Port.ToString() );
                Storefront.SaveEmailTemplate( "Order Confirmation", "Order [OrderNo]", "<p>[OrderDetails]</p>" );
                new OrderNotifyService( order.OrderID ).SendOrderEmail();

                // The customer's mail comes first and the merchant's copy second; the indexes rely
                // on that order.
                Mail toCustomer = mail.Messages[ 0 ];
                Assert.Equal( customer.Email, toCustomer.To );
                Assert.Equal( "Order " + order.OrderID, toCustomer.Subject );
                Assert.Contains( "Name: " + shirt.Name + ", " + sizes.Name + " : Large (cost +$5.00)<br/>Sku: " + shirt.Sku +
                    "<br/>Quantity: 2<br/>Unit Price: $25.00<br/>Total: $50.00", toCustomer.Body );
                Assert.Contains( "Name: " + mug.Name + "<br/>Sku: " + mug.Sku + "<br/>Quantity: 5<br/>Unit Price: $8.00<br/>Total: $40.00", toCustomer.Body );
                Assert.Contains( "Total: $98.48", toCustomer.Body );
                Assert.Equal( "shop@example.com", mail.Messages[ 1 ].To );
                Assert.Contains( "Merchant Order Confirmation", mail.Messages[ 1 ].Body );
            }
        }

        [Fact]
        public void SubtotalUnderTheStoresMinimumIsRefusedWithTheValidatorsMessage()
        {
            // Minimum 50: 2 pens at 15 = 30 is refused. After 2 more, 4 x 15 = 60 passes.
            Storefront.SetConfigs( "OrderMinimumEnabled", "True", "OrderMinimumAmount", "50" );
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 15, 10, 0, "0" );
            Cart cart = StoreContext.ShoppingCart;
            cart.AddItem( Storefront.Reload( pen ), 2 );

            string header, body;
            bool valid = new OrderValidator().ValidateSubtotal( StoreContext.Currency, WholesaleStatus.Null, cart, out header, out body );

            Assert.False( valid );
            // The validator returns bracketed text keys, not resolved text. The body appends the
            // minimum in the store currency.
            Assert.Equal( "[$ErrorOrderAmountHeader]", header );
            Assert.Equal( "[$ErrorOrderAmountLimitMin] $50.00", body );
            cart.AddItem( Storefront.Reload( pen ), 2 );
            Assert.True( new OrderValidator().ValidateSubtotal( StoreContext.Currency, WholesaleStatus.Null, cart, out header, out body ) );
        }
    }
}
