/*
 * Holds a store's identity fields and seeds a newly created store with its own settings, content
 * menus and email templates, copied from defaults. CreateStoreConfigCollection drives the seeding
 * in a fixed order. First, single-culture settings each get one value copied from the null store.
 * Next, multi-culture settings get every culture's null-store value copied. Then the configuration
 * cache is cleared, and US-culture content menus and email templates are created if the store has
 * none. Each copy or create step first checks for data the store already has, so repeating the
 * call does not duplicate it. NullStore is a shared singleton with the default StoreID "0", the ID
 * under which default configuration values are looked up.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Contents;
using System.Collections;
using Torvalio.Domain.EmailTemplates;
using Torvalio.Domain.Base;
using Torvalio.Domain;

namespace Torvalio.Domain.Stores
{
    /// <summary>
    /// A store record; a new instance starts with StoreID "0", empty names and IsEnabled true.
    /// Clone copies these fields.
    /// </summary>
    public class Store: ICloneable
    {
        #region Public Properties

        /// <summary>
        /// The ID that StoreRetriever returns for every request when the license is not multistore.
        /// It is also the literal "1" whose email templates SetupEmailTemplate copies.
        /// </summary>
        public const string RegularStoreID = "1";
        /// <summary>
        /// Always returns the same NullStore object, whose IsNull is true, so callers can test
        /// IsNull rather than compare with null.
        /// </summary>
        public static Store Null
        {
            get { return NullStore.Instance; }
        }

        /// <summary>
        /// False here and true only in NullStore, the one override in this document.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }        

        public string StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public string StoreName
        {
            get { return _storeName; }
            set { _storeName = value; }
        }

        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        #endregion

        /// <summary>
        /// "0" is the same ID the null store carries, so a Store built with the default constructor
        /// looks like the null store's ID until StoreID is set.
        /// </summary>
        private string _storeID = "0";
        private string _storeName = String.Empty;
        private string _urlName = String.Empty;
        private bool _isEnabled = true;

        /// <summary>
        /// Settings that hold one value per store, whatever the culture.
        /// CreateStoreConfigSingleCulture copies each of them to a new store, and
        /// CanUseMultiStoreConfig accepts these names. TopContentMenu, LeftContentMenu and
        /// RightContentMenu are copied here first and may then be rewritten by
        /// CreateContentMenuItem with the new store's own menu IDs.
        /// </summary>
        private static string[] _configsSingleCultureList = 
        {
            "StoreTheme",
            "MobileTheme",
        
            "RootCategory",
            "RootDepartment",
            
            //Display
            "DefaultCategoryListLayout",
            "DefaultDepartmentListLayout",
            "DefaultProductListLayout",
            "DefaultProductDetailsLayout",
            "ProductItemsPerPage",
            "CategoryItemsPerPage",
            "ManufacturerItemsPerPage",            
            "NumberOfSubCategoryMenuColumn",
            "NumberOfSubCategoryMenuItem",
            "DepartmentItemsPerPage",
            "NumberOfProductColumn",
            "NumberOfCategoryColumn",
            "NumberOfDepartmentColumn",
            "CategoryMenuType",
            "DepartmentMenuType",
            "CategoryMenuLevel",
            "DepartmentMenuLevel",
            "CategoryDynamicDropDownDisplay",
            "DepartmentDynamicDropDownDisplay",
            "ManufacturerDynamicDropDownDisplay",
            "CategoryDynamicDropDownLevel",
            "DepartmentDynamicDropDownLevel",
    
            // Widget
            "RandomProductShow",
            "ProductBestSellingShow",
            "RecentlyViewedProductDisplay",
            "RecentlyViewedProductShow",                        
            "WidgetAddThisIsEnabled",
            "WidgetLikeBoxIsEnabled",
            "WidgetLivePersonIsEnabled",

            "RestrictAccessToShop",
            "PriceRequireLogin",
            "SaleTaxExempt",
            "CheckoutMode",

            "EnableBundlePromo",
            "EnableRMA",
            "EnableReviewPerCulture",

            "CategoryShowProductList",
            "DepartmentShowProductList",

            "SearchMode",
            "MobileView",
            "FacetedSearchEnabled",
            "PriceNavigationStep",
            "MaximunInterval",

            "EnableManufacturer",            
            "ManufacturerMenuType",
            
            "EnableAddToCartNotification",
            
            "EnableQuickView",
            "AdvancedSearchMode",

            "StoreBannerModuleDisplay",
            "StoreBannerEffectMode",
            "StoreBannerSlideSpeed",
            "StoreBannerEffectPeriod",

            "CategoryListModuleDisplay",

            "DepartMentListModuleDisplay",

            "DepartmentHeaderMenuDisplay",
            "ManufacturerHeaderMenuDisplay",
            "HeaderMenuStyle",

            "TodaySpecialModuleDisplay",
            "ProductSpecialEffectMode",
            "ProductSpecialTransitionSpeed",
            "ProductSpecialEffectWaitTime",

            "CurrencyModuleDisplay",

            "NewsletterModuleDisplay",

            "SpecialOfferModuleDisplay",
            "SpecialOfferImage",

            "PaymentLogoModuleDisplay",
            "PaymentLogoImage",

            "SearchModuleDisplay",
            "DisplayCategoryInQuickSearch",

            "MiniCartModuleDisplay",
            
            "CouponModuleDisplay",

            "FeaturedMerchantModuleDisplay",
            "FeaturedMerchantCount",
            "FeaturedMerchantImage1",
            "FeaturedMerchantImage2",
            "FeaturedMerchantImage3",
            "FeaturedMerchantUrl1",
            "FeaturedMerchantUrl2",
            "FeaturedMerchantUrl3",

            "FreeShippingModuleDisplay",
            "FreeShippingImage",

            "SecureModuleDisplay",
            "SecureImage",

            "BestsellersModuleDisplay",
            
            "FeaturedProductModuleDisplay",

            "NewsModuleDisplay",

            "WishListEnabled",
            "TellAFriendEnabled",
            "GiftRegistryModuleDisplay",

            "DefaultDisplayCurrencyCode",

            "CompareListEnabled",
            "CompareProductShow",

            "EnableSiteGreetingText",
            "EnableAccountGreetingText",

            "CompanyZip",
            "CompanyPhone",
            "CompanyFax",
            "CompanyEmail",
            "EnableMap",
            "Latitude",
            "Longitude",            
            "LogoImage",

            "SmtpAuthenRequired",
            "SmtpUserName",
            "SmtpPassword",
            "SmtpServer",
            "SmtpPort",
            "SmtpSslRequired",

            "TopContentMenu",
            "LeftContentMenu",
            "RightContentMenu",

            "TopContentMenuType",
            "LeftContentMenuType",
            "RightContentMenuType",

            "DefaultWebsiteLanguage",
            "LanguageKeywordBaseCulture",
            "EnableSSL",

            "StoreDefaultCountry",

            // Bundle And Promotion
            "BundlePromotionShow",
            "BundlePromotionColumn",
            "BundlePromotionDisplay",

            "GoogleSitemapsIsIncludesCategories",
            "GoogleSitemapsIsIncludesProducts", 
            "GoogleSitemapsIsIncludesContents", 
            "GoogleSitemapsChangeFrequency", 
            "GoogleSitemapsURLPriority", 

            // Facebook
            "FacebookLoginEnabled",
            "FacebookAPIKey",
            "FacebookAppSecret",
            "FacebookAccessToken",

            // Blog
            "BlogEnabled",
            "BlogListItemsPerPage",
            "BlogTheme",
            "DefaultBlogListLayout",
            "DefaultBlogDetailsLayout",

            "FacebookCommentEnabled",
            "FacebookCommentAPIKey",
            "FacebookCommentNumberOfPosts",

            "BlogCommentEnabled",
            "BlogCommentsPerPage",
            "BlogCommentsSortOrder",

            "DisplayArchivesEnabled",

            "BlogCountInCategoryBox",

            // Loyalty & Rewards
            "PointSystemEnabled",
            "RewardPoints",
            "PointValue",

            "EnableNewArrivalProduct",
            "ProductNewArrivalNumber",
            "MaximumDisplayProductNewArrival",

            "GoogleAnalyticsEnabled",
            "GoogleAnalyticsAccount",
            "GoogleAnalyticsCustomCodeEnabled",
            "GoogleAnalyticsCustomCode"
        };

        /// <summary>
        /// Settings that hold one value per culture per store. CreateStoreConfigMultiCulture copies
        /// them culture by culture, and CanUseMultiStoreConfig also accepts these names.
        /// </summary>
        private static string[] _configsMultiCultureList = 
        {
            "CompanyName",
            "Title",
            "CompanyAddress",
            "CompanyCity",
            "CompanyState",    
            "CompanyCountry",
            
            "SiteName",
            "SiteDescription",
            "Sitekeyword",
            
            "SiteGreetingText",
            "AccountGreetingText",

            // Blog
            "BlogPageTitle",

            "DefaultProductPageTitle",
            "DefaultProductMetaKeyword",
            "DefaultProductMetaDescription",

            "DefaultCategoryPageTitle",
            "DefaultCategoryMetaKeyword",
            "DefaultCategoryMetaDescription",

            "DefaultDepartmentPageTitle",
            "DefaultDepartmentMetaKeyword",
            "DefaultDepartmentMetaDescription"
        };

        /// <summary>
        /// Linear scan that returns true as soon as any value belongs to storeID, in any culture. A
        /// configuration with no values returns false.
        /// </summary>
        private bool IsExistConfigValue( Configuration config, string storeID )
        {
            foreach ( ConfigurationValue value in config.Values )
            {
                if ( value.StoreID == storeID )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the target store once, then copies only the settings with no value for it.
        /// GetValue with Null reads the default held under the null store, and the existing values
        /// of the store are never touched.
        /// </summary>
        private void CreateStoreConfigSingleCulture( string storeID, string[] configSingleList )
        {
            Store store = DataAccessContext.StoreRepository.GetOne( storeID );
            foreach ( string configName in configSingleList )
            {
                if ( !IsExistConfigValue( DataAccessContext.Configurations[ configName ], storeID ) )
                {
                    DataAccessContext.ConfigurationRepository.UpdateValue(
                        DataAccessContext.Configurations[ configName ],
                        DataAccessContext.Configurations.GetValue( configName, Null ),
                        store );
                }
            }
        }

        /// <summary>
        /// Copies the null store's value for every culture of each listed setting to the target
        /// store.
        /// </summary>
        private void CreateStoreConfigMultiCulture( string storeID, string[] configsMultiList )
        {
            Store store = DataAccessContext.StoreRepository.GetOne( storeID );
            foreach ( string multiConfigsName in configsMultiList )
            {
                Configuration config = DataAccessContext.Configurations[ multiConfigsName ];
                // The loop below walks this snapshot, taken before any value is written for this
                // configuration.
                IList<ConfigurationValue> configValues = config.Values.Clone();

                // The check covers all cultures at once. If the store has a value in even one
                // culture, no culture is copied for this setting.
                if ( !IsExistConfigValue( config, storeID ) )
                {
                    foreach ( ConfigurationValue value in configValues )
                    {
                        // Only rows of the null store, ID "0", are copied. For example, rows
                        // (store 0, culture A), (store 0, culture B) and (store 2, culture A) give
                        // a new store 3 two writes, one for A and one for B.
                        if ( value.StoreID == Null.StoreID )
                        {
                            DataAccessContext.ConfigurationRepository.UpdateValue(
                                DataAccessContext.CultureRepository.GetOne( value.CultureID ),
                                config,
                                value.ItemValue,
                                store );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the US culture from its name to an ID and then to the entity. The menu setup
        /// and the template setup both work in that one culture.
        /// </summary>
        private void SetUpStoreInformation( string storeID )
        {
            Culture culture = DataAccessContext.CultureRepository.GetOne(
                DataAccessContext.CultureRepository.GetIDByName( Culture.USCultureName ) );
            SetUpContentManagement( culture, storeID );
            SetupEmailTemplate( culture, storeID );
        }

        private void SetUpContentManagement( Culture culture, string storeID )
        {
            IList<ContentMenuItem> menuItems = DataAccessContext.ContentMenuItemRepository.GetByStoreID( culture, storeID, "ContentMenuItemID", BoolFilter.ShowAll );
            // Menus are created only when the store has no menu items in this culture. Top, Left
            // and Right roots are then created in that order.
            if ( menuItems.Count == 0 )
            {
                CreateContentMenuItem( storeID, "Top", "Root Top Menu", "Topmenu", "TopContentMenu" );
                CreateContentMenuItem( storeID, "Left", "Root Left Menu", "Leftmenu", "LeftContentMenu" );
                CreateContentMenuItem( storeID, "Right", "Root Right Menu", "Rightmenu", "RightContentMenu" );
            }
            // The cache is cleared even when no menu was created.
            DataAccessContext.ClearConfigurationCache();
        }

        /// <summary>
        /// Gives a store that has no email templates in this culture a copy of each template of
        /// store "1", together with its locales.
        /// </summary>
        private void SetupEmailTemplate( Culture culture, string storeID )
        {
            IList<EmailTemplateDetail> emails = DataAccessContext.EmailTemplateDetailRepository.GetAll( culture, "EmailTemplateDetailID", storeID );
            if ( emails.Count == 0 )
            {
                IList<EmailTemplateDetail> emailsNull = DataAccessContext.EmailTemplateDetailRepository.GetAll( culture, "EmailTemplateDetailID", "1" );
                foreach ( EmailTemplateDetail emailDetail in emailsNull )
                {
                    // Locales must be fetched while the detail still carries its source ID. The
                    // next line overwrites that ID, after which this lookup could not be made.
                    IList<ILocale> locales = DataAccessContext.EmailTemplateDetailRepository.GetLocales( emailDetail.EmailTemplateDetailID );

                    // Resetting the ID to "0" and setting the new StoreID detaches the object from
                    // the source template before Save. Each locale's ID is reset the same way
                    // below.
                    emailDetail.EmailTemplateDetailID = "0";
                    emailDetail.StoreID = storeID;
                    foreach ( ILocale locale in locales )
                    {
                        EmailTemplateDetailLocale emailDetailLocale = ( EmailTemplateDetailLocale ) locale;
                        emailDetailLocale.EmailTemplateDetailID = "0";
                        emailDetail.Locales.Add( emailDetailLocale );
                    }
                    DataAccessContext.EmailTemplateDetailRepository.Save( emailDetail );
                }
                // Unlike SetUpContentManagement, this clears the cache only when templates were
                // copied.
                DataAccessContext.ClearConfigurationCache();
            }            
        }

        /// <summary>
        /// Builds one disabled root menu item in the US culture, with ContentMenuID "1", ContentID
        /// "0" and sort order 1, and gives it a newly saved ContentMenu to refer to. The ID of that
        /// menu is then stored in the setting named by configName for this store.
        /// </summary>
        private void CreateContentMenuItem( string storeID, string name, string description, string urlName, string configName )
        {
            Store store = DataAccessContext.StoreRepository.GetOne( storeID );
            Culture culture = DataAccessContext.CultureRepository.GetOne( DataAccessContext.CultureRepository.GetIDByName( Culture.USCultureName ) );
            ContentMenuItem item = new ContentMenuItem( culture );
            item.Name = name;
            item.MenuPosition = ContentMenuItem.MenuPositionType.Root;
            item.Description = description;
            item.ContentMenuID = "1";
            item.ContentID = "0";
            item.IsEnabled = false;
            ContentMenu contentMenu = new ContentMenu();
            contentMenu.IsEnabled = item.IsEnabled;
            // The ContentMenu is saved first and the returned object replaces the local one, so
            // ReferringMenuID below gets the ID of the saved menu.
            contentMenu = DataAccessContext.ContentMenuRepository.Save( contentMenu );
            item.ReferringMenuID = contentMenu.ContentMenuID;
            item.SortOrder = 1;
            item.UrlName = urlName;
            item.StoreID = storeID;
            // The item is saved only after ReferringMenuID, UrlName and StoreID are set. The
            // configuration write that follows reuses ReferringMenuID.
            DataAccessContext.ContentMenuItemRepository.Save( item );
            // Update Top/Left/Right ContentMenu Config
            DataAccessContext.ConfigurationRepository.UpdateValue( DataAccessContext.Configurations[ configName ], item.ReferringMenuID, store );
        }


        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone makes a shallow copy. All four fields are strings or a bool, so setting
        /// a property on the copy leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            Store newObject = ( Store ) this.MemberwiseClone();
            return newObject;
        }

        #endregion

        #region Save Information

        /// <summary>
        /// All defaults come from the field initializers.
        /// </summary>
        public Store()
        { }

        #endregion

        /// <summary>
        /// Runs the two copy steps, clears the cache, then sets up menus and templates. An empty
        /// list skips only its own copy step. The cache clear and the setup still run. A null list
        /// throws on Length. The cache is cleared before SetUpStoreInformation, so reads through
        /// Configurations after this point do not see cached data from before the writes.
        /// </summary>
        public void CreateStoreConfigCollection( string storeID, string[] configSingleList, string[] configMultiList )
        {
            ConfigurationCollection collection = new ConfigurationCollection();

            if ( configSingleList.Length > 0 )
                CreateStoreConfigSingleCulture( storeID, configSingleList );
            if ( configMultiList.Length > 0 )
                CreateStoreConfigMultiCulture( storeID, configMultiList );

            DataAccessContext.ClearConfigurationCache();
            SetUpStoreInformation( storeID );
        }

        /// <summary>
        /// Seeds a store with every setting in both built-in lists.
        /// </summary>
        public void CreateStoreConfigCollection( string storeID )
        {
            CreateStoreConfigCollection( storeID, _configsSingleCultureList, _configsMultiCultureList );
        }

        /// <summary>
        /// Case-insensitive match against both lists. For example, "sitename" returns true through
        /// the multi-culture list, while a name in neither list returns false.
        /// </summary>
        public static bool CanUseMultiStoreConfig( string configName )
        {
            foreach ( string config in _configsSingleCultureList )
            {
                if ( String.Compare( config, configName, true ) == 0 )
                    return true;
            }
            foreach ( string config in _configsMultiCultureList )
            {
                if ( String.Compare( config, configName, true ) == 0 )
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A private constructor and a static field allow exactly one instance. It inherits every Store
    /// member unchanged, including the default StoreID "0", and overrides only IsNull.
    /// </summary>
    public class NullStore : Store
    {
        private static Store _instance = new NullStore();

        private NullStore()
        {
        }

        public static Store Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }
    }
}
