/*
 * Serves as a static access point through which domain code reaches its repositories, the
 * configuration collection, application settings and the store retriever. Each repository property
 * asks DataAccessContextUtility for the instance registered under that interface type, choosing
 * the cached or non-cached registration by the flag GetCacheEnabled reports for the same type;
 * SetUpRepository fills both registrations beforehand. Configurations and ApplicationSettings are
 * built lazily and dropped together by ClearConfigurationCache, which runs when the cache
 * dependency reports a change or when EnableConfigurations switches mode. All state is static and
 * shared without locking, so setup calls belong at application start before concurrent reads.
 */
using System;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Stores;
using Torvalio.Shared.SystemServices;
using Torvalio.Base.Domain;

namespace Torvalio.Domain
{
    public static class DataAccessContext
    {
        /// <summary>
        /// Polled on every read of Configurations; when it reports a change, both the configuration
        /// collection and the application settings are discarded so they are rebuilt on their next
        /// read.
        /// </summary>
        private static ICacheDependencyUtility _cacheDependency;
        /// <summary>
        /// Lazily built configuration collection; null and empty are treated alike, and either one
        /// makes the next read of Configurations rebuild it.
        /// </summary>
        private static ConfigurationCollection _configurations;
        /// <summary>
        /// Lazily created settings object; set back to null by ClearConfigurationCache, so a
        /// configuration change also yields a fresh ApplicationSettings on its next read.
        /// </summary>
        private static ApplicationSettings _applicationSettings;
        /// <summary>
        /// Decides where Configurations gets its data: false gives an empty collection, true loads
        /// every entry through ConfigurationRepository. The static constructor starts it at false,
        /// so configuration stays empty until EnableConfigurations(true) is called.
        /// </summary>
        private static bool _configEnabled;
        /// <summary>
        /// Holds either the instance passed to SetStoreRetriever or a default StoreRetriever
        /// created on first read of the StoreRetriever property.
        /// </summary>
        private static IStoreRetriever _storeRetriever; 

        /// <summary>
        /// Runs once, before the first use of any member of this class, so the dependency exists
        /// before Configurations first polls it and the mode starts out disabled.
        /// </summary>
        static DataAccessContext()
        {
            // The dependency is built with the two names Configuration and ConfigurationValue; its
            // getHasChanged result is what triggers the configuration reset below.
            _cacheDependency = new CacheDependencyUtility( "Configuration", "ConfigurationValue" );
            _configEnabled = false;
        }
        /// <summary>
        /// Returns the shared configuration collection after first checking for a change, so a
        /// change detected on one read takes effect on that same read rather than the next.
        /// </summary>
        public static ConfigurationCollection Configurations
        {
            get
            {
                // A failing change check is logged and swallowed, so reading configuration never
                // throws from here; the read then carries on with whatever collection is currently
                // held.
                try
                {
                    if( _cacheDependency.getHasChanged )
                    {
                        // Clears both the collection and the application settings; the empty check
                        // that follows then rebuilds the collection within this same call.
                        ClearConfigurationCache();
                    }
                }
                catch( Exception ex )
                {
                    SaveLogFile.SaveLog( ex );
                }


                // An empty collection counts as missing, so while the mode is disabled (or the
                // repository returns nothing) every read builds a new collection instead of
                // reusing the old one.
                if( _configurations == null || _configurations.Count == 0 )
                {
                    // Disabled mode never touches ConfigurationRepository, so configuration can be
                    // read before any repository has been registered through SetUpRepository.
                    if ( !_configEnabled )
                        _configurations = new ConfigurationCollection ();
                    else
                        _configurations = new ConfigurationCollection( ConfigurationRepository.GetAll(), StoreRetriever );
                }

                // Callers all receive the same instance until the next clear; a collection
                // obtained earlier is not updated by a later clear but simply stops being the one
                // returned.
                return _configurations;
            }
        }

