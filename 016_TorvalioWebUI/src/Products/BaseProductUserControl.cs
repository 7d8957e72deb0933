/*
 * Shared base for product user controls. It supplies data-binding helpers that decide whether
 * prices, retail prices, discounts, stock counts, recurring terms and return policies are shown,
 * and how they read. Most helpers take loosely typed values from Eval and convert them, or reload
 * the product from the repository by ID for the current culture and store. The option-group and
 * add-to-cart-notification child controls are found by ID under parent controls that default to
 * this control, so derived controls can point them at another container. The fixed-price and
 * retail-price checks both start with IsAuthorizedToViewPrice.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;
using Torvalio.WebUI.International;
using Torvalio.WebUI.Users;
using Torvalio.Shared.Utilities;

namespace Torvalio.WebUI.Products
{
    public class BaseProductUserControl : Torvalio.WebUI.International.BaseLanguageUserControl
    {
        /// <summary>
        /// Null means this control itself; the property getters substitute it on the first read.
        /// </summary>
        private System.Web.UI.Control _optionGroupDetailsParent = null;
        private System.Web.UI.Control _addToCartNotificationParent = null;



        private Product GetProduct( Control bindingContainer )
        {
            // Returns the data item bound to the container and casts it, so a non-Product item
            // makes the cast throw.
            return (Product) DataBinder.GetDataItem( bindingContainer );
        }



        /// <summary>
        /// Set this to search for uxOptionGroupDetails under a different container; when unset, the
        /// search starts at this control.
        /// </summary>
        protected Control OptionGroupDetailsParent
        {
            get
            {
                if( _optionGroupDetailsParent == null )
                    _optionGroupDetailsParent = this;
                return _optionGroupDetailsParent;
            }
            set { _optionGroupDetailsParent = value; }
        }

        protected Control AddToCartNotificationParent
        {
            get
            {
                if( _addToCartNotificationParent == null )
                    _addToCartNotificationParent = this;
                return _addToCartNotificationParent;
            }
            set { _addToCartNotificationParent = value; }
        }

        protected IOptionGroupDetailsControl uxOptionGroupDetailsProxy
        {
            get
            {
                // Returns null when no child has the ID uxOptionGroupDetails.
                return (IOptionGroupDetailsControl) OptionGroupDetailsParent.FindControl( "uxOptionGroupDetails" );
            }
        }

        protected IAddToCartNotificationControl uxAddToCartNotificationProxy
        {
            get
            {
                // A child named uxAddToCartNotification is used when present. Otherwise the parent
                // itself must implement the interface, or the cast throws.
                IAddToCartNotificationControl result = (IAddToCartNotificationControl) AddToCartNotificationParent.FindControl(
                    "uxAddToCartNotification" );

                if( result != null )
                    return result;

                return (IAddToCartNotificationControl) AddToCartNotificationParent;
            }
        }

        /// <summary>
        /// Redirects to whatever URL the command argument carries.
        /// </summary>
        protected void uxTellFriendButton_Command( object sender, CommandEventArgs e )
        {
            string returnUrl = e.CommandArgument.ToString();

            Response.Redirect( returnUrl );
        }

        protected bool IsCallForPrice( object isCallForPrice )
        {
            return ConvertUtilities.ToBoolean( isCallForPrice );
        }

        protected bool IsFixedPrice( object isFixedPrice )
        {
            // The shorter overloads default the missing flags to false.
            return IsFixedPrice( isFixedPrice, false );
        }

        protected bool IsFixedPrice( object isFixedPrice, object isCustomPrice )
        {
            return IsFixedPrice( isFixedPrice, isCustomPrice, false );
        }

        protected bool IsFixedPrice( object isFixedPrice, object isCustomPrice, object isCallForPrice )
        {
            // The checks run in a fixed order: price visibility, then call-for-price, then custom
            // price. So a fixed-price product with a custom price returns false.
            if( !IsAuthorizedToViewPrice() )
                return false;

            if( ConvertUtilities.ToBoolean( isCallForPrice ) )
                return false;

            if( ConvertUtilities.ToBoolean( isCustomPrice ) )
                return false;

            if( ConvertUtilities.ToBoolean( isFixedPrice ) )
                return true;
            return false;
        }

        protected bool IsRetailPriceEnabled( object isFixedPrice, decimal retailPrice )
        {
            return IsRetailPriceEnabled( isFixedPrice, false, retailPrice );
        }

        protected bool IsRetailPriceEnabled( object isFixedPrice, object isCustomPrice, decimal retailPrice )
        {
            return IsRetailPriceEnabled( isFixedPrice, isCustomPrice, retailPrice, false );
        }

        protected bool IsRetailPriceEnabled( object isFixedPrice, object isCustomPrice, decimal retailPrice, object isCallForPrice )
        {
            if( !IsAuthorizedToViewPrice() )
                return false;

            if( ConvertUtilities.ToBoolean( isCallForPrice ) )
                return false;

            if( ConvertUtilities.ToBoolean( isCustomPrice ) )
                return false;

            // Needs retail mode on, a fixed price and a positive retail price, e.g. a retail price
            // of 0 hides it even in retail mode.
            if( CatalogUtilities.IsRetailMode )
                if( ConvertUtilities.ToBoolean( isFixedPrice ) )
                    if( ConvertUtilities.ToDecimal( retailPrice ) > 0 )
                        return true;
            return false;
        }

        protected decimal GetRetailPrice( object productID )
        {
            // Calls the repository on every evaluation, once per bound item.
            Product product = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, (string) productID, StoreContext.CurrentStore.StoreID );

            ProductPrice productPrice = product.GetProductPrice( StoreContext.CurrentStore.StoreID );

            return productPrice.RetailPrice;
        }

        protected string GetDiscountPercent( object productID )
        {
            Product product = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, (string) productID, StoreContext.CurrentStore.StoreID );
            decimal rawPrice = product.GetDisplayedPrice( StoreContext.WholesaleStatus );

            ProductPrice productPrice = product.GetProductPrice( StoreContext.CurrentStore.StoreID );

            if( ( rawPrice > 0 ) && ( productPrice.RetailPrice > 0 ) )
            {
                // Gives the percent off retail, rounded up, e.g. retail 50 and displayed price 37
                // give 26. Results below 1, including prices above retail, give "0%".
                decimal discountPercent = ( productPrice.RetailPrice - rawPrice ) / productPrice.RetailPrice * 100;
                if( discountPercent < 1 )
                    return "0%";

                return ( (int) ( Math.Ceiling( discountPercent ) ) ).ToString() + "%";
            }
            return "0%";
        }

        protected bool IsDiscount( object productID )
        {
            // True whenever GetDiscountPercent reports 1% or more.
            if( GetDiscountPercent( productID ) != "0%" )
                return true;

            return false;
        }

        protected bool CheckEqualPrice( object productID )
        {
            Product product = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, productID.ToString(), StoreContext.CurrentStore.StoreID );

            ProductPrice productPrice = product.GetProductPrice( StoreContext.CurrentStore.StoreID );

            // Compares the store's retail price with its regular price, not the displayed price; a
            // zero retail price also counts as no difference.
            if( productPrice.RetailPrice.Equals( productPrice.Price ) || productPrice.RetailPrice == 0 )
                return false;

            return true;
        }

        protected string RemainingStock( object stock )
        {
            // Subtracts the reserved stock threshold and floors at zero, e.g. stock 10 with
            // OutOfStockValue 2 gives "8", and stock 1 gives "0".
            int stockNumber = Convert.ToInt32( stock ) - DataAccessContext.Configurations.GetIntValue( "OutOfStockValue" );

            if( stockNumber > 0 )
            {
                return stockNumber.ToString();
            }
            stockNumber = 0;
            return stockNumber.ToString();
        }

        protected bool ShowRemainingQuantity( object useInventory )
        {
            // All three must hold: stock control, the show-quantity setting and the product's own
            // inventory flag.
            if( DataAccessContext.Configurations.GetBoolValue( "UseStockControl" ) &&
                DataAccessContext.Configurations.GetBoolValue( "ShowQuantity" ) &&
                ConvertUtilities.ToBoolean( useInventory ) )
            {
                return true;
            }
            return false;
        }

        protected bool IsTaxInclude()
        {
            // Eval reads the current data item, so this works only during data binding. A missing,
            // empty or "0" tax class means no tax is included.
            return ( DataAccessContext.Configurations.GetBoolValue( "TaxIncludedInPrice" ) &&
                     !String.IsNullOrEmpty( ConvertUtilities.ToString( this.Eval( "TaxClassID" ) ) ) &&
                     ConvertUtilities.ToString( this.Eval( "TaxClassID" ) ) != "0" );
        }

        protected bool IsDynamicProductKitPrice( Control bindingContainer )
        {
            Product product = GetProduct( bindingContainer );
            return product.IsDynamicProductKitPrice;
        }

        // Deluxe //

        protected bool IsVisibilityRecurringPeriod()
        {
            // Recurring terms show only for recurring products that are in stock, and only outside
            // catalog mode.
            return ConvertUtilities.ToBoolean( this.Eval( "IsRecurring" ) ) &&
                !CatalogUtilities.IsOutOfStock( Eval( "SumStock" ), Eval( "UseInventory" ) ) &&
                CheckModeAndPermission();
        }

        protected bool CheckModeAndPermission()
        {
            return !CatalogUtilities.IsCatalogMode();
        }

        protected bool IsVisibilityTrialPeriodMore()
        {
            // The four trial checks split on trial cycles (more than one, or exactly one) and on
            // trial amount (positive, or zero). This one needs more than one cycle and a positive
            // amount.
            return IsVisibilityRecurringPeriod() &&
                ConvertUtilities.ToInt32( this.Eval( "ProductRecurring.RecurringNumberOfTrialCycles" ) ) > 1 &&
                ConvertUtilities.ToDecimal( this.Eval( "ProductRecurring.RecurringTrialAmount" ) ) > 0;
        }

        protected bool IsVisibilityTrialPeriod()
        {
            // Needs exactly one trial cycle with a positive trial amount.
            return IsVisibilityRecurringPeriod() &&
                ConvertUtilities.ToInt32( this.Eval( "ProductRecurring.RecurringNumberOfTrialCycles" ) ) == 1 &&
                ConvertUtilities.ToDecimal( this.Eval( "ProductRecurring.RecurringTrialAmount" ) ) > 0;
        }

        protected bool IsVisibilityFreeTrialPeriod()
        {
            // Needs more than one trial cycle at a zero trial amount.
            return IsVisibilityRecurringPeriod() &&
                ConvertUtilities.ToInt32( this.Eval( "ProductRecurring.RecurringNumberOfTrialCycles" ) ) > 1 &&
                ConvertUtilities.ToDecimal( this.Eval( "ProductRecurring.RecurringTrialAmount" ) ) == 0;
        }

        protected bool IsVisibilityFreeTrialPeriodMore()
        {
            // Needs exactly one trial cycle at a zero trial amount.
            return IsVisibilityRecurringPeriod() &&
               ConvertUtilities.ToInt32( this.Eval( "ProductRecurring.RecurringNumberOfTrialCycles" ) ) == 1 &&
               ConvertUtilities.ToDecimal( this.Eval( "ProductRecurring.RecurringTrialAmount" ) ) == 0;
        }

        protected string ShowRecurringCycles()
        {
            // Builds e.g. "3 months" from interval 3 and unit "Month"; non-recurring products give
            // an empty string.
            if( ConvertUtilities.ToBoolean( this.Eval( "IsRecurring" ) ) )
                return string.Format( "{0} {1}s", ConvertUtilities.ToInt32( this.Eval( "ProductRecurring.RecurringInterval" ) ), Eval( "ProductRecurring.RecurringIntervalUnit" ).ToString().ToLower() );
            else
                return string.Empty;
        }
        // Deluxe //

        protected string GetFormattedPriceFromContainer( Control bindingContainer )
        {
            // Uses the wholesale-aware displayed price and the current currency's formatting.
            Product product = GetProduct( bindingContainer );

            decimal price = product.GetDisplayedPrice( StoreContext.WholesaleStatus );

            return StoreContext.Currency.FormatPrice( price );
        }

        protected bool IsAuthorizedToViewPrice()
        {
            return IsAuthorizedToViewPrice( false );
        }

        protected bool IsAuthorizedToViewPrice( object isCallForPrice )
        {
            // Call-for-price hides prices outright. Otherwise prices are hidden only when login is
            // required and the user is anonymous.
            bool retVal = true;
            if( ConvertUtilities.ToBoolean( isCallForPrice ) )
                return false;

            if( DataAccessContext.Configurations.GetBoolValue( "PriceRequireLogin" ) &&
                !Page.User.Identity.IsAuthenticated )
            {
                retVal = false;
            }
            return retVal;
        }

        protected bool IsRmaEmable()
        {
            if( DataAccessContext.Configurations.GetBoolValue( "EnableRMA" ) )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected string RmaMessage( object returnTime )
        {
            // Zero days means no returns. A value of 30 becomes the Return text, 30 and the
            // ReturnUnit text, separated by spaces.
            int returnDays = Convert.ToInt32( returnTime );

            if( returnDays == 0 )
            {
                return GetLanguageText( "NoReturn" );
            }
            else
            {
                return GetLanguageText( "Return" ) + " " +
                    returnDays + " " +
                    GetLanguageText( "ReturnUnit" );
            }
        }

        protected string ImageAlternateText( Control container, string productImageID )
        {
            Product product = GetProduct( container );

            if( null == product )
                return string.Empty;

            // Searches the images by ID one at a time; no match or no bound product gives an empty
            // string.
            foreach( ProductImage productImage in product.ProductImages )
            {
                if( productImage.ProductImageID == productImageID )
                    return productImage.Locales[StoreContext.Culture].AltTag;
            }
            return string.Empty;
        }

        protected string ImageTitleText( Control container, string productImageID )
        {
            Product product = GetProduct( container );

            if( null == product )
                return string.Empty;

            foreach( ProductImage productImage in product.ProductImages )
            {
                if( productImage.ProductImageID == productImageID )
                    return productImage.Locales[StoreContext.Culture].TitleTag;
            }
            return string.Empty;
        }

        protected string ImageAlternateText( Control bindingContainer )
        {
            Product product = GetProduct( bindingContainer );

            if( null == product )
                return string.Empty;

            // Uses the primary image rather than a given image ID.
            return product.GetPrimaryProductImage().Locales[StoreContext.Culture].AltTag;
        }

        protected string ImageTitleText( Control bindingContainer )
        {
            Product product = GetProduct( bindingContainer );

            if( null == product )
                return string.Empty;

            return product.GetPrimaryProductImage().Locales[StoreContext.Culture].TitleTag;
        }
    }
}
