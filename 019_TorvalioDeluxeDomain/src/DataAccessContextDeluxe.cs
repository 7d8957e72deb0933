using System;
using Torvalio.Base.Domain;

namespace Torvalio.Deluxe.Domain
{
    /// <summary>
    /// Static entry point for the Deluxe repositories. Like DataAccessContext, it keeps nothing of
    /// its own: registrations and cache flags live in DataAccessContextUtility, so a repository
    /// registered through either context is found by both.
    /// </summary>
    public static class DataAccessContextDeluxe
    {
        /// <summary>
        /// Every accessor looks the repository up again on each read. GetCacheEnabled picks the
        /// cached or the non-cached instance registered by SetUpRepository, and the result is cast
        /// to the interface. A type never registered throws KeyNotFoundException.
        /// </summary>
        public static DataInterfaces.IAffiliateRepository AffiliateRepository
        {
            // Each read repeats the lookup, so two reads can return different instances if the
            // flag or registration changes in between. Keep the result in a local for a run of
            // calls.
            get
            {
                return (DataInterfaces.IAffiliateRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IAffiliateRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IAffiliateRepository ) ) );
            }
        }

        /// <summary>
        /// This uses the same lookup as AffiliateRepository. A registered instance that does not
        /// implement this interface makes the cast throw InvalidCastException.
        /// </summary>
        public static DataInterfaces.IAffiliateOrderRepository AffiliateOrderRepository
        {
            get
            {
                return (DataInterfaces.IAffiliateOrderRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IAffiliateOrderRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IAffiliateOrderRepository ) ) );
            }
        }

        public static DataInterfaces.IAffiliatePaymentRepository AffiliatePaymentRepository
        {
            get
            {
                return (DataInterfaces.IAffiliatePaymentRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IAffiliatePaymentRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IAffiliatePaymentRepository ) ) );
            }
        }

        public static DataInterfaces.ICustomerRewardPointRepository CustomerRewardPointRepository
        {
            get
            {
                return (DataInterfaces.ICustomerRewardPointRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICustomerRewardPointRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICustomerRewardPointRepository ) ) );
            }
        }

        public static DataInterfaces.ICustomerSubscriptionRepository CustomerSubscriptionRepository
        {
            get
            {
                return (DataInterfaces.ICustomerSubscriptionRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ICustomerSubscriptionRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ICustomerSubscriptionRepository ) ) );
            }
        }

        public static DataInterfaces.IEBayListRepository EBayListRepository
        {
            get
            {
                return (DataInterfaces.IEBayListRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IEBayListRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IEBayListRepository ) ) );
            }
        }

        public static DataInterfaces.IEBayTemplateRepository EBayTemplateRepository
        {
            get
            {
                return (DataInterfaces.IEBayTemplateRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IEBayTemplateRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IEBayTemplateRepository ) ) );
            }
        }

        public static DataInterfaces.IGiftRegistryRepository GiftRegistryRepository
        {
            get
            {
                return (DataInterfaces.IGiftRegistryRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IGiftRegistryRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IGiftRegistryRepository ) ) );
            }
        }

        public static DataInterfaces.IProductSubscriptionRepository ProductSubscriptionRepository
        {
            get
            {
                return (DataInterfaces.IProductSubscriptionRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IProductSubscriptionRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IProductSubscriptionRepository ) ) );
            }
        }

        public static DataInterfaces.IPromotionGroupRepository PromotionGroupRepository
        {
            get
            {
                return (DataInterfaces.IPromotionGroupRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IPromotionGroupRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IPromotionGroupRepository ) ) );
            }
        }

        public static DataInterfaces.IGiftRegistryItemRepository GiftRegistryItemRepository
        {
            get
            {
                return (DataInterfaces.IGiftRegistryItemRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IGiftRegistryItemRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IGiftRegistryItemRepository ) ) );
            }
        }

        public static DataInterfaces.IPromotionProductRepository PromotionProductRepository
        {
            get
            {
                return (DataInterfaces.IPromotionProductRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IPromotionProductRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IPromotionProductRepository ) ) );
            }
        }

        /// <summary>
        /// If the cached instance is Torvalio.Data.QuickBooksLogRepository, its cache is cleared
        /// only by saves made through that instance.
        /// </summary>
        public static DataInterfaces.IQuickBooksLogRepository QuickBooksLogRepository
        {
            get
            {
                return (DataInterfaces.IQuickBooksLogRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.IQuickBooksLogRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.IQuickBooksLogRepository ) ) );
            }
        }

        public static DataInterfaces.ISubscriptionLevelRepository SubscriptionLevelRepository
        {
            get
            {
                return (DataInterfaces.ISubscriptionLevelRepository)DataAccessContextUtility.GetValue( typeof( DataInterfaces.ISubscriptionLevelRepository ),
                                                 DataAccessContextUtility.GetCacheEnabled( typeof( DataInterfaces.ISubscriptionLevelRepository ) ) );
            }
        }

        // Not thread-safe, must be call in early part of program (ex : Begin_Request)
        public static void SetUpRepository( Type type, object cached, object nonCached )
        {
            // Same storage and keys as DataAccessContext.SetUpRepository: the cached instance
            // under flag true, the non-cached one under false.
            DataAccessContextUtility.SetValue( type, true, cached );

            // Calling this again for the same type replaces both instances, so later property
            // reads return the new ones.
            DataAccessContextUtility.SetValue( type, false, nonCached );
        }
    }
}