        /// <summary>
        /// Created on first read with a new FileManager and kept until ClearConfigurationCache;
        /// unlike Configurations it does not poll the cache dependency itself, so a change only
        /// reaches it after Configurations has been read or a clear has been called.
        /// </summary>
        public static ApplicationSettings ApplicationSettings
        {
            get
            {
                if ( _applicationSettings == null )
                    _applicationSettings = new ApplicationSettings( new FileManager () );

                return _applicationSettings;
            }
        }

        /// <summary>
        /// Supplies the retriever handed to ConfigurationCollection when configuration is enabled;
        /// if SetStoreRetriever has not run by then, the default StoreRetriever is created and
        /// kept.
        /// </summary>
        public static IStoreRetriever StoreRetriever
        {
            get
            {
                if ( _storeRetriever == null )
                    _storeRetriever = new StoreRetriever();

                return _storeRetriever;
            }
        }


        /// <summary>
        /// Resolves the repository in two steps: GetCacheEnabled gives the cached-or-not flag for
        /// this interface type, then GetValue returns the object SetUpRepository registered under
        /// that type and flag. The cast throws InvalidCastException if the registered object does
        /// not implement the interface. Every repository property below follows this same lookup,
        /// each keyed by its own interface type.
        /// </summary>
        public static DataInterfaces.IAdminRepository AdminRepository
        {
            get 
            { 
                return (DataInterfaces.IAdminRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IAdminRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IAdminRepository ) ) ); 
            }
        }

        /// <summary>
        /// The flag is looked up per interface type on each read, so two repositories may resolve
        /// to different registrations (cached and non-cached) within a single request.
        /// </summary>
        public static DataInterfaces.IBannerRepository BannerRepository
        {
            get 
            { 
                return (DataInterfaces.IBannerRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IBannerRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IBannerRepository ) ) ); 
            }
        }

        public static DataInterfaces.IBlogRepository BlogRepository
        {
            get 
            {
                return (DataInterfaces.IBlogRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IBlogRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IBlogRepository ) ) ); 
            }
        }

        public static DataInterfaces.IBlogCommentRepository BlogCommentRepository
        {
            get 
            { 
                return (DataInterfaces.IBlogCommentRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IBlogCommentRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IBlogCommentRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICartItemRepository CartItemRepository
        {
            get 
            { 
                return (DataInterfaces.ICartItemRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICartItemRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICartItemRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICartRepository CartRepository
        {
            get 
            { 
                return (DataInterfaces.ICartRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICartRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICartRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICategoryRepository CategoryRepository
        {
            get 
            { 
                return (DataInterfaces.ICategoryRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICategoryRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICategoryRepository ) ) ); 
            }
        }

        /// <summary>
        /// Read only while configuration is enabled and the held collection is null or empty; its
        /// GetAll result, together with StoreRetriever, becomes the new configuration collection.
        /// </summary>
        public static DataInterfaces.IConfigurationRepository ConfigurationRepository
        {
            get 
            { 
                return (DataInterfaces.IConfigurationRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IConfigurationRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IConfigurationRepository ) ) ); 
            }
        }

        public static DataInterfaces.IContentMenuItemRepository ContentMenuItemRepository
        {
            get 
            { 
                return (DataInterfaces.IContentMenuItemRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IContentMenuItemRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IContentMenuItemRepository ) ) ); 
            }
        }

        public static DataInterfaces.IContentMenuRepository ContentMenuRepository
        {
            get 
            { 
                return (DataInterfaces.IContentMenuRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IContentMenuRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IContentMenuRepository ) ) ); 
            }
        }

        public static DataInterfaces.IContentRepository ContentRepository
        {
            get
            { 
                return (DataInterfaces.IContentRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IContentRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IContentRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICountryRepository CountryRepository
        {
            get 
            { 
                return (DataInterfaces.ICountryRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICountryRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICountryRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICouponRepository CouponRepository
        {
            get 
            { 
                return (DataInterfaces.ICouponRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICouponRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICouponRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICustomerRepository CustomerRepository
        {
            get 
            { 
                return (DataInterfaces.ICustomerRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICustomerRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICustomerRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICultureRepository CultureRepository
        {
            get 
            { 
                return (DataInterfaces.ICultureRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICultureRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICultureRepository ) ) ); 
            }
        }

        public static DataInterfaces.ICurrencyRepository CurrencyRepository
        {
            get 
            { 
                return (DataInterfaces.ICurrencyRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICurrencyRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICurrencyRepository ) ) ); 
            }
        }

        public static DataInterfaces.IDepartmentRepository DepartmentRepository
        {
            get 
            { 
                return (DataInterfaces.IDepartmentRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IDepartmentRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IDepartmentRepository ) ) ); 
            }
        }

        public static DataInterfaces.IDiscountGroupRepository DiscountGroupRepository
        {
            get 
            { 
                return (DataInterfaces.IDiscountGroupRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IDiscountGroupRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IDiscountGroupRepository ) ) ); 
            }
        }

        public static DataInterfaces.IEmailTemplateDetailRepository EmailTemplateDetailRepository
        {
            get 
            { 
                return (DataInterfaces.IEmailTemplateDetailRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IEmailTemplateDetailRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IEmailTemplateDetailRepository ) ) ); 
            }
        }

        /// <summary>
        /// GiftCertificateDataSource reaches gift certificates through this property, so it
        /// resolves to whatever object is registered for IGiftCertificateRepository at call time.
        /// </summary>
        public static DataInterfaces.IGiftCertificateRepository GiftCertificateRepository
        {
            get 
            { 
                return (DataInterfaces.IGiftCertificateRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IGiftCertificateRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IGiftCertificateRepository ) ) ); 
            }
        }

        public static DataInterfaces.IGoogleFeedMappingRepository GoogleFeedMappingRepository
        {
            get 
            { 
                return (DataInterfaces.IGoogleFeedMappingRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IGoogleFeedMappingRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IGoogleFeedMappingRepository ) ) ); 
            }
        }

        public static DataInterfaces.IGoogleFeedTagRepository GoogleFeedTagRepository
        {
            get 
            { 
                return (DataInterfaces.IGoogleFeedTagRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IGoogleFeedTagRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IGoogleFeedTagRepository ) ) ); 
            }
        }

        public static DataInterfaces.IGoogleFeedTagValueRepository GoogleFeedTagValueRepository
        {
            get 
            { 
                return (DataInterfaces.IGoogleFeedTagValueRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IGoogleFeedTagValueRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IGoogleFeedTagValueRepository ) ) ); 
            }
        }

        public static DataInterfaces.IHelpRepository HelpRepository
        {
            get 
            { 
                return (DataInterfaces.IHelpRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IHelpRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IHelpRepository ) ) ); 
            }
        }

        public static DataInterfaces.IManufacturerRepository ManufacturerRepository
        {
            get 
            { 
                return (DataInterfaces.IManufacturerRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IManufacturerRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IManufacturerRepository ) ) ); 
            }
        }

        public static DataInterfaces.IBlogCategoryRepository BlogCategoryRepository
        {
            get 
            { 
                return (DataInterfaces.IBlogCategoryRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IBlogCategoryRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IBlogCategoryRepository ) ) ); 
            }
        }

        public static DataInterfaces.INewsLetterRepository NewsLetterRepository
        {
            get 
            { 
                return (DataInterfaces.INewsLetterRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.INewsLetterRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.INewsLetterRepository ) ) ); 
            }
        }

        public static DataInterfaces.INewsRepository NewsRepository
        {
            get 
            { 
                return (DataInterfaces.INewsRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.INewsRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.INewsRepository ) ) ); 
            }
        }

        public static DataInterfaces.IOptionGroupRepository OptionGroupRepository
        {
            get 
            { 
                return (DataInterfaces.IOptionGroupRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IOptionGroupRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IOptionGroupRepository ) ) ); 
            }
        }

        public static DataInterfaces.IOptionItemRepository OptionItemRepository
        {
            get 
            { 
                return (DataInterfaces.IOptionItemRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IOptionItemRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IOptionItemRepository ) ) ); 
            }
        }

        public static DataInterfaces.IOrderRepository OrderRepository
        {
            get 
            { 
                return (DataInterfaces.IOrderRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IOrderRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IOrderRepository ) ) ); 
            }
        }

        public static DataInterfaces.IOrderItemRepository OrderItemRepository
        {
            get 
            { 
                return (DataInterfaces.IOrderItemRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IOrderItemRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IOrderItemRepository ) ) ); 
            }
        }

        public static DataInterfaces.IPaymentLogRepository PaymentLogRepository
        {
            get 
            { 
                return (DataInterfaces.IPaymentLogRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IPaymentLogRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IPaymentLogRepository ) ) ); 
            }
        }

        public static DataInterfaces.IPaymentOptionRepository PaymentOptionRepository
        {
            get 
            { 
                return (DataInterfaces.IPaymentOptionRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IPaymentOptionRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IPaymentOptionRepository ) ) ); 
            }
        }

        public static DataInterfaces.IPayPalIpnRepository PayPalIpnRepository
        {
            get 
            { 
                return (DataInterfaces.IPayPalIpnRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IPayPalIpnRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IPayPalIpnRepository ) ) ); 
            }
        }

        public static DataInterfaces.IProductKitGroupRepository ProductKitGroupRepository
        {
            get 
            { 
                return (DataInterfaces.IProductKitGroupRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IProductKitGroupRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IProductKitGroupRepository ) ) ); 
            }
        }

        /// <summary>
        /// Nothing is memoized in this class: every read calls GetCacheEnabled and GetValue again,
        /// so whatever the utility holds at call time decides the instance returned.
        /// </summary>
        public static DataInterfaces.IProductRepository ProductRepository
        {
            get 
            {
                return (DataInterfaces.IProductRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IProductRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IProductRepository ) ) ); 
            }
        }

        public static DataInterfaces.IRecurringProfileRepository RecurringProfileRepository
        {
            get 
            { 
                return (DataInterfaces.IRecurringProfileRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IRecurringProfileRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IRecurringProfileRepository ) ) ); 
            }
        }

        public static DataInterfaces.IRmaRepository RmaRepository
        {
            get 
            { 
                return (DataInterfaces.IRmaRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IRmaRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IRmaRepository ) ) ); 
            }
        }

        public static DataInterfaces.IRmaActionRepository RmaActionRepository
        {
            get 
            { 
                return (DataInterfaces.IRmaActionRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IRmaActionRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IRmaActionRepository ) ) ); 
            }
        }

        public static DataInterfaces.IShippingOptionRepository ShippingOptionRepository
        {
            get 
            { 
                return (DataInterfaces.IShippingOptionRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IShippingOptionRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IShippingOptionRepository ) ) ); 
            }
        }

        public static DataInterfaces.IShippingOptionTypeRepository ShippingOptionTypeRepository
        {
            get 
            { 
                return (DataInterfaces.IShippingOptionTypeRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IShippingOptionTypeRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IShippingOptionTypeRepository ) ) ); 
            }
        }

        public static DataInterfaces.IShippingWeightRateRepository ShippingWeightRateRepository
        {
            get 
            { 
                return (DataInterfaces.IShippingWeightRateRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IShippingWeightRateRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IShippingWeightRateRepository ) ) ); 
            }
        }

        public static DataInterfaces.IShippingOrderTotalRateRepository ShippingOrderTotalRateRepository
        {
            get 
            { 
                return (DataInterfaces.IShippingOrderTotalRateRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IShippingOrderTotalRateRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IShippingOrderTotalRateRepository ) ) ); 
            }
        }

        public static DataInterfaces.IShippingZoneGroupRepository ShippingZoneGroupRepository
        {
            get 
            { 
                return (DataInterfaces.IShippingZoneGroupRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IShippingZoneGroupRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IShippingZoneGroupRepository ) ) ); 
            }
        }

        public static DataInterfaces.ISpecificationGroupRepository SpecificationGroupRepository
        {
            get 
            { 
                return (DataInterfaces.ISpecificationGroupRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ISpecificationGroupRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ISpecificationGroupRepository ) ) ); 
            }
        }

        public static DataInterfaces.ISpecificationItemRepository SpecificationItemRepository
        {
            get 
            {
                return (DataInterfaces.ISpecificationItemRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ISpecificationItemRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ISpecificationItemRepository ) ) ); 
            }
        }

        public static DataInterfaces.ISpecificationItemValueRepository SpecificationItemValueRepository
        {
            get
            {
                return (DataInterfaces.ISpecificationItemValueRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ISpecificationItemValueRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ISpecificationItemValueRepository ) ) ); 
            }
        }
        
        public static DataInterfaces.IStateRepository StateRepository
        {
            get
            {
                return (DataInterfaces.IStateRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IStateRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IStateRepository ) ) ); 
            }
        }

        /// <summary>
        /// Resolved through the same utility as the other repositories; it is a separate path from
        /// the IStoreRetriever handled by StoreRetriever and SetStoreRetriever.
        /// </summary>
        public static DataInterfaces.IStoreRepository StoreRepository
        {
            get
            {
                return (DataInterfaces.IStoreRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IStoreRepository ),
                             DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IStoreRepository ) ) );
            }
        }        

        public static DataInterfaces.ITaxClassRepository TaxClassRepository
        {
            get
            {
                return (DataInterfaces.ITaxClassRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ITaxClassRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ITaxClassRepository ) ) ); 
            }
        }

        /// <summary>
        /// Last of the repository properties; adding a new repository means adding a property with
        /// this lookup and registering both of its instances through SetUpRepository.
        /// </summary>
        public static DataInterfaces.IWishListRepository WishListRepository
        {
            get
            {
                return (DataInterfaces.IWishListRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IWishListRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IWishListRepository ) ) ); 
            }
        }

        // Revert back config back to non-stored config.
        public static void ClearConfigurationCache()
        {
            // Clearing the collection alone would be enough for it to be rebuilt, since
            // Configurations treats null as missing and rebuilds on its next read.
            _configurations = null;
            // Settings are cleared together with the collection, so the two stay in step after a
            // configuration change or a mode switch.
            _applicationSettings = null;
        }

        // Not thread-safe, must be call in early part of program (ex : Begin_Request)
        public static void SetUpRepository( Type type, object cached, object nonCached)
        {
            // Registers the instance returned while caching is enabled for this type.
            DataAccessContextUtility.SetValue( type, true, cached );

            // Registers the instance returned while caching is disabled; with both in place,
            // GetCacheEnabled alone decides which one a repository property returns.
            DataAccessContextUtility.SetValue( type, false, nonCached );
        }

        /// <summary>
        /// Switches between an empty configuration collection and one loaded from
        /// ConfigurationRepository, clearing the held data so the new mode takes effect on the next
        /// read.
        /// </summary>
        public static void EnableConfigurations(bool enabled)
        {
            _configEnabled = enabled;
            // Without this clear a non-empty collection would survive the switch, because
            // Configurations rebuilds only when the collection is null or empty; turning the mode
            // off would then keep returning the stored entries.
            ClearConfigurationCache();
        }

        // Not thread-safe, must be call in early part of program (ex : Global.asax)
        public static void SetStoreRetriever( IStoreRetriever storeRetriever )
        {
            // Replaces the default or earlier retriever; a configuration collection built before
            // this call keeps the retriever it was given until ClearConfigurationCache causes a
            // rebuild.
            _storeRetriever = storeRetriever;
        }
    }
}
