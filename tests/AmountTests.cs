using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Shipping.RealTime;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.WebUI;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Amount tests share the cart and checkout of the request begun in the constructor, so each
    /// test starts from a fresh request.
    /// </summary>
    public class AmountTests
    {
        private readonly Cart _cart;
        private readonly CheckoutDetails _checkout;

        public AmountTests()
        {
            Storefront.BeginRequest();
            _cart = StoreContext.ShoppingCart;
            _checkout = StoreContext.CheckoutDetails;
            // Every test prices against an address in the taxed state unless it sets another
            // address before calculating.
            _checkout.SetShippingDetails( Storefront.Address( Storefront.StateTaxed ) );
        }

        /// <summary>
        /// Prices the current cart with the given option as the checkout's shipping method, for a
        /// customer with no wholesale status.
        /// </summary>
        private OrderAmount Calculate( ShippingOption option )
        {
            _checkout.SetShipping( ShippingFactory.CreateShipping( option.ShippingID ) );
            return new OrderCalculator().Calculate( _checkout, _cart.SeparateCartItemGroups(), Customer.Null );
        }

        /// <summary>
        /// Saves a zone holding one country and state entry with an empty zip code.
        /// </summary>
        private static ShippingZoneGroup SaveZone( string country, string state )
        {
            ShippingZoneGroup zone = new ShippingZoneGroup();
            zone.ZoneName = Storefront.Unique( "Zone" );
            zone.ZoneItem.Add( new ShippingZoneItem { CountryCode = country, StateCode = state, ZipCode = "" } );
            return DataAccessContext.ShippingZoneGroupRepository.Save( zone );
        }

        [Fact]
        public void EachCustomShippingMethodPricesTheCartLeavingFreeShippingItemsOut()
        {
            // Pens cost 10 and weigh 2, so three pens are a subtotal of 30 and a weight of 6.
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), 10, 10, 2, "0" ) ), 3 );
            Product crate = Storefront.SaveProduct( Storefront.Unique( "Crate" ), 50, 10, 10, "0" );
            // The free shipping flag is set before the save, so the stored crate carries it into
            // the cart.
            crate.FreeShippingCost = true;
            _cart.AddItem( DataAccessContext.ProductRepository.Save( crate ), 1 );
            ShippingOption byWeight = Storefront.SaveShippingOption( ByWeightShippingMethod.ShippingOptionTypeName, 0, 0, 0 );
            // Weights up to 5 pay 3 and anything heavier pays 9, so the pens' weight of 6 falls in
            // the second band.
            DataAccessContext.ShippingWeightRateRepository.Save( new ShippingWeightRate { ShippingID = byWeight.ShippingID, ToWeight = 5, WeightRate = 3 } );
            DataAccessContext.ShippingWeightRateRepository.Save( new ShippingWeightRate { ShippingID = byWeight.ShippingID, ToWeight = ShippingWeightRate.MaxWeight, WeightRate = 9 } );
            ShippingOption byTotal = Storefront.SaveShippingOption( ByOrderTotalShippingMethod.ShippingOptionTypeName, 0, 0, 0 );
            // Totals up to 20 pay 2.5 and above that pay 5, so the counted 30 gives 5 while the
            // full 80 would give the same band.
            DataAccessContext.ShippingOrderTotalRateRepository.Save( new ShippingOrderTotalRate { ShippingID = byTotal.ShippingID, ToOrderTotal = 20, OrderTotalRate = 2.5m } );
            DataAccessContext.ShippingOrderTotalRateRepository.Save( new ShippingOrderTotalRate { ShippingID = byTotal.ShippingID, ToOrderTotal = ShippingOrderTotalRate.MaxOrderTotal, OrderTotalRate = 5 } );

            // Three pens (weight 6, subtotal 30) count; the crate ships free.
            Assert.Equal( 7m, Calculate( Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 7, 0, 0 ) ).ShippingCost );
            // The per-item option charges 4 for the first pen and 1 for each further one: 4 + 1 +
            // 1 = 6.
            Assert.Equal( 6m, Calculate( Storefront.SaveShippingOption( PerItemShippingMethod.ShippingOptionTypeName, 0, 4, 1 ) ).ShippingCost );
            Assert.Equal( 9m, Calculate( byWeight ).ShippingCost );
            Assert.Equal( 5m, Calculate( byTotal ).ShippingCost );
            // The crate stays in the subtotal (30 + 50 = 80); it is left out only when shipping is
            // priced.
            Assert.Equal( 80m, Calculate( byTotal ).Subtotal );
        }

        [Fact]
        public void HandlingFeeIsChargedWithShippingAndDroppedOverTheFreeShippingValue()
        {
            // The handling fee asserted below is charged with this configuration switched on.
            Storefront.SetConfigs( "HandlingFeeEnabled", "True" );
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), 10, 10, 1, "0" ) ), 3 );
            ShippingOption option = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 7, 0, 0 );
            option.HandlingFee = 1.5m;
            option.FreeShipping = true;
            option.FreeShippingValue = 40;
            // The option is saved again so the calculator reads the fee and free shipping settings
            // from the store.
            option = DataAccessContext.ShippingOptionRepository.Save( option );

            OrderAmount charged = Calculate( option );
            // A fourth pen brings the subtotal to exactly 40, so a subtotal equal to the free
            // shipping value already ships free.
            _cart.AddItem( _cart.CartItems[ 0 ].Product, 1 );
            OrderAmount free = Calculate( option );

            // 30 for the pens + 7 shipping + 1.5 handling = 38.5.
            Assert.Equal( new[] { 7m, 1.5m, 38.5m }, new[] { charged.ShippingCost, charged.HandlingFee, charged.Total } );
            // Once shipping is free, the handling fee is dropped with it and the total is the
            // subtotal alone.
            Assert.Equal( new[] { 0m, 0m, 40m }, new[] { free.ShippingCost, free.HandlingFee, free.Total } );
        }

        [Fact]
        public void ShippingZonesLimitWhereAnOptionShips()
        {
            ShippingOption option = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 7, 0, 0 );
            option.AllowedType = ShippingOption.ShippingZoneAllowedType.Allow;
            option.ShippingZone.Add( new ShippingZone( SaveZone( "US", Storefront.StateTaxed ).ZoneGroupID ) );
            option = DataAccessContext.ShippingOptionRepository.Save( option );
            // The option is read back so the zone list checked is the one that was stored.
            ShippingOption read = DataAccessContext.ShippingOptionRepository.GetOne( Storefront.Culture, option.ShippingID );

            Assert.True( read.CanShipTo( Storefront.Address( Storefront.StateTaxed ) ) );
            Assert.False( read.CanShipTo( Storefront.Address( "NY" ) ) );
            // Deny reverses the same zone, so the address that was allowed is now refused.
            read.AllowedType = ShippingOption.ShippingZoneAllowedType.Deny;
            Assert.False( read.CanShipTo( Storefront.Address( Storefront.StateTaxed ) ) );
        }

        [Fact]
        public void TaxFollowsTheCountryAndStateOfTheShippingAddress()
        {
            // The class's own rate of 8 applies in the taxed state; the rule below covers the rest
            // of the US at 5.
            TaxClass tax = Storefront.SaveTaxClass( 8 );
            tax.TaxClassRule.Add( new TaxClassRule { CountryCode = "US", StateCode = "", ZipCode = "", TaxRate = 5 } );
            tax = DataAccessContext.TaxClassRepository.Save( tax );
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), 25, 10, 1, tax.TaxClassID ) ), 2 );
            ShippingOption option = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 0, 0, 0 );

            // Two pens at 25 are 50, so 8% in the taxed state is 4.
            decimal inState = Calculate( option ).Tax;
            _checkout.SetShippingDetails( Storefront.Address( "NY" ) );
            // NY has no rule of its own and falls back to the country-wide 5%: 2.5.
            decimal inCountry = Calculate( option ).Tax;
            _checkout.SetShippingDetails( Storefront.Address( "CA", "ON" ) );
            // This address matches neither rule, so no tax is charged.
            decimal outside = Calculate( option ).Tax;

            Assert.Equal( new[] { 4m, 2.5m, 0m }, new[] { inState, inCountry, outside } );
        }

        [Fact]
        public void PricesIncludingTaxAreSplitIntoPriceAndIncludedTax()
        {
            // With 10% included, a shelf price of 110 is 100 plus 10 of tax.
            Storefront.SetConfigs( "TaxIncludedInPrice", "True", "TaxPercentageIncludedInPrice", "10" );
            TaxClass tax = Storefront.SaveTaxClass( 10 );
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), 110, 10, 1, tax.TaxClassID ) ), 2 );
            // The book is in tax class "0", so its price of 30 is not split.
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Book" ), 30, 10, 1, "0" ) ), 1 );
            ICartItem taxed = _cart.CartItems[ 0 ];

            // 110 - 110 / 1.10 = 10.
            Assert.Equal( 10m, new IncludedTaxCalculator( DataAccessContext.Configurations ).GetAmount( 110, true ) );
            Assert.Equal( 100m, taxed.GetCheckoutUnitPrice( WholesaleStatus.Null ) );
            Assert.Equal( 20m, taxed.GetCheckoutIncludedTaxAmount( WholesaleStatus.Null ) );
            // Two pens at 100 plus the book at 30 = 230.
            Assert.Equal( 230m, _cart.GetSubtotal( WholesaleStatus.Null ) );
            // Two pens at 110 plus the book at 30 = 250.
            Assert.Equal( 250m, _cart.GetSubtotalIncludedTax( WholesaleStatus.Null ) );
        }

        [Fact]
        public void GiftCertificateAndRedeemedPointsComeOffTheTotal()
        {
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), 20, 10, 1, "0" ) ), 2 );
            GiftCertificate gift = new GiftCertificate();
            gift.GiftCertificateCode = Storefront.Unique( "G" );
            // The certificate starts with its whole value left to spend.
            gift.GiftValue = gift.RemainValue = 30;
            gift.IsActive = true;
            // The certificate is created before the checkout looks it up by code.
            DataAccessContext.GiftCertificateRepository.Create( gift );
            _checkout.SetGiftCertificate( gift.GiftCertificateCode );
            // Redeemed points are given as a money amount and show up as PointDiscount.
            _checkout.RedeemPrice = 4;
            ShippingOption option = Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 5, 0, 0 );

            OrderAmount amount = Calculate( option );

            // 40 - 4 points + 5 shipping = 41, of which the certificate pays its 30.
            Assert.Equal( new[] { 40m, 4m, 5m, 30m, 11m },
                new[] { amount.Subtotal, amount.PointDiscount, amount.ShippingCost, amount.GiftCertificate, amount.Total } );
        }

        [Fact]
        public void CartTotalBeforeCheckoutTakesOffTheQuantityAndCouponDiscounts()
        {
            DiscountGroup group = new DiscountGroup();
            group.GroupName = Storefront.Unique( "Qty" );
            group.DiscountType = DiscountGroup.DiscountTypeEnum.Price;
            // One or two mugs get no discount; from three on, each mug is 1 cheaper.
            group.DiscountRules.Add( new DiscountRule { ToItems = 2, Amount = 0 } );
            group.DiscountRules.Add( new DiscountRule { ToItems = DiscountRule.MaxNumberOfItems, Amount = 1 } );
            Product mug = Storefront.SaveProduct( Storefront.Unique( "Mug" ), 8, 10, 1, "0" );
            mug.DiscountGroupID = DataAccessContext.DiscountGroupRepository.Save( group ).DiscountGroupID;
            _cart.AddItem( DataAccessContext.ProductRepository.Save( mug ), 4 );
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), 20, 10, 1, "0" ) ), 1 );
            Coupon coupon = new Coupon();
            coupon.CouponID = Storefront.Unique( "C" );
            coupon.DiscountType = Coupon.DiscountTypeEnum.Price;
            coupon.DiscountAmount = 5;
            coupon.ExpirationType = Coupon.ExpirationTypeEnum.Quantity;
            coupon.ExpirationQuantity = 10;
            // A coupon limited by quantity with uses left still applies.
            coupon = DataAccessContext.CouponRepository.Create( coupon );

            // 4 mugs at 8 less 1 each = 28, the pen 20 less the 5 coupon = 15.
            Assert.Equal( 43m, new OrderCalculator().GetShoppingCartTotal( Customer.Null, _cart.SeparateCartItemGroups(), coupon ) );
            // With no uses left the coupon no longer applies: 28 + 20 = 48.
            coupon.ExpirationQuantity = 0;
            Assert.Equal( 48m, new OrderCalculator().GetShoppingCartTotal( Customer.Null, _cart.SeparateCartItemGroups(), coupon ) );
        }

        /// <summary>
        /// A real-time option whose type names the carrier gateway's stand-in.
        /// </summary>
        private static ShippingOption SaveRealTimeOption( decimal handlingFee )
        {
            // A fresh type name per call keeps the inserted type row from clashing with rows left
            // by earlier runs.
            string typeName = Storefront.Unique( "Carrier" );
            // The type row must exist before an option names it; the gateway class name is
            // assembly qualified so it can be loaded by name.
            DataAccess.ExecuteNonQuery(
                "INSERT INTO ShippingOptionType ( TypeName, DisplayName, IsRealTime, RealTimeGatewayClassName, ProviderClassName ) " +
                "VALUES ( @TypeName, @DisplayName, 1, @Gateway, @Provider );",
                DataAccess.CreateParameterString( typeName ), DataAccess.CreateParameterString( typeName ),
                DataAccess.CreateParameterString( "ShippingGatewayStandIn.StandInShippingGateway, ShippingGatewayStandIn" ),
                DataAccess.CreateParameterString( typeof( RealTimeShippingMethod ).FullName ) );
            // The option's type is the inserted type, which makes it a real-time option.
            ShippingOption option = Storefront.SaveShippingOption( typeName, 0, 0, 0 );
            option.HandlingFee = handlingFee;
            return DataAccessContext.ShippingOptionRepository.Save( option );
        }

        [Fact]
        public void RealTimeQuotesComeFromTheGatewayNamedByTheOptionType()
        {
            _cart.AddItem( Storefront.Reload( Storefront.SaveProduct( Storefront.Unique( "Pen" ), 20, 10, 1.25, "0" ) ), 2 );
            // The option is read back so it carries the gateway named by its stored type.
            ShippingOption option = DataAccessContext.ShippingOptionRepository.GetOne( Storefront.Culture, SaveRealTimeOption( 1 ).ShippingID );
            string error, restriction;

            // Two pens at 20 weighing 1.25 each: 40 is the cart subtotal and 2.5 the weight
            // quoted.
            IList<ShippingChoice> home = option.RequestRealTimeShippingChoices( Storefront.Address( "NY" ), _cart, 40, false,
                Coupon.Null, out error, out restriction );
            // This address has a country but an empty postal code.
            ShippingAddress noZip = new ShippingAddress( new Address( "Ann", "Lee", "", "1 Main St", "", "Fresno", "CA", "", "US", "", "" ), true );
            IList<ShippingChoice> refused = option.RequestRealTimeShippingChoices( noZip, _cart, 40, false,
                Coupon.Null, out error, out restriction );

            // Weight 2.5 is charged as 3 units of 1.50 on a base of 5 at home.
            Assert.Equal( 9.5m, home[ 0 ].ShippingCost );
            // The option's handling fee of 1 comes back with the quote, apart from the shipping
            // cost.
            Assert.Equal( 1m, home[ 0 ].HandlingFee );
            Assert.Empty( refused );
            Assert.Equal( "No rate can be quoted without the country and postal code of the address.", error );

            // The method built from the chosen quote keeps the quoted cost, so the calculator
            // charges 9.5 without asking the gateway again.
            _checkout.SetShipping( option.CreateShippingMethod( home[ 0 ] ) );
            OrderAmount amount = new OrderCalculator().Calculate( _checkout, _cart.SeparateCartItemGroups(), Customer.Null );
            Assert.Equal( 9.5m, amount.ShippingCost );
            // The method's name is the option name followed by the name of the chosen service.
            Assert.Equal( option.ShippingName + " Ground", _checkout.ShippingMethod.Name );
            // The option type's provider class decides which method the factory builds.
            Assert.IsType<RealTimeShippingMethod>( ShippingFactory.CreateShipping( option.ShippingID ) );
        }
    }
}
