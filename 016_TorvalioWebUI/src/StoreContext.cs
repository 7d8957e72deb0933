/*
 * Gives pages one static place to read and change per-visitor shop state kept in ASP.NET session
 * state: culture, display currency, cart, checkout details, compare and recently viewed lists, and
 * an administrator's selected customer. Session-backed getters create a default on first read and
 * return the same stored object afterwards, so changes made to it last for the session. It also
 * resolves the current customer and wish list from the repositories and combines cart, checkout
 * details and customer into order totals. Members that touch the session need a current request
 * with session state enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.WebAppLib;
using Torvalio.Deluxe.Domain.CustomerReward;
using Torvalio.Deluxe.Domain.Orders;

namespace Torvalio.WebUI
{
    public static class StoreContext
    {
        /// <summary>
        /// Session keys for each value; reading and clearing code share them, so renaming one
        /// leaves data stored under the old key unreachable.
        /// </summary>
        const string CheckoutSessionName = "Torvalio_CheckoutSession";
        const string WholesaleSessionName = "Torvalio_WholesaleSession";
        const string CultureSessionName = "Torvalio_CultureSessionName";
        const string ShoppingCartSessionName = "Torvalio_ShopppingCartSession";
        const string DisplayCurrencySessionName = "Torvalio_DisplayCurrencySession";
        const string RecentlyViewedSessionName = "Torvalio_RecentlyViewedSession";
        const string CompareListSessionName = "Torvalio_CompareListSession";
        const string CurrentCustomerSessionName = "Torvalio_CurrentCustomerSession";

        #region private

        private static HttpSessionState Session
        {
            get
            {
                return HttpContext.Current.Session;
            }
        }

        /// <summary>
        /// The configured language name is used to find the culture; "en-US" remains only when
        /// reading the setting throws. If no culture matches, the first culture from the repository
        /// is used, and only when there are none is the unmatched culture's ID returned.
        /// </summary>
        private static string DefaultCultureID //Get Culture Code from Configurations.
        {
            get
            {
                string cultureName = "en-US";

                try
                {
                    cultureName = DataAccessContext.Configurations.GetValueNoThrow( "DefaultWebsiteLanguage" );
                }
                catch
                { }

                Culture culture = DataAccessContext.CultureRepository.GetOne( DataAccessContext.CultureRepository.GetIDByName( cultureName ) );

                if ( culture.IsNull )
                {
                    IList<Culture> cultures = DataAccessContext.CultureRepository.GetAll();
                    if ( cultures.Count > 0 )
                        return cultures[0].CultureID;
                }

                return culture.CultureID;
            }
        }

        /// <summary>
        /// Follows the same steps as DefaultCultureID: the configured code, with "USD" kept only if
        /// the read throws, falls back to the first enabled currency when no currency has that
        /// code.
        /// </summary>
        private static string DefaultDisplayCurrencyCode
        {
            get
            {
                string currencyCode = "USD";

                try
                {
                    currencyCode = DataAccessContext.Configurations.GetValueNoThrow( "DefaultDisplayCurrencyCode" );
                }
                catch
                {
                }
                Currency currency = DataAccessContext.CurrencyRepository.GetOne( currencyCode );

                if ( currency.IsNull )
                {
                    IList<Currency> currencyCodes = DataAccessContext.CurrencyRepository.GetByEnabled( BoolFilter.ShowTrue );
                    if ( currencyCodes.Count > 0 )
                        return currencyCodes[0].CurrencyCode;
                }

                return currency.CurrencyCode;
            }
        }

        #endregion

        #region Culture

        /// <summary>
        /// Setting an ID replaces the session culture with the repository's culture for that ID.
        /// Reading goes through Culture, so on a fresh session it also triggers the default lookup.
        /// </summary>
        public static string StoreCultureID
        {
            get
            {
                return Culture.CultureID;
            }
            set
            {
                Culture = DataAccessContext.CultureRepository.GetOne( value );
            }
        }

        /// <summary>
        /// A new StoreRetriever is made on every read; no store is kept here.
        /// </summary>
        public static Store CurrentStore
        {
            get
            {
                StoreRetriever retriever = new StoreRetriever();
                return retriever.GetStore();
            }
        }

        public static Culture Culture
        {
            get
            {
                // Only the first read in a session resolves the default culture; later reads
                // return the stored object until StoreCultureID assigns another.
                if ( Session[CultureSessionName] == null )
                    Session[CultureSessionName] = DataAccessContext.CultureRepository.GetOne( DefaultCultureID );
                return (Culture) Session[CultureSessionName];
            }
            private set
            {
                Session[CultureSessionName] = value;
            }
        }

        #endregion

        #region Currency

        public static string StoreCurrencyCode
        {
            get
            {
                return Currency.CurrencyCode;
            }
            set
            {
                Currency = DataAccessContext.CurrencyRepository.GetOne( value );
            }
        }

        public static Currency Currency
        {
            get
            {
                // Resolved from the default currency code once per session and replaced only
                // through StoreCurrencyCode.
                if ( Session[DisplayCurrencySessionName] == null )
                    Session[DisplayCurrencySessionName] = DataAccessContext.CurrencyRepository.GetOne( DefaultDisplayCurrencyCode );

                return (Currency) Session[DisplayCurrencySessionName];
            }
            private set
            {
                Session[DisplayCurrencySessionName] = value;
            }
        }

        #endregion

        /// <summary>
        /// Chooses the connection-string name by whether the payment module is integrated, checked
        /// again on each read.
        /// </summary>
        public static string ConnectionStringsTagName
        {
            get
            {
                PaymentModuleSetup paymentModule = new PaymentModuleSetup();
                if ( paymentModule.IsPaymentModuleIntegrated )
                {
                    return "MainConnection";
                }
                return "StoreConnection";
            }
        }

        /// <summary>
        /// A logged-in customer is always loaded fresh from their user name. Administrators get the
        /// customer last assigned through the setter in their session. Everyone else gets
        /// Customer.Null.
        /// </summary>
        public static Customer Customer
        {
            get
            {
                string customerID;

                // The Customers check runs first, so a user in both roles gets their own account,
                // not the administrator's session selection. An administrator with nothing
                // selected falls through to Customer.Null.
                if ( HttpContext.Current.User.Identity.IsAuthenticated && Roles.IsUserInRole( "Customers" ) )
                {
                    customerID = DataAccessContext.CustomerRepository.GetIDFromUserName( HttpContext.Current.User.Identity.Name );
                    return DataAccessContext.CustomerRepository.GetOne( customerID );
                }

                if ( HttpContext.Current.User.Identity.IsAuthenticated && Roles.IsUserInRole( "Administrators" ) )
                {
                    if ( Session[CurrentCustomerSessionName] != null )
                        return (Customer) Session[CurrentCustomerSessionName];
                }

                return Customer.Null;
            }
            // The value is stored for any caller, but the getter reads it back only for
            // administrators.
            set
            {
                Session[CurrentCustomerSessionName] = value;
            }
        }

        public static CheckoutDetails CheckoutDetails
        {
            get
            {
                // Created empty on first use in a session; callers change this instance in place,
                // and the changes remain until ClearCheckoutSession.
                if ( HttpContext.Current.Session[CheckoutSessionName] == null )
                    HttpContext.Current.Session[CheckoutSessionName] = new CheckoutDetails();

                return (CheckoutDetails) HttpContext.Current.Session[CheckoutSessionName];
            }
        }

        public static Cart ShoppingCart
        {
            get
            {
                // Uses the same lazy pattern as CheckoutDetails; a new empty cart appears after
                // ClearCheckoutSession.
                if ( HttpContext.Current.Session[ShoppingCartSessionName] == null )
                    HttpContext.Current.Session[ShoppingCartSessionName] = new Cart();

                return (Cart) HttpContext.Current.Session[ShoppingCartSessionName];
            }
        }

        public static WishList WishList
        {
            get
            {
                // Reading this can write. When the current customer has no wish list, a new cart
                // is created, and a wish list linking it to the customer is saved and returned.
                // Customer is resolved again at each use here, which for a logged-in customer
                // means repository lookups.
                string wishListID = DataAccessContext.WishListRepository.GetWishListIDFromCustomerID( Customer.CustomerID );
                WishList wishList = DataAccessContext.WishListRepository.GetOne( wishListID );

                if ( wishList.IsNull )
                {
                    Cart cart = new Cart();
                    cart = DataAccessContext.CartRepository.CreateWhole( cart );

                    wishList = new WishList();
                    wishList.CustomerID = Customer.CustomerID;
                    wishList.CartID = cart.CartID;

                    wishList = DataAccessContext.WishListRepository.Save( wishList );
                }

                return wishList;
            }
        }

        public static ArrayList ProductIDsCompareList
        {
            get
            {
                // Session list for the compare feature, created empty on first read and shared by
                // later reads.
                if ( HttpContext.Current.Session[CompareListSessionName] == null )
                    HttpContext.Current.Session[CompareListSessionName] = new ArrayList();

                return (ArrayList) HttpContext.Current.Session[CompareListSessionName];
            }
        }

        public static WholesaleStatus WholesaleStatus
        {
            get
            {
                // Depends on Customer, so it follows that getter's role rules.
                return Customer.GetWholesaleStatus();
            }
        }

        public static ArrayList RecentltViewedProduct
        {
            get
            {
                if ( HttpContext.Current.Session[RecentlyViewedSessionName] == null )
                    HttpContext.Current.Session[RecentlyViewedSessionName] = new ArrayList();

                return (ArrayList) HttpContext.Current.Session[RecentlyViewedSessionName];
            }
        }

        /// <summary>
        /// Nulling the entries makes the next read of CheckoutDetails or ShoppingCart create fresh,
        /// empty objects; other session values are kept.
        /// </summary>
        public static void ClearCheckoutSession()
        {
            HttpContext.Current.Session[CheckoutSessionName] = null;
            HttpContext.Current.Session[ShoppingCartSessionName] = null;
        }

        public static OrderAmount GetOrderAmount()
        {
            // Totals are built in three ordered steps. First comes the calculator's amount for the
            // separated cart item groups, then the promotion shipping and tax amount is added.
            // Last, the reward-point discount is applied to that sum using the checkout details.
            OrderCalculator calculator = new OrderCalculator();
            OrderAmount orderAmount = calculator.Calculate( CheckoutDetails, ShoppingCart.SeparateCartItemGroups(), Customer );

            orderAmount = orderAmount.Add( CartItemPromotion.CalculatePromotionShippingAndTax( CheckoutDetails, ShoppingCart.SeparateCartItemGroups(), Customer ) );

            return CustomerRewardPoint.GetOrderAmountWithPointDiscount( orderAmount, CheckoutDetails );
        }

        public static OrderAmountPackage GetOrderAmountPackage()
        {
            OrderCalculator calculator = new OrderCalculator();
            // Unlike GetOrderAmount, this passes all cart items ungrouped and adds no promotion or
            // reward-point step.
            return calculator.CalculatePackage( CheckoutDetails, ShoppingCart.GetAllCartItems(), Customer );
        }
    }
}
