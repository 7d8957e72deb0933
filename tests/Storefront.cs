using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.EmailTemplates;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Shipping.Custom;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.WebServices;
using Torvalio.WebUI;

namespace Torvalio.Tests
{
    /// <summary>
    /// A storefront request as ASP.NET gives one (an HttpContext over a SimpleWorkerRequest, with
    /// a session and an anonymous user), and the shop data the cart and checkout tests share.
    /// </summary>
    public static class Storefront
    {
        /// <summary>
        /// Addresses and tax rules both use this state, so the rates of SaveTaxClass apply to the
        /// addresses given at checkout.
        /// </summary>
        public const string StateTaxed = "CA";

        public static Culture Culture
        {
            get { return DataAccessContext.CultureRepository.GetOne( "1" ); }
        }

        public static string Unique( string prefix )
        {
            // The prefix is followed by the first ten hex digits of a GUID in "N" form, which has
            // no hyphens. For example, Unique("cu") gives a name of 12 characters.
            return prefix + Guid.NewGuid().ToString( "N" ).Substring( 0, 10 );
        }

        /// <summary>
        /// Sets the data layer up (as the service does) and starts a new request on the storefront's
        /// Default.aspx with an empty session.
        /// </summary>
        public static void BeginRequest()
        {
            // The object is thrown away; only its construction, which sets the data layer up, is
            // needed.
            new TorvalioCartWebServices();
            // What ASP.NET's hosting gives the application's domain: its virtual and physical root.
            AppDomain.CurrentDomain.SetData( ".appVPath", "/" );
            AppDomain.CurrentDomain.SetData( ".appPath", AppDomain.CurrentDomain.BaseDirectory );
            // The query string is empty, and the page's output goes to a writer nobody reads.
            HttpContext context = new HttpContext( new SimpleWorkerRequest( "Default.aspx", "", new StringWriter() ) );
            // A new in-process session with a unique ID, a 20-minute timeout, cookie mode and no
            // read-only flag, so the cart and checkout can store state in it.
            SessionStateUtility.AddHttpSessionStateToContext( context, new HttpSessionStateContainer(
                Unique( "s" ), new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false ) );
            // A GenericIdentity with an empty name is not authenticated, so the request runs as an
            // anonymous user.
            context.User = new GenericPrincipal( new GenericIdentity( "" ), new string[ 0 ] );
            // The context is published only once its session and user are set.
            HttpContext.Current = context;

            // Names and values alternate, so the list must have an even count. With an odd count,
            // SetConfigs reads past the end.
            SetConfigs( "DefaultWebsiteLanguage", "en-US", "DefaultDisplayCurrencyCode", "USD",
                "BaseWebsiteCurrency", "USD", "OutOfStockValue", "0", "UseStockControl", "True",
                "QuantityDiscountSeparateOption", "True", "ShippingIncludeDiscount", "False",
                "HandlingFeeEnabled", "False", "IsTaxableShippingCost", "False", "ShippingTaxClass", "0",
                "TaxPriceAfterDiscount", "True", "TaxIncludedInPrice", "False", "TaxPercentageIncludedInPrice", "0",
                "IsTaxableWholesaler", "False", "PointSystemEnabled", "False", "RewardPoints", "0",
                "GiftCertificateEnabled", "False", "OrderStatusList", "New,Processing,Shipped",
                "OrderMinimumEnabled", "False", "OrderMaximumEnabled", "False", "OrderMinimumAmount", "0",
                "OrderMaximumAmount", "0", "TorvalioPayPADSSMode", "False", "ShippingAddressMode", "False",
                "CompanyEmail", "shop@example.com", "DownloadExpirePeriod", "7",
                "IsUnlimitDownload", "True", "NumberOfDownloadCount", "3", "SmtpServer", "127.0.0.1",
                "SmtpPort", "25", "SmtpAuthenRequired", "False", "SmtpSslRequired", "False",
                "SmtpUserName", "", "SmtpPassword", "", "GiftRedeemProductOnly", "False" );
            // The regular store with its storefront's host name, as every shop has it.
            DataAccess.ExecuteNonQuery( "INSERT IGNORE INTO Store ( StoreID, StoreName, UrlName, IsEnabled ) VALUES ( 1, 'Test Shop', 'localhost', 1 );" );
            // INSERT IGNORE leaves an existing store 1 as it is, so an existing row with an empty
            // UrlName gets the host name here.
            DataAccess.ExecuteNonQuery( "UPDATE Store SET UrlName = 'localhost' WHERE StoreID = 1 AND UrlName = '';" );
            // The rows were changed with raw SQL, so the repository's cache is dropped to make it
            // read them again.
            new DataCache( "StoreRepository" ).ClearRepositoryCache();
            // USD is made only when missing, so repeated calls do not save it twice.
            if ( DataAccessContext.CurrencyRepository.GetOne( "USD" ).IsNull )
            {
                Currency currency = new Currency();
                currency.Name = "US Dollar";
                currency.CurrencySymbol = "$";
                currency.CurrencyPosition = "Before";
                DataAccessContext.CurrencyRepository.Save( currency, "USD" );
            }
        }

