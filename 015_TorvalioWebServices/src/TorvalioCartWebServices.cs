/*
 * Hosts the cart's web service operations in one class that implements twenty service contracts
 * and forwards each call to a per-domain service object. Before any call, the constructor prepares
 * shared data access. SetUpDataContext first registers a cached and a no-cache repository for each
 * repository interface and installs per-request storage. The constructor then reads the store
 * connection string, sets up DataAccessHelper, enables and applies configurations, starts a
 * SqlDependency listener under a multistore license, and clears the transaction scope. Operation
 * methods keep no state: each builds a fresh service, passes the message through and returns that
 * service's result unchanged.
 */
#region Application Assemblies
using System;
using Torvalio;
using Torvalio.Data;
using Torvalio.Deluxe.Data;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.SystemServices;
using Torvalio.Deluxe.Domain;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Info;
using Torvalio.WebServices.Products;
using Torvalio.WebServices.Security;
using Torvalio.WebServices.Cache;
using Torvalio.WebUI;
using Torvalio.WebServices.Categories;
using Torvalio.WebServices.Departments;
using Torvalio.WebServices.Stores;
using Torvalio.WebServices.Customers;
using Torvalio.WebServices.Configurations;
using Torvalio.WebServices.Cultures;
using Torvalio.WebServices.Orders;
using Torvalio.WebServices.GiftCertificates;
using Torvalio.WebServices.Coupons;
using Torvalio.WebServices.QuantityDiscounts;
using Torvalio.WebServices.Countries;
using Torvalio.WebServices.States;
using Torvalio.WebServices.Affiliates;
using Torvalio.WebServices.CommissionPendings;
using Torvalio.WebServices.CommissionPayments;
using Torvalio.WebServices.Currencies;
#endregion

namespace Torvalio.WebServices
{
    /// <summary>
    /// Implements twenty service contracts by delegation, so every operation method creates its
    /// handler on the spot and hands over the caller's message. The class declares no fields, so
    /// any state that calls share lives in the static data contexts set up by SetUpDataContext and
    /// the constructor. No method here catches exceptions, so a failure inside a delegated service
    /// reaches the caller as thrown.
    /// </summary>
    public class TorvalioCartWebServices :
        IInfoService
        , ISecurityService
        , IProductService
        , ICacheService
        , ICategoryService
        , IDepartmentService
        , IStoreService
        , ICustomerService
        , IConfigurationService
        , ICultureService
        , IOrderService
        , IGiftCertificateService
        , ICouponService
        , IQuantityDiscountService
        , ICountryService
        , IStateService
        , IAffiliateService
        , ICommissionPendingService
        , ICommissionPaymentService
        , ICurrencyService
    {
        /// <summary>
        /// Registers, for each repository interface, a cached and a no-cache implementation with
        /// the data access context. Entries that use DataAccessContextDeluxe go to that context
        /// instead. Every repository a forwarded service uses must be registered here before the
        /// first call reaches it. The storefront's start (StorefrontApplication) calls it too.
        /// </summary>
        internal static void SetUpDataContext()
        {
            // Register nocache repository class to Admin
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IAdminRepository ),
                new Data.AdminRepository(), new Data.AdminRepositoryNoCache() );

