using System;
using System.Linq;
using Torvalio.Deluxe.Domain.BundlePromotion;
using Torvalio.Deluxe.Domain.Orders;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.WebUI;
using Torvalio.WebUI.Orders;
using Xunit;

namespace Torvalio.Tests
{
    /// <summary>
    /// Cart tests add through the same service the storefront uses, so stock rules apply as they do
    /// at checkout.
    /// </summary>
    public class CartTests
    {
        private readonly Cart _cart;
        private readonly CartAddItemService _adder;
        private string _error;
        private int _stock;

        public CartTests()
        {
            Storefront.BeginRequest();
            _cart = StoreContext.ShoppingCart;
            _adder = new CartAddItemService( StoreContext.Culture, _cart );
        }

        /// <summary>
        /// Adds a freshly read copy of the product and keeps the error text and remaining stock for
        /// the asserts.
        /// </summary>
        private bool Add( Product product, ProductKitItemValueCollection kit, int quantity, CartItemGiftDetails gift )
        {
            return _adder.AddToCart( Storefront.Reload( product ), OptionItemValueCollection.Null, kit, quantity, gift, 0,
                out _error, out _stock );
        }

        /// <summary>
        /// A kit part that needs perKit units of the product for each kit added.
        /// </summary>
        private static ProductKitItemValue KitPart( Product part, int perKit )
        {
            ProductKitItem item = new ProductKitItem();
            item.ProductID = part.ProductID;
            item.Quantity = perKit;
            return new ProductKitItemValue( item, ProductKitGroup.ProductKitGroupType.Radio, "", perKit );
        }

        [Fact]
        public void ProductsKitsAndGiftCertificatesGoIntoTheCartWithinTheirStock()
        {
            // Three pens are in stock.
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 4, 3, 0, "0" );
            Product part = Storefront.SaveProduct( Storefront.Unique( "Part" ), 1, 5, 0, "0" );
            Product kit = Storefront.SaveProduct( Storefront.Unique( "Kit" ), 30, 10, 0, "0" );
            kit.IsProductKit = true;
            kit = DataAccessContext.ProductRepository.Save( kit );
            GiftCertificateProduct card = new GiftCertificateProduct( Storefront.Culture );
            card.Name = card.Sku = Storefront.Unique( "Card" );
            card.IsFixedPrice = false;
            card.IsElectronic = true;
            card.UseInventory = false;
            card = (GiftCertificateProduct)DataAccessContext.ProductRepository.Save( card );
            ProductKitItemValueCollection parts = new ProductKitItemValueCollection { KitPart( part, 2 ) };

            Assert.True( Add( pen, ProductKitItemValueCollection.Null, 2, CartItemGiftDetails.Null ) );
            // Two more pens would make four of the three in stock; the failed add leaves the cart
            // unchanged and reports 1 still available.
            Assert.False( Add( pen, ProductKitItemValueCollection.Null, 2, CartItemGiftDetails.Null ) );
            Assert.Equal( 1, _stock );
            // Three kits need six parts of the five in stock.
            Assert.False( Add( kit, parts, 3, CartItemGiftDetails.Null ) );
            // A kit refused for a part's stock reports that part's name.
            Assert.Equal( part.Name, _error );
            Assert.True( Add( kit, parts, 2, CartItemGiftDetails.Null ) );
            // The card has no fixed price, so its line is priced at the 25 given in the gift
            // details.
            Assert.True( Add( card, ProductKitItemValueCollection.Null, 1, new CartItemGiftDetails( "Bo", "Enjoy", false, 25 ) ) );

            WholesaleStatus retail = WholesaleStatus.Null;
            Assert.Equal( new[] { 2, 2, 1 }, _cart.CartItems.Select( i => i.Quantity ) );
            Assert.Equal( 2, _cart.GetNumberOfItems( pen.ProductID ) );
            // Two kits with two parts each hold 4 parts, counted even though no part line is in
            // the cart.
            Assert.Equal( 4, _cart.GetNumberOfItems( part.ProductID ) );
            Assert.True( _cart.CartItems[ 1 ].IsProductKit );
            Assert.True( _cart.CartItems[ 2 ].IsGiftCertificate );
            // Pens 2 x 4, kits 2 x 30, card 25.
            Assert.Equal( 8 + 60 + 25m, _cart.GetSubtotal( retail ) );
        }