        /// <summary>
        /// Name/value pairs, each stored for no store and for the regular store, with a description in
        /// en-US, as the shop's configuration seeding would.
        /// </summary>
        public static void SetConfigs( params string[] namesAndValues )
        {
            Store store = new Store();
            store.StoreID = Store.RegularStoreID;
            // The names are at even indexes and each value follows its name.
            for ( int i = 0; i < namesAndValues.Length; i += 2 )
            {
                string name = namesAndValues[ i ];
                string value = namesAndValues[ i + 1 ];
                if ( !DataAccessContext.Configurations.ContainsKey( name ) )
                {
                    Configuration configuration = new Configuration( name );
                    configuration.ConfigType = Configuration.ConfigurationType.TextBox;
                    configuration.SetValue( value );
                    // The value is saved twice: once with no store and once for the regular store.
                    configuration.SetValue( value, store );
                    configuration.Descriptions.Add( new ConfigurationDescription( "1" ) );
                    DataAccessContext.ConfigurationRepository.Save( configuration );
                    // The cached configurations are rebuilt after each new entry, so a later pair
                    // with the same name takes the update branch.
                    DataAccessContext.ClearConfigurationCache();
                }
                else
                {
                    Configuration configuration = DataAccessContext.Configurations[ name ];
                    // As with a new entry, the value is updated both with no store and for the
                    // regular store.
                    DataAccessContext.ConfigurationRepository.UpdateValue( configuration, value );
                    DataAccessContext.ConfigurationRepository.UpdateValue( configuration, value, store );
                }
            }
        }

        /// <summary>
        /// The regular store's e-mail template of that name, made or rewritten.
        /// </summary>
        public static void SaveEmailTemplate( string name, string subject, string body )
        {
            string id = DataAccessContext.EmailTemplateDetailRepository.GetIDByNameAndStoreID( Culture, name, Store.RegularStoreID );
            EmailTemplateDetail template = DataAccessContext.EmailTemplateDetailRepository.GetOne( Culture, id );
            // No template of that name exists yet, so one is made for the regular store. An
            // existing one keeps its name and store and only gets a new subject and body.
            if ( template.IsNull )
            {
                template = new EmailTemplateDetail( Culture );
                template.EmailTemplateDetailName = name;
                template.StoreID = Store.RegularStoreID;
            }
            template.Subject = subject;
            template.Body = body;
            DataAccessContext.EmailTemplateDetailRepository.Save( template );
        }