            // Register nocache repository class to AffiliateOrder
            DataAccessContext.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IAffiliateOrderRepository ),
                new Deluxe.Data.AffiliateOrderRepository(), new Deluxe.Data.AffiliateOrderRepositoryNoCache() );

            // Register nocache repository class to AffiliatePayment
            DataAccessContext.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IAffiliatePaymentRepository ),
                new Deluxe.Data.AffiliatePaymentRepository(), new Deluxe.Data.AffiliatePaymentRepositoryNoCache() );

            // Register nocache repository class to Affiliate
            DataAccessContext.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IAffiliateRepository ),
                new Deluxe.Data.AffiliateRepository(), new Deluxe.Data.AffiliateRepositoryNoCache() );

            // Register nocache repository class to BlogCategory
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IBlogCategoryRepository ),
                new Data.BlogCategoryRepository(), new Data.BlogCategoryRepositoryNoCache() );

            // Register nocache repository class to Blog
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IBlogRepository ),
                new Data.BlogRepository(), new Data.BlogRepositoryNoCache() );

            // Register nocache repository class to Cart
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICartRepository ),
                new Data.CartRepository(), new Data.CartRepositoryNoCache() );

            // Register nocache repository class to CartItem
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICartItemRepository ),
                new Data.CartItemRepository(), new Data.CartItemRepositoryNoCache() );

            // Register nocache repository class to Category
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICategoryRepository ),
                new Data.CategoryRepository(), new Data.CategoryRepositoryNoCache() );

            // Register nocache repository class to Configuration
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IConfigurationRepository ),
                new Data.ConfigurationRepository(), new Data.ConfigurationRepositoryNoCache() );

            // Register nocache repository class to ContentMenuItem
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IContentMenuItemRepository ),
                new Data.ContentMenuItemRepository(), new Data.ContentMenuItemRepositoryNoCache() );

            // Register nocache repository class to ContentMenu
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IContentMenuRepository ),
                new Data.ContentMenuRepository(), new Data.ContentMenuRepositoryNoCache() );

            // Register nocache repository class to Content
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IContentRepository ),
                new Data.ContentRepository(), new Data.ContentRepositoryNoCache() );

            // Register nocache repository class to Country
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICountryRepository ),
                new Data.CountryRepository(), new Data.CountryRepositoryNoCache() );

            // Register nocache repository class to Coupon
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICouponRepository ),
                new Data.CouponRepository(), new Data.CouponRepositoryNoCache() );

            // Register nocache repository class to Culture
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICultureRepository ),
                new Data.CultureRepository(), new Data.CultureRepositoryNoCache() );

            // Register nocache repository class to Currency
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICurrencyRepository ),
                new Data.CurrencyRepository(), new Data.CurrencyRepositoryNoCache() );

            // Register nocache repository class to Customer
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ICustomerRepository ),
                new Data.CustomerRepository(), new Data.CustomerRepositoryNoCache() );

            // Register nocache repository class to CustomerRewardPoint
            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.ICustomerRewardPointRepository ),
                new Deluxe.Data.CustomerRewardPointRepository(), new Deluxe.Data.CustomerRewardPointRepositoryNoCache() );

            // Register nocache repository class to CustomerSubscription
            DataAccessContext.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.ICustomerSubscriptionRepository ),
                new Deluxe.Data.CustomerSubscriptionRepository(), new Deluxe.Data.CustomerSubscriptionRepositoryNoCache() );

            // Register nocache repository class to Department
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IDepartmentRepository ),
                new Data.DepartmentRepository(), new Data.DepartmentRepositoryNoCache() );

            // Register nocache repository class to GiftCertificate
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IGiftCertificateRepository ),
                new Data.GiftCertificateRepository(), new Data.GiftCertificateRepositoryNoCache() );

            // Register nocache repository class to GiftRegistryItem
            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IGiftRegistryItemRepository ),
                new Deluxe.Data.GiftRegistryItemRepository(), new Deluxe.Data.GiftRegistryItemRepositoryNoCache() );

            // Register nocache repository class to GiftRegistry
            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IGiftRegistryRepository ),
                new Deluxe.Data.GiftRegistryRepository(), new Deluxe.Data.GiftRegistryRepositoryNoCache() );

            // Register nocache repository class to GoogleFeedMapping
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IGoogleFeedMappingRepository ),
                new Data.GoogleFeedMappingRepository(), new Data.GoogleFeedMappingRepositoryNoCache() );

            // Register nocache repository class to GoogleFeedTag
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IGoogleFeedTagRepository ),
                new Data.GoogleFeedTagRepository(), new Data.GoogleFeedTagRepositoryNoCache() );

            // Register nocache repository class to GoogleFeedTagValue
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IGoogleFeedTagValueRepository ),
                new Data.GoogleFeedTagValueRepository(), new Data.GoogleFeedTagValueRepositoryNoCache() );

            // Register nocache repository class to Help
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IHelpRepository ),
                new Data.HelpRepository(), new Data.HelpRepositoryNoCache() );

            // Register nocache repository class to Manufacturer
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IManufacturerRepository ),
                new Data.ManufacturerRepository(), new Data.ManufacturerRepositoryNoCache() );

            // Register nocache repository class to NewsLetter
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.INewsLetterRepository ),
                new Data.NewsLetterRepository(), new Data.NewsLetterRepositoryNoCache() );

            // Register nocache repository class to News
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.INewsRepository ),
                new Data.NewsRepository(), new Data.NewsRepositoryNoCache() );

            // Register nocache repository class to OptionGroup
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IOptionGroupRepository ),
                new Data.OptionGroupRepository(), new Data.OptionGroupRepositoryNoCache() );

            // Register nocache repository class to OptionItem
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IOptionItemRepository ),
                new Data.OptionItemRepository(), new Data.OptionItemRepositoryNoCache() );

            // Register nocache repository class to DiscountGroup
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IDiscountGroupRepository ),
                new Data.DiscountGroupRepository(), new Data.DiscountGroupRepositoryNoCache() );

            // Register nocache repository class to EmailTemplateDetail
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IEmailTemplateDetailRepository ),
                new Data.EmailTemplateDetailRepository(), new Data.EmailTemplateDetailRepositoryNoCache() );

            // Register nocache repository class to EBayList
            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IEBayListRepository ),
                new Deluxe.Data.EBayListRepository(), new Deluxe.Data.EBayListRepositoryNoCache() );

            // Register nocache repository class to EBayTemplate
            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IEBayTemplateRepository ),
                new Deluxe.Data.EBayTemplateRepository(), new Deluxe.Data.EBayTemplateRepositoryNoCache() );

            // Register nocache repository class to Order
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IOrderRepository ),
                new Data.OrderRepository(), new Data.OrderRepositoryNoCache() );

            // Register nocache repository class to OrderItem
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IOrderItemRepository ),
                new Data.OrderItemRepository(), new Data.OrderItemRepositoryNoCache() );

            // Registered with DataAccessContext like the other core repositories, with the cached
            // implementation passed first and the no-cache implementation second.
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IPaymentLogRepository ),
                new Data.PaymentLogRepository(), new Data.PaymentLogRepositoryNoCache() );

            // Register nocache repository class to PaymentOption
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IPaymentOptionRepository ),
                new Data.PaymentOptionRepository(), new Data.PaymentOptionRepositoryNoCache() );

            // Register nocache repository class to PayPalIpn
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IPayPalIpnRepository ),
                new Data.PayPalIpnRepository(), new Data.PayPalIpnRepositoryNoCache() );

            // Register nocache repository class to ProductKitGroup
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IProductKitGroupRepository ),
                new Data.ProductKitGroupRepository(), new Data.ProductKitGroupRepositoryNoCache() );

            // Register nocache repository class to Product
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IProductRepository ),
                new Data.ProductRepository(), new Data.ProductRepositoryNoCache() );

            // Register nocache repository class to ProductSubscription
            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IProductSubscriptionRepository ),
                new Deluxe.Data.ProductSubscriptionRepository(), new Deluxe.Data.ProductSubscriptionRepositoryNoCache() );

            // Register nocache repository class to PromotionGroup
            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IPromotionGroupRepository ),
                new Deluxe.Data.PromotionGroupRepository(), new Deluxe.Data.PromotionGroupRepositoryNoCache() );

            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IPromotionProductRepository ),
                new Deluxe.Data.PromotionProductRepository(), new Deluxe.Data.PromotionProductRepository() );

            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IPromotionSubGroupRepository ),
                new Data.PromotionSubGroupRepository(), new Data.PromotionSubGroupRepository() );

            DataAccessContextDeluxe.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.IQuickBooksLogRepository ),
                new Data.QuickBooksLogRepository(), new Deluxe.Data.QuickBooksLogRepositoryNoCache() );

            // Register nocache repository class to RecurringProfile
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IRecurringProfileRepository ),
                new Data.RecurringProfileRepository(), new Data.RecurringProfileRepositoryNoCache() );

            // Register nocache repository class to Rma
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IRmaRepository ),
                new Data.RmaRepository(), new Data.RmaRepositoryNoCache() );

            // Register nocache repository class to RmaAction
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IRmaActionRepository ),
                new Data.RmaActionRepository(), new Data.RmaActionRepositoryNoCache() );

            // Register nocache repository class to ShippingOption
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IShippingOptionRepository ),
                new Data.ShippingOptionRepository(), new Data.ShippingOptionRepositoryNoCache() );

            // Register nocache repository class to ShippingOptionType
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IShippingOptionTypeRepository ),
                new Data.ShippingOptionTypeRepository(), new Data.ShippingOptionTypeRepositoryNoCache() );

            // Register nocache repository class to ShippingWeightRate
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IShippingWeightRateRepository ),
                new Data.ShippingWeightRateRepository(), new Data.ShippingWeightRateRepositoryNoCache() );

            // Register nocache repository class to ShippingOrderTotalRate
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IShippingOrderTotalRateRepository ),
                new Data.ShippingOrderTotalRateRepository(), new Data.ShippingOrderTotalRateRepositoryNoCache() );

            // Register nocache repository class to ShippingZoneGroup
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IShippingZoneGroupRepository ),
                new Data.ShippingZoneGroupRepository(), new Data.ShippingZoneGroupRepositoryNoCache() );

            // Register nocache repository class to SpecificationGroup
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ISpecificationGroupRepository ),
                new Data.SpecificationGroupRepository(), new Data.SpecificationGroupRepositoryNoCache() );

            // Register nocache repository class to SpecificationItem
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ISpecificationItemRepository ),
                new Data.SpecificationItemRepository(), new Data.SpecificationItemRepositoryNoCache() );

            // Register nocache repository class to SpecificationItemValue
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ISpecificationItemValueRepository ),
                new Data.SpecificationItemValueRepository(), new Data.SpecificationItemValueRepositoryNoCache() );

            // Register nocache repository class to State
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IStateRepository ),
                new Data.StateRepository(), new Data.StateRepositoryNoCache() );

            // Register nocache repository class to Store
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IStoreRepository ),
                new Data.StoreRepository(), new Data.StoreRepositoryNoCache() );

            // Register nocache repository class to SubscriptionLevel
            DataAccessContext.SetUpRepository( typeof( Deluxe.Domain.DataInterfaces.ISubscriptionLevelRepository ),
                new Deluxe.Data.SubscriptionLevelRepository(), new Deluxe.Data.SubscriptionLevelRepositoryNoCache() );

            // Register nocache repository class to TaxClass
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.ITaxClassRepository ),
                new Data.TaxClassRepository(), new Data.TaxClassRepositoryNoCache() );

            // Register nocache repository class to WishList
            DataAccessContext.SetUpRepository( typeof( Domain.DataInterfaces.IWishListRepository ),
                new Data.WishListRepository(), new Data.WishListRepositoryNoCache() );

            // Setup a default PerRequestDataStorage
            DataAccess.SetUpPerRequestDataStorage(
                new StaticContextPerRequestDataStorage() );
            // Transaction scope storage gets its own StaticContextPerRequestDataStorage instance
            // rather than the one just handed to DataAccess. These two storage setups are the last
            // steps here, after all repository registrations. The constructor runs them a second
            // time right after calling this method.
            DataTransactionScope.SetUpPerRequestDataStorage(
                new StaticContextPerRequestDataStorage() );
        }

        /// <summary>
        /// Passed to DataAccessHelper.SetUp in the constructor as the DataAccess.LogErrorCallback.
        /// Its body is empty and ignores its parameter, so this class neither records nor rethrows
        /// any exception the data layer reports through the callback.
        /// </summary>
        private void BlankLogError( Exception ex )
        {
        }

        /// <summary>
        /// Takes the base RequestMessage and returns whatever InfoMessage InfoService.GetInfo
        /// produces. The request is not checked here, so a null request goes straight to
        /// InfoService.
        /// </summary>
        public InfoMessage GetInfo( RequestMessage request )
        {
            // A new InfoService is created for each call, and this class keeps no reference to it
            // after the call returns.
            var service = new InfoService();
            return service.GetInfo( request );
        }

        /// <summary>
        /// Passes the user name and password to a fresh SecurityServices and returns its string
        /// result unchanged. This class neither validates the credentials nor stores the returned
        /// value.
        /// </summary>
        public String Login( String UserName, String Password )
        {
            var service = new SecurityServices();
            return service.Login( UserName, Password );
        }

        /// <summary>
        /// Hands the ticket to a new SecurityServices instance, not the one Login used. On this
        /// side, nothing connects a login to its logout except the ticket string the caller passes
        /// back.
        /// </summary>
        public void Logout( String Ticket )
        {
            var service = new SecurityServices();
            service.Logout( Ticket );
        }

        /// <summary>
        /// Delegates to ProductService.ListProducts, which interprets whatever the request message
        /// asks for; the response object is returned as built.
        /// </summary>
        public ProductListResponseMessage ListProducts( ProductListRequestMessage ListMessage )
        {
            // Each product operation creates its own ProductService, so the list, add, update and
            // delete calls never share an instance here.
            var service = new ProductService();
            return service.ListProducts( ListMessage );
        }

        /// <summary>
        /// Add and update both take ProductSaveRequestMessage. Which one runs depends only on the
        /// method called, because each forwards to its own ProductService method.
        /// </summary>
        public ResponseMessage AddProducts( ProductSaveRequestMessage AddMessage )
        {
            var service = new ProductService();
            return service.AddProducts( AddMessage );
        }

        /// <summary>
        /// Uses the same message type as AddProducts but is forwarded to
        /// ProductService.UpdateProducts; the outcome comes back as a base ResponseMessage.
        /// </summary>
        public ResponseMessage UpdateProducts( ProductSaveRequestMessage UpdateMessage )
        {
            var service = new ProductService();
            return service.UpdateProducts( UpdateMessage );
        }

        /// <summary>
        /// Takes its own ProductDeleteRequestMessage. Like the add and update calls, it returns
        /// only the base ResponseMessage and carries no product data back.
        /// </summary>
        public ResponseMessage DeleteProducts( ProductDeleteRequestMessage DeleteMessage )
        {
            var service = new ProductService();
            return service.DeleteProducts( DeleteMessage );
        }

        /// <summary>
        /// Satisfies ICacheService by passing the base RequestMessage to a fresh CacheService. What
        /// gets cleared is decided entirely inside CacheService.
        /// </summary>
        public ResponseMessage ClearCache( RequestMessage ClearMessage )
        {
            var service = new CacheService();
            return service.ClearCache( ClearMessage );
        }

        /// <summary>
        /// Satisfies ICategoryService: the CategoryListRequestMessage goes to
        /// CategoryService.ListCategories, and its CategoryListResponseMessage is returned
        /// unchanged.
        /// </summary>
        public CategoryListResponseMessage ListCategories( CategoryListRequestMessage ListMessage )
        {
            var service = new CategoryService();
            return service.ListCategories( ListMessage );
        }

        /// <summary>
        /// Forwards to DepartmentService in the same way; a null message is not caught here and
        /// reaches the service as it is.
        /// </summary>
        public DepartmentListResponseMessage ListDepartments( DepartmentListRequestMessage ListMessage )
        {
            var service = new DepartmentService();
            return service.ListDepartments( ListMessage );
        }

        /// <summary>
        /// Each call gets its own StoreService, and the store list response is returned without any
        /// further processing.
        /// </summary>
        public StoreListResponseMessage ListStores( StoreListRequestMessage ListMessage )
        {
            var service = new StoreService();
            return service.ListStores( ListMessage );
        }

        /// <summary>
        /// ListCustomers and ListWholesales accept the same CustomerListRequestMessage and return
        /// the same response type, but each calls a different CustomerService method.
        /// </summary>
        public CustomerListResponseMessage ListCustomers( CustomerListRequestMessage ListMessage )
        {
            var service = new CustomerService();
            return service.ListCustomers( ListMessage );
        }

        /// <summary>
        /// Differs from ListCustomers only in which CustomerService method it calls; the message
        /// passes through untouched.
        /// </summary>
        public CustomerListResponseMessage ListWholesales( CustomerListRequestMessage ListMessage )
        {
            var service = new CustomerService();
            return service.ListWholesales( ListMessage );
        }

        /// <summary>
        /// Satisfies IConfigurationService through ConfigurationService. Before any call can
        /// arrive, the constructor has already enabled configurations on DataAccessContext and
        /// called ConfigurationHelper.ApplyConfigurations.
        /// </summary>
        public ConfigurationListResponseMessage ListConfigurations( ConfigurationListRequestMessage ListMessage )
        {
            var service = new ConfigurationService();
            return service.ListConfigurations( ListMessage );
        }

        /// <summary>
        /// Takes the base RequestMessage rather than a culture-specific request type, as
        /// ListCountries also does.
        /// </summary>
        public CultureListResponseMessage ListAllCultures( RequestMessage ListMessage )
        {
            var service = new CultureService();
            return service.ListAllCultures( ListMessage );
        }

        /// <summary>
        /// Order listing goes to a new OrderService; each of the four order operations creates its
        /// own instance.
        /// </summary>
        public OrderListResponseMessage ListOrders( OrderListRequestMessage ListMessage )
        {
            var service = new OrderService();
            return service.ListOrders( ListMessage );
        }

        /// <summary>
        /// AddOrders and UpdateOrders share OrderSaveRequestMessage. A message sent to the wrong
        /// one is not detected here, because routing depends only on which method is called.
        /// </summary>
        public ResponseMessage AddOrders(OrderSaveRequestMessage AddMessage)
        {
            var service = new OrderService();
            return service.AddOrders(AddMessage);
        }
        
        /// <summary>
        /// Forwards to OrderService.UpdateOrders and returns its base ResponseMessage.
        /// </summary>
        public ResponseMessage UpdateOrders( OrderSaveRequestMessage UpdateMessage )
        {
            var service = new OrderService();
            return service.UpdateOrders( UpdateMessage );
        }

        /// <summary>
        /// Takes OrderDeleteRequestMessage, a different type from the save message, and returns the
        /// base ResponseMessage from OrderService.DeleteOrders.
        /// </summary>
        public ResponseMessage DeleteOrders( OrderDeleteRequestMessage DeleteMessage )
        {
            var service = new OrderService();
            return service.DeleteOrders( DeleteMessage );
        }

        /// <summary>
        /// Gift certificates are listed through a fresh GiftCertificateService, and the response is
        /// returned as built.
        /// </summary>
        public GiftCertificateListResponseMessage ListGiftCertificates( GiftCertificateListRequestMessage ListMessage )
        {
            var service = new GiftCertificateService();
            return service.ListGiftCertificates( ListMessage );
        }

        /// <summary>
        /// Coupon listing is delegated to CouponService with the message unchanged.
        /// </summary>
        public CouponListResponseMessage ListCoupons( CouponListRequestMessage ListMessage )
        {
            var service = new CouponService();
            return service.ListCoupons( ListMessage );
        }

        /// <summary>
        /// Quantity discount listing goes to QuantityDiscountService; no checks or conversions
        /// happen here.
        /// </summary>
        public QuantityDiscountListResponseMessage ListQuantityDiscounts( QuantityDiscountListRequestMessage ListMessage )
        {
            var service = new QuantityDiscountService();
            return service.ListQuantityDiscounts( ListMessage );
        }

        /// <summary>
        /// Like ListAllCultures, this takes the base RequestMessage, so the contract has no
        /// country-specific request type.
        /// </summary>
        public CountryListResponseMessage ListCountries( RequestMessage ListMessage ) 
        {
            var service = new CountryService();
            return service.ListCountries( ListMessage );
        }

        /// <summary>
        /// States are listed through StateService using a StateListRequestMessage, and the result
        /// is returned as it is.
        /// </summary>
        public StateListResponseMessage ListStates(StateListRequestMessage ListMessage )
        {
            var service = new StateService();
            return service.ListStates( ListMessage );
        }

        /// <summary>
        /// Implements the single operation of IAffiliateService: the affiliate list request goes to
        /// AffiliateService and its response is returned.
        /// </summary>
        public AffiliateListResponseMessage ListAffiliates( AffiliateListRequestMessage ListMessage )
        {
            var service = new AffiliateService();
            return service.ListAffiliates( ListMessage );
        }

        /// <summary>
        /// Implements ICommissionPendingService by forwarding to
        /// CommissionPendingService.ListCommissionPendings.
        /// </summary>
        public CommissionPendingListResponseMessage ListCommissionPendings( CommissionPendingListRequestMessage ListMessage )
        {
            var service = new CommissionPendingService();
            return service.ListCommissionPendings( ListMessage );
        }

        /// <summary>
        /// Implements ICommissionPaymentService by forwarding to
        /// CommissionPaymentService.ListCommissionPayments.
        /// </summary>
        public CommissionPaymentListResponseMessage ListCommissionPayments( CommissionPaymentListRequestMessage ListMessage )
        {
            var service = new CommissionPaymentService();
            return service.ListCommissionPayments( ListMessage );
        }

        /// <summary>
        /// Currency listing is forwarded to CurrencyService with the request unchanged.
        /// </summary>
        public CurrencyListResponseMessage ListCurrencies( CurrencyListRequestMessage ListMessage )
        {
            var service = new CurrencyService();
            return service.ListCurrencies( ListMessage );
        }

        /// <summary>
        /// Prepares the data layer that every forwarded call relies on. Each construction repeats
        /// the whole sequence, from repository registration to the final transaction scope clear,
        /// so its cost and side effects recur for every instance created. A missing connection
        /// string entry makes this throw partway, after repositories and storage are registered but
        /// before DataAccessHelper is set up.
        /// </summary>
        public TorvalioCartWebServices()
        {
            // Runs first, ahead of the connection and configuration steps below.
            SetUpDataContext();
            // Setup a default PerRequestDataStorage
            DataAccess.SetUpPerRequestDataStorage(
                new StaticContextPerRequestDataStorage() );
            // Repeats the two storage setups that SetUpDataContext performed at its end, giving
            // DataAccess and DataTransactionScope fresh StaticContextPerRequestDataStorage
            // instances.
            DataTransactionScope.SetUpPerRequestDataStorage(
                new StaticContextPerRequestDataStorage() );
            var connectionHelper = new DatabaseConnectionService();
            // Read from the StoreConnection entry in the application's connection strings. If that
            // entry is missing, the collection indexer yields null and reading ConnectionString
            // throws, so construction fails here. The same string is reused for
            // SqlDependency.Start below.
            string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["StoreConnection"].ConnectionString;

            // The provider name is read under StoreContext.ConnectionStringsTagName, a separate
            // lookup from the connection string above, so that entry must also exist. Data-layer
            // errors go to BlankLogError, and WebConfiguration.SecretKey is passed as the last
            // argument.
            DataAccessHelper.SetUp(
                connectionString,
                System.Configuration.ConfigurationManager.ConnectionStrings[ StoreContext.ConnectionStringsTagName ].ProviderName,
                true,
                new DataAccess.LogErrorCallback(BlankLogError),
                WebConfiguration.SecretKey
            );

            // Configurations are enabled on DataAccessContext before
            // ConfigurationHelper.ApplyConfigurations is called.
            DataAccessContext.EnableConfigurations( true );

            // Called only after DataAccessHelper has its connection and the enabling step above
            // has run.
            ConfigurationHelper.ApplyConfigurations();

            // The SqlDependency listener is started only under a multistore license; otherwise no
            // query notification listener is opened for this connection.
            if ( KeyUtilities.IsMultistoreLicense() )
            {
                // SqlDependency.Start opens a query notification listener for this connection
                // string. If a compatible listener already exists it returns false instead of
                // throwing, so repeated construction does not fail here, and its return value is
                // ignored.
                System.Data.SqlClient.SqlDependency.Start( connectionString );
            }

            // Runs last, once data access, configurations and any SqlDependency listener are in
            // place.
            Torvalio.Shared.DataAccess.DataTransactionScope.ClearAll();
        }
    }
}