        [Fact]
        public void AdminAddsAtAnEnteredPrice()
        {
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 4, 10, 0, "0" );

            Assert.True( _adder.AddToCartByAdmin( Storefront.Reload( pen ), OptionItemValueCollection.Null, 3,
                CartItemGiftDetails.Null, 0, 2.5m, Store.RegularStoreID, out _error, out _stock, false ) );
            // An entered price of 0 keeps the catalog price of 4.
            Assert.True( _adder.AddToCartByAdmin( Storefront.Reload( pen ), OptionItemValueCollection.Null, 1,
                CartItemGiftDetails.Null, 0, 0, Store.RegularStoreID, out _error, out _stock, false ) );

            Assert.Equal( new[] { 2.5m, 4m }, _cart.CartItems.Select( i => i.GetCheckoutUnitPrice( WholesaleStatus.Null ) ) );
            // 3 x 2.5 + 1 x 4 = 11.5.
            Assert.Equal( 11.5m, _cart.GetSubtotal( WholesaleStatus.Null ) );
        }

        [Fact]
        public void UnitsHeldInACartPromotionCountAgainstStock()
        {
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 4, 3, 0, "0" );
            Product bundle = Storefront.SaveProduct( Storefront.Unique( "Bundle" ), 9, 10, 0, "0" );
            PromotionSelected selected = new PromotionSelected();
            selected.PromotionSelectedItems.Add( new PromotionSelectedItem { ProductID = pen.ProductID, Quantity = 1 } );
            // Two bundles each holding one pen keep 2 of the 3 pens.
            _cart.AddItem( new CartItemPromotion( _cart.CartID, Storefront.Reload( bundle ), 2, selected ) );

            // Only 1 pen is left beside the 2 held by the bundles.
            Assert.False( Add( pen, ProductKitItemValueCollection.Null, 2, CartItemGiftDetails.Null ) );
            Assert.Equal( 1, _stock );
            Assert.True( Add( pen, ProductKitItemValueCollection.Null, 1, CartItemGiftDetails.Null ) );
        }

        [Fact]
        public void RecurringLineIsShownWithItsTrialAndRegularCharges()
        {
            // The plan's regular price is 10 and its single trial cycle costs 2.
            Product plan = Storefront.SaveProduct( Storefront.Unique( "Plan" ), 10, 10, 1, "0" );
            plan.IsRecurring = true;
            plan.ProductRecurring = new ProductRecurring { RecurringInterval = 1, RecurringIntervalUnit = "Month",
                RecurringNumberOfCycles = 12, RecurringNumberOfTrialCycles = 1, RecurringTrialAmount = 2 };
            plan = DataAccessContext.ProductRepository.Save( plan );
            Add( plan, ProductKitItemValueCollection.Null, 1, CartItemGiftDetails.Null );
            CheckoutDetails checkout = StoreContext.CheckoutDetails;
            checkout.SetShipping( ShippingFactory.CreateShipping(
                Storefront.SaveShippingOption( FixedShippingMethod.ShippingOptionTypeName, 5, 0, 0 ).ShippingID ) );
            CartDisplayService display = new CartDisplayService();

            string body = display.GetCheckoutTooltipBody( checkout, _cart.SeparateCartItemGroups()[ 0 ], Customer.Null, StoreContext.Currency );

            OrderAmountPackage package = new OrderCalculator().CalculatePackage( checkout, _cart.SeparateCartItemGroups()[ 0 ], Customer.Null );
            // Each total adds the shipping of 5: trial 2 + 5 = 7, regular 10 + 5 = 15.
            Assert.Equal( new[] { 7m, 15m }, new[] { package.RecurringTrialAmount.Total, package.RecurringRegularAmount.Total } );
            Assert.Equal( "[$RecurringTooltipMainText]", display.GetCheckoutTooltipMainText() );
            // The texts are returned as unresolved placeholder keys, so the expected strings are
            // those keys.
            Assert.Equal( "[$RecurringProductDescription]\n[$RecurringOrderPriceDescription]\n\n" +
                "[$TrialShippingCostLabel] $5.00\n\n[$RegularShippingCostLabel] $5.00\n", body.Replace( Environment.NewLine, "\n" ) );
        }

        [Fact]
        public void EachInputListValueBecomesALineOfItsOwnQuantity()
        {
            OptionGroup colors = new OptionGroup( Storefront.Culture );
            colors.Name = Storefront.Unique( "Colors" );
            colors.Type = OptionGroup.OptionGroupType.InputList;
            colors = DataAccessContext.OptionGroupRepository.Save( colors );
            OptionItemValueCollection options = new OptionItemValueCollection();
            foreach ( string[] entry in new[] { new[] { "Red", "2" }, new[] { "Blue", "3" } } )
            {
                OptionItem item = new OptionItem( Storefront.Culture );
                item.OptionGroupID = colors.OptionGroupID;
                item.Name = entry[ 0 ];
                options.Add( new OptionItemValue( DataAccessContext.OptionItemRepository.Save( item ),
                    OptionGroup.OptionGroupType.InputList, entry[ 1 ], false ) );
            }
            Product pen = Storefront.SaveProduct( Storefront.Unique( "Pen" ), 4, 10, 0, "0" );
            pen.AddOptionGroup( colors, false );
            pen = DataAccessContext.ProductRepository.Save( pen );

            // The quantity of 1 is not used; each input list value brings its own quantity.
            Assert.True( _adder.AddToCart( Storefront.Reload( pen ), options, ProductKitItemValueCollection.Null, 1,
                CartItemGiftDetails.Null, 0, out _error, out _stock ) );

            Assert.Equal( new[] { 2, 3 }, _cart.CartItems.Select( i => i.Quantity ) );
            Assert.Equal( new[] { "Red", "Blue" }, _cart.CartItems.Select( i => i.Options.Single().Name ) );
        }

        [Fact]
        public void InputListValuesTogetherStayWithinTheStockOfTheirSharedOption()
        {
            OptionGroup sizes = new OptionGroup( Storefront.Culture );
            sizes.Name = Storefront.Unique( "Sizes" );
            sizes.Type = OptionGroup.OptionGroupType.DropDown;
            sizes = DataAccessContext.OptionGroupRepository.Save( sizes );
            OptionItem large = new OptionItem( Storefront.Culture );
            large.OptionGroupID = sizes.OptionGroupID;
            large.Name = "Large";
            large = DataAccessContext.OptionItemRepository.Save( large );
            OptionGroup colors = new OptionGroup( Storefront.Culture );
            colors.Name = Storefront.Unique( "Colors" );
            colors.Type = OptionGroup.OptionGroupType.InputList;
            colors = DataAccessContext.OptionGroupRepository.Save( colors );
            OptionItemValueCollection options = new OptionItemValueCollection();
            options.Add( new OptionItemValue( large, OptionGroup.OptionGroupType.DropDown, "", true ) );
            foreach ( string name in new[] { "Red", "Blue" } )
            {
                OptionItem item = new OptionItem( Storefront.Culture );
                item.OptionGroupID = colors.OptionGroupID;
                item.Name = name;
                options.Add( new OptionItemValue( DataAccessContext.OptionItemRepository.Save( item ),
                    OptionGroup.OptionGroupType.InputList, "3", false ) );
            }
            Product shirt = Storefront.SaveProduct( Storefront.Unique( "Shirt" ), 4, 10, 0, "0" );
            shirt.AddOptionGroup( sizes, true );
            shirt.AddOptionGroup( colors, false );
            // Stock is kept for the Large size, which both colors share.
            shirt.SetStock( 5, large.OptionItemID );
            shirt = DataAccessContext.ProductRepository.Save( shirt );

            // 3 Red and 3 Blue are each within the 5 Large shirts, but not together.
            Assert.False( _adder.AddToCart( Storefront.Reload( shirt ), options, ProductKitItemValueCollection.Null, 1,
                CartItemGiftDetails.Null, 0, out _error, out _stock ) );
            // The add is all or nothing: neither color line is left in the cart.
            Assert.Empty( _cart.CartItems );
        }
    }
}