        public static Product SaveProduct( string name, decimal price, int stock, double weight, string taxClassID )
        {
            Product product = new Product( Culture );
            product.Name = name;
            product.Sku = name;
            product.Weight = weight;
            product.TaxClassID = taxClassID;
            product.SetPrice( Store.RegularStoreID, price, price, 0, 0, 0 );
            product.SetStockWithNoOption( stock );
            return DataAccessContext.ProductRepository.Save( product );
        }

        public static Product Reload( Product product )
        {
            return DataAccessContext.ProductRepository.GetOne( Culture, product.ProductID, Store.RegularStoreID );
        }

        /// <summary>
        /// A tax class charging ratePercent in California.
        /// </summary>
        public static TaxClass SaveTaxClass( decimal ratePercent )
        {
            TaxClass taxClass = new TaxClass();
            // A unique name lets every test save its own class without clashing with earlier ones.
            taxClass.TaxClassName = Unique( "Tax" );
            TaxClassRule rule = new TaxClassRule();
            rule.CountryCode = "US";
            rule.StateCode = StateTaxed;
            rule.ZipCode = "";
            rule.TaxRate = ratePercent;
            taxClass.TaxClassRule.Add( rule );
            return DataAccessContext.TaxClassRepository.Save( taxClass );
        }

        public static ShippingAddress Address( string state )
        {
            return Address( "US", state );
        }

        public static ShippingAddress Address( string country, string state )
        {
            return new ShippingAddress(
                new Address( "Ann", "Lee", "", "1 Main St", "", "Fresno", state, "93650", country, "555-0100", "" ), true );
        }

        public static Customer SaveCustomer()
        {
            Customer customer = new Customer();
            customer.UserName = Unique( "cu" );
            customer.Email = customer.UserName + "@example.com";
            customer.BillingAddress = Address( StateTaxed );
            // The customer belongs to the regular store only.
            customer.StoreIDs = new List<string> { Store.RegularStoreID };
            return DataAccessContext.CustomerRepository.Save( customer );
        }

        /// <summary>
        /// A custom shipping option of the given type (Fixed, PerItem, ByWeight, ByOrderTotal).
        /// </summary>
        public static ShippingOption SaveShippingOption( string typeName, decimal fixedCost, decimal firstItem, decimal nextItem )
        {
            ShippingOption option = new ShippingOption( Culture );
            option.ShippingOptionTypeID = DataAccessContext.ShippingOptionTypeRepository.GetIDByName( typeName );
            option.ShippingName = Unique( typeName );
            option.FixedShippingCost = fixedCost;
            option.ShippingCostFirstItem = firstItem;
            option.ShippingCostNextItem = nextItem;
            return DataAccessContext.ShippingOptionRepository.Save( option );
        }

        /// <summary>
        /// Checks the session's cart out as the storefront does: shipping and billing to California,
        /// the given shipping option and payment option, then PlaceOrder for the customer.
        /// </summary>
        public static Order CheckOut( Customer customer, ShippingOption shipping, string paymentOptionName )
        {
            // The checkout details and the cart are the session's, so BeginRequest must have run
            // on this thread first.
            CheckoutDetails checkout = StoreContext.CheckoutDetails;
            checkout.SetShippingDetails( Address( StateTaxed ) );
            checkout.SetBillingDetails( Address( StateTaxed ), customer.Email );
            checkout.SetShipping( ShippingFactory.CreateShipping( shipping.ShippingID ) );
            // The payment option is looked up by name in the shop's culture and turned into a
            // payment method.
            checkout.SetPaymentMethod( DataAccessContext.PaymentOptionRepository.GetOne( Culture, paymentOptionName ).CreatePaymentMethod() );
            OrderCreateService service = new OrderCreateService(
                StoreContext.ShoppingCart, checkout, StoreContext.Culture, StoreContext.Currency, "", "127.0.0.1" );
            // The order amount is worked out for this customer first and handed to PlaceOrder.
            return service.PlaceOrder( service.GetOrderAmount( customer ), customer, new StoreRetriever(), StoreContext.Culture );
        }
    }
}
