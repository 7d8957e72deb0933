/*
 * Represents one product line in a cart: a product, a quantity, the chosen option values, gift
 * details and an optional custom unit price. Many read-only properties simply forward to the
 * Product. Pricing starts in GetShoppingCartUnitPrice, which picks a base price and adds the
 * option surcharge. GetCheckoutUnitPrice, GetSubtotal and GetCheckoutIncludedTaxAmount build on
 * that price and use an IncludedTaxCalculator to separate included tax. For recurring products,
 * the name and tooltip text are assembled as HTML fragments from the product's recurring settings.
 * ValidateReferredObjects checks the repositories to confirm that the product and its option items
 * still exist and match the product's option groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    public class CartItem : ICartItem
    {
        #region Private_Variables
        /// <summary>
        /// A new GUID string is generated for every instance. Constructors that take no cartItemID
        /// keep this generated value, and the others overwrite it.
        /// </summary>
        private string _cartItemID = Guid.NewGuid().ToString();
        private string _cartID = String.Empty;
        private Product _product;
        private int _quantity;
        private CartItemGiftDetails _giftDetails;
        private OptionItemValueCollection _options;
        private decimal _productCustomPrice;
        /// <summary>
        /// Read only when IsEnterPrice is true and the product is not a custom-price product. See
        /// GetShoppingCartUnitPrice.
        /// </summary>
        private decimal _enteredPrice = 0.0m;
        private bool _isEnterPrice = false;
        /// <summary>
        /// Only the property setter changes this, and every constructor leaves it false.
        /// IsShippable treats a subscriptionable item as not shippable.
        /// </summary>
        private bool _isSubscriptionable = false;
        #endregion
        #region Constructors
        /// <summary>
        /// For NullCartItem: every field keeps its default.
        /// </summary>
        protected CartItem()
        {
        }

        /// <summary>
        /// Copies the ID, cart ID, product, quantity, gift details, options and custom price. The
        /// entered price, IsEnterPrice and IsSubscriptionable keep their field defaults. The gift
        /// details object is shared with the source item, not duplicated.
        /// </summary>
        public CartItem( CartItem cartItem )
        {
            _cartItemID = cartItem._cartItemID;
            _cartID = cartItem._cartID;
            _product = cartItem._product;
            _quantity = cartItem._quantity;
            _giftDetails = cartItem._giftDetails;
            _options = cartItem._options;
            _productCustomPrice = cartItem._productCustomPrice;
        }

        /// <summary>
        /// Rebuilds an item with a known ID. The custom unit price is set to 0.
        /// </summary>
        public CartItem(
            string cartItemID,
            string cartID,
            Product product,
            int quantity,
            OptionItemValueCollection options,
            CartItemGiftDetails giftDetails )
        {
            _cartItemID = cartItemID;
            _cartID = cartID;
            _product = product;
            _quantity = quantity;
            _giftDetails = giftDetails;
            _options = options;
            _productCustomPrice = 0;
        }

        /// <summary>
        /// Same as the previous constructor, but the item keeps its freshly generated ID.
        /// </summary>
        public CartItem(
            string cartID,
            Product product,
            int quantity,
            OptionItemValueCollection options,
            CartItemGiftDetails giftDetails )
        {
            _cartID = cartID;
            _product = product;
            _quantity = quantity;
            _giftDetails = giftDetails;
            _options = options;
            _productCustomPrice = 0;
        }

        /// <summary>
        /// Uses empty gift details, so GiftValue is 0 and NeedPhysical is false.
        /// OptionItemValueCollection.Null stands in for "no options".
        /// </summary>
        public CartItem( string cartID, Product product, int quantity )
        {
            _cartID = cartID;
            _product = product;
            _quantity = quantity;
            _giftDetails = new CartItemGiftDetails();
            _options = OptionItemValueCollection.Null;
            _productCustomPrice = 0;
        }

        /// <summary>
        /// Stores a caller-supplied custom unit price. GetShoppingCartUnitPrice reads it only if
        /// the product reports IsCustomPrice.
        /// </summary>
        public CartItem(
            string cartID,
            Product product,
            int quantity,
            OptionItemValueCollection options,
            decimal customUnitPrice)
        {
            _cartID = cartID;
            _product = product;
            _quantity = quantity;
            _options = options;
            _giftDetails = new CartItemGiftDetails();
            _productCustomPrice = customUnitPrice;
        }
        #endregion
        #region Public_Properties

        /// <summary>
        /// NullCartItem overrides this to true, so callers can test for the placeholder item
        /// instead of checking for null.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        public string CartItemID
        {
            get { return _cartItemID; }
        }

        public string CartID
        {
            get { return _cartID; }
        }

        public Torvalio.Domain.Products.Product Product
        {
            get { return _product; }
        }

        #region Refactored with Product

        public string ProductID
        {
            // Needs _product to be set. The properties below that forward to _product have the
            // same precondition.
            get { return _product.ProductID.ToString(); }
        }

        public bool IsCustomPrice
        {
            get { return _product.IsCustomPrice; }
        }

        public decimal ProductCustomPrice
        {
            get { return _productCustomPrice; }
        }

        public decimal EnteredPrice
        {
            get { return _enteredPrice; }
            set { _enteredPrice = value; }
        }

        public bool IsEnterPrice
        {
            get { return _isEnterPrice; }
            set { _isEnterPrice = value; }
        }
        #endregion

        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public bool FixedShipping
        {
            get { return _product.FixedShippingCost; }
        }

        public bool IsDownloadable
        {
            get { return _product.IsDownloadable; }
        }

        public bool IsSubscriptionable
        {
            get { return _isSubscriptionable; }
            set { _isSubscriptionable = value; }
        }

        /// <summary>
        /// Weight of one unit including options. For example, a product weight of 2.0 plus an
        /// option weight of 0.5 gives 2.5. CartItemGroup multiplies this by Quantity.
        /// </summary>
        public double UnitWeight
        {
            get { return Product.Weight + _options.GetOptionWeight(); }
        }

        public string DiscountGroupID
        {
            get { return _product.DiscountGroupID; }
        }

        public string OptionCombinationID
        {
            get
            {
                // Looks up the stock record for the combination of option items that use stock.
                // When no record matches, it returns "0".
                ProductStock productStock = _product.FindProductStock(_options.GetUseStockOptionItemIDs());

                if (productStock != null)
                    return productStock.OptionCombinationID;
                else
                    return "0";
            }
        }

        public bool IsGiftCertificate
        {
            get { return _product.IsGiftCertificate; }
        }

        public CartItemGiftDetails GiftDetails
        {
            get { return _giftDetails; }
        }

        /// <summary>
        /// Gift value from the gift details. It is 0 for the default details and is passed to
        /// Product.GetCheckoutPrice as the price basis.
        /// </summary>
        public decimal GiftPrice
        {
            get { return _giftDetails.GiftValue; }
        }

        public OptionItemValueCollection Options
        {
            get { return _options; }
        }

        public bool IsTaxable
        {
            get 
            {
                // Taxable only when the product's tax class ID is neither null, empty nor "0".
                return ( !String.IsNullOrEmpty( TaxClassID)  && TaxClassID != "0");
            }
        }

        public string TaxClassID
        {
            get
            {
                return _product.TaxClassID;
            }
        }

        public bool IsRecurring
        {
            get { return _product.IsRecurring; }
        }

        public int RecurringInterval
        {
            // The recurring properties return 0 or an empty string for non-recurring products, so
            // ProductRecurring is read only when IsRecurring is true.
            get { return _product.IsRecurring ? _product.ProductRecurring.RecurringInterval : 0; }
        }

        public string RecurringIntervalUnit
        {
            get { return _product.IsRecurring ? _product.ProductRecurring.RecurringIntervalUnit : String.Empty; }
        }

        public int RecurringNumberOfCycles
        {
            get { return _product.IsRecurring ? _product.ProductRecurring.RecurringNumberOfCycles : 0; }
        }

        public int RecurringNumberOfTrialCycles
        {
            get { return _product.IsRecurring ? _product.ProductRecurring.RecurringNumberOfTrialCycles : 0; }
        }

        /// <summary>
        /// This class always answers "not a promotion" and "not a kit", and returns the Null kit
        /// collection.
        /// </summary>
        public bool IsPromotion
        {
            get { return false; }
        }

        public bool IsProductKit
        {
            get { return false; }
        }

        public ProductKitItemValueCollection ProductKits
        {
            get { return ProductKitItemValueCollection.Null; }
        }

        #endregion

        #region Public_Methods
        public string GetName( Culture culture, Currency currency )
        {
            // Returns the localized product name followed by each option's displayed name, each
            // one preceded by "<br>".
            return Product.Locales[culture].Name + GenerateNameWithOption( culture, currency );
        }

        public string GetNameByStoreID( Culture culture, Currency currency, string storeID )
        {
            return Product.Locales[culture].Name + GenerateNameWithOption( culture, currency );
        }

        public string GetOrderItemName( Culture culture, Currency currency, OrderAmountPackage orderAmountPackage )
        {
            // Appends the recurring payment text built from the order package totals. For a
            // non-recurring product that text is empty, so only the name is returned.
            return GetName( culture, currency ) +
                GenerateRecurringPriceText( currency,
                    orderAmountPackage.RecurringRegularAmount.Total,
                    orderAmountPackage.RecurringTrialAmount.Total );
        }

        public string GetPreCheckoutTooltip( Currency currency,
             WholesaleStatus wholesaleStatus, out string mainText )
        {
            // Passes fixed bracketed tokens as the main text, description and warning, together
            // with the current store ID from DataAccessContext.StoreRetriever.
            return GetPreCheckoutTooltip( currency, wholesaleStatus, "[$RecurringTooltipMainText]",
                "[$RecurringProductDescription]", "[$RecurringShoppingCartWarning]",
                DataAccessContext.StoreRetriever.GetCurrentStoreID(),
                out mainText );
        }

        public string GetPreCheckoutTooltip( Currency currency,
             WholesaleStatus wholesaleStatus, string recurringTooltipMainText,
            string recurringProductDescription, string recurringShoppingCartWarning, string storeID, out string mainText )
        {
            // Non-recurring items produce an empty tooltip and an empty main text.
            if ( !IsRecurring )
            {
                mainText = String.Empty;
                return String.Empty;
            }

            mainText = recurringTooltipMainText;

            StringBuilder tipBuilder = new StringBuilder();
            tipBuilder.AppendLine( recurringProductDescription );
            // Prices cover the whole line. For example, a regular unit price of 10 and a trial
            // unit price of 0 with quantity 2 pass 20 and 0. Only the regular price lookup uses
            // storeID.
            tipBuilder.AppendLine( GenerateRecurringPriceText(
                currency,
                ( GetRecurringRegularUnitPrice( wholesaleStatus, storeID ) * this.Quantity ),
                ( GetRecurringTrialUnitPrice( wholesaleStatus ) * this.Quantity ) ) );
            tipBuilder.AppendLine( recurringShoppingCartWarning );

            return tipBuilder.ToString();
        }

        /// <summary>
        /// If the product is a custom-price product, the stored custom price goes through
        /// Product.GetCheckoutPrice. Otherwise an entered price is used as is when IsEnterPrice is
        /// set. Failing both, the gift value goes through GetCheckoutPrice. The option surcharge is
        /// then computed from that base price and added.
        /// </summary>
        public virtual decimal GetShoppingCartUnitPrice( WholesaleStatus wholesaleStatus )
        {
            decimal price = 0;

            if ( IsCustomPrice )
                price = Product.GetCheckoutPrice( wholesaleStatus, ProductCustomPrice );
            else
            {
                if ( IsEnterPrice )
                    price = EnteredPrice;
                else
                    price = Product.GetCheckoutPrice( wholesaleStatus, GiftPrice );
            }

            // For example, a base price of 20 with options returning 5 gives 25.
            return price + Options.GetOptionPrice( price );
        }

        public virtual decimal GetCheckoutUnitPrice( WholesaleStatus wholesaleStatus )
        {
            // This is the price including any included tax. The tax amount is subtracted next, so
            // a price of 110 with an included tax of 10 gives 100.
            decimal totalPrice = GetShoppingCartUnitPrice( wholesaleStatus );
            // A new calculator is built on every call from DataAccessContext.Configurations.
            IncludedTaxCalculator taxCalculator = new IncludedTaxCalculator( DataAccessContext.Configurations );
            decimal taxID = taxCalculator.GetAmount( totalPrice, IsTaxable );
            return totalPrice - taxID;
        }

        public virtual decimal GetUnitPriceWithoutProductOption( WholesaleStatus wholesaleStatus )
        {
            // Ignores options, the custom price and the entered price. It uses only the product's
            // checkout price based on GiftPrice.
            return Product.GetCheckoutPrice( wholesaleStatus, GiftPrice );
        }

        public virtual decimal GetCheckoutIncludedTaxAmount( WholesaleStatus wholesaleStatus )
        {
            IncludedTaxCalculator taxCalculator = new IncludedTaxCalculator( DataAccessContext.Configurations );
            // Included tax for one unit times Quantity. For example, 10 per unit times 3 gives 30.
            return ( taxCalculator.GetAmount( GetShoppingCartUnitPrice( wholesaleStatus ), IsTaxable ) ) * Quantity;
        }

        public virtual decimal GetRecurringRegularUnitPrice( WholesaleStatus wholesaleStatus )
        {
            // Recurring regular price plus the option surcharge computed from that price. The
            // other two recurring overloads follow the same pattern.
            decimal price = Product.GetRecurringRegularPrice( wholesaleStatus );
            return price + Options.GetOptionPrice( price );
        }

        public virtual decimal GetRecurringRegularUnitPrice( WholesaleStatus wholesaleStatus, string storeID )
        {
            decimal price = Product.GetRecurringRegularPrice( wholesaleStatus, storeID );
            return price + Options.GetOptionPrice( price );
        }

        public virtual decimal GetRecurringTrialUnitPrice( WholesaleStatus wholesaleStatus )
        {
            decimal price = Product.GetRecurringTrialPrice( wholesaleStatus );
            return price + Options.GetOptionPrice( price );
        }

        public virtual decimal GetSubtotal( WholesaleStatus wholesaleStatus )
        {
            // Uses the tax-excluded unit price. With a shopping cart price of 110 that includes 10
            // tax and quantity 2, the result is 200, while GetSubtotalIncludedTax returns 220.
            return GetCheckoutUnitPrice( wholesaleStatus ) * Quantity;
        }

        public virtual decimal GetSubtotalIncludedTax( WholesaleStatus wholesalestatus )
        {
            return GetShoppingCartUnitPrice( wholesalestatus ) * Quantity;
        }



        public bool IsShippable()
        {
            // A gift certificate ships only if physical delivery was requested. Any other item
            // ships unless it is downloadable or subscriptionable.
            return ( IsGiftCertificate && GiftDetails.NeedPhysical ) ||
                ( !IsGiftCertificate &&
                  !IsDownloadable && !IsSubscriptionable );
        }
        #endregion

        #region Public_Helper_Function
        public bool ValidateReferredObjects()
        {
            // The short-circuit means option groups are compared only after the product has been
            // found in the repository.
            if ( !ValidateProduct() ||
                 !IsProductContainingSameOptionGroupIDsAsCartItem() )
                return false;

            return true;
        }

        #endregion
        #region Private_Methods
        private string GenerateNameWithOption( Culture culture, Currency currency )
        {
            StringBuilder nameBuilder = new StringBuilder();
            // With no options, nothing is appended and the name is left unchanged.
            foreach ( OptionItemValue optionItemValue in Options )
            {
                nameBuilder.Append( "<br>" );
                nameBuilder.Append( optionItemValue.GetDisplayedName( culture, currency ) );
            }
            return nameBuilder.ToString();
        }

        private string GenerateDirectStringTrialAmount(  Currency currency, int recurringIntervalNumberOfTrialCycle, decimal totalRecurringTrialAmount )
        {
            // With zero trial cycles, no trial line is produced. With one cycle, the line shows
            // either a free trial or a single first payment. With more cycles, it shows the count
            // and the per-payment amount. The amount passed in is for the whole quantity.
            if ( recurringIntervalNumberOfTrialCycle == 0)
                return String.Empty;

            if ( recurringIntervalNumberOfTrialCycle == 1 )
            {
                if ( totalRecurringTrialAmount == 0 )
                {
                    return String.Format( "Free Trial for the first payment<br/>" );
                }
                else
                    return String.Format( "First payment: {0} <br/>", currency.FormatPrice( totalRecurringTrialAmount ) );
            }
            else
            {
                if ( totalRecurringTrialAmount == 0 )
                {
                    return String.Format( "Free Trial for the first {0} payments<br/>", recurringIntervalNumberOfTrialCycle );
                }
                else
                    return String.Format( "First {0} payments: {1} each<br/>", recurringIntervalNumberOfTrialCycle, currency.FormatPrice( totalRecurringTrialAmount ) );
            }
        }

        private string GenerateDirectStringRegularAmount(  Currency currency, int recurringNumberOfTrialCycles, int recuringNumberOfCycles, decimal totalRecurringRegularAmount )
        {
            // The regular line says "Next" when trial cycles came before it. Otherwise it states
            // the plain payment count.
            if ( recurringNumberOfTrialCycles > 0 )
            {
                return String.Format( "Next {0} payment(s): {1} each<br/>",
                     recuringNumberOfCycles, currency.FormatPrice( totalRecurringRegularAmount ) );
            }
            else
            {
                return String.Format( "{0} payment(s) of {1}<br/>",
                     recuringNumberOfCycles, currency.FormatPrice( totalRecurringRegularAmount ) );
            }
        }

        /// <summary>
        /// Maps Day, Month and Year to plural-aware labels. Any other unit gives an empty label, so
        /// the header shows only the number.
        /// </summary>
        private static string GetRecurringUnitText( String recurringUnit )
        {
            if ( recurringUnit == "Day" )
                return "day(s)";

            if ( recurringUnit == "Month" )
                return "month(s)";

            if ( recurringUnit == "Year" )
                return "year(s)";

            return "";
        }

        private string GenerateRecurringPriceText(
             Currency currency,
            decimal recurringRegularAmount,
            decimal recurringTrialAmount )
        {
            StringBuilder tipBuilder = new StringBuilder();

            // Builds the interval header, then the trial line, then the regular line.
            // Non-recurring items get an empty string.
            if ( this.IsRecurring )
            {
                tipBuilder.AppendFormat( "<br/>Payment every {0} {1}<br/>",
                    RecurringInterval, GetRecurringUnitText( RecurringIntervalUnit ) );

                tipBuilder.Append(
                    GenerateDirectStringTrialAmount(
                     currency,
                     RecurringNumberOfTrialCycles,
                     recurringTrialAmount ) );

                tipBuilder.Append(
                    GenerateDirectStringRegularAmount(
                         currency,
                         RecurringNumberOfTrialCycles,
                         RecurringNumberOfCycles,
                         recurringRegularAmount ) );
            }

            return tipBuilder.ToString();
        }

        private bool ValidateProduct()
        {
            // Loads the product by ID, using Culture.Null and the StoreID of Store.Null. A
            // null-object result means the product no longer exists.
            Product product = DataAccessContext.ProductRepository.GetOne( Culture.Null, ProductID, Torvalio.Domain.Stores.Store.Null.StoreID );

            if ( product.IsNull )
                return false;

            return true;
        }

        private bool VerifyValidCartOptionItemIDs()
        {
            // Every option item ID must still resolve in the repository. An empty option list
            // passes.
            foreach ( OptionItemValue cartOptionItemValue in Options )
            {
                OptionItem optionItem = DataAccessContext.OptionItemRepository.GetOne(
                    Culture.Null, cartOptionItemValue.OptionItemID );

                if ( optionItem.IsNull )
                    return false;
            }

            return true;
        }

        private bool IsOptionalOptionGroup( OptionGroup.OptionGroupType optionGroupType )
        {
            // Text and Upload option groups count as optional, so a cart item may omit them.
            return ( optionGroupType == OptionGroup.OptionGroupType.Text ||
                     optionGroupType == OptionGroup.OptionGroupType.Upload );
        }

        /// <summary>
        /// Returns how many of the given groups are optional (Text or Upload), not a yes or no.
        /// </summary>
        private int HasOptionNotRequired( IList<ProductOptionGroup> productOptionGroups )
        {
            int number = 0;
            foreach ( ProductOptionGroup productOptionGroup in productOptionGroups )
            {
                if ( IsOptionalOptionGroup( productOptionGroup.OptionGroup.Type ) )
                    number++;
            }
            return number;
        }

        private bool ContainsOptionGroupID( IList<ProductOptionGroup> productOptionGroups, string optionGroupID )
        {
            foreach ( ProductOptionGroup productOptionGroup in productOptionGroups )
            {
                if ( productOptionGroup.OptionGroupID == optionGroupID )
                    return true;
            }

            return false;
        }

        private bool IsProductContainingSameOptionGroupIDsAsCartItem()
        {
            if ( !VerifyValidCartOptionItemIDs() )
                return false;

            // The option count must equal either the total number of groups or the number of
            // required groups. For example, with 3 groups of which 1 is Text, 3 or 2 options pass
            // and 1 fails.
            if ( Product.ProductOptionGroups.Count != Options.Count &&
                ( Product.ProductOptionGroups.Count - HasOptionNotRequired( Product.ProductOptionGroups ) !=
                Options.Count ) )
            {
                return false;
            }

            // Each chosen option must belong to one of the product's option groups.
            foreach ( OptionItemValue cartOptionItemValue in Options )
            {
                if ( !ContainsOptionGroupID(
                    Product.ProductOptionGroups, cartOptionItemValue.OptionItem.OptionGroupID ) )
                    return false;
            }

            return true;
        }
        #endregion
    }
}
