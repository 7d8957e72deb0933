/*
 * Watches one SQL table, or several, for changes through ASP.NET SqlCacheDependency objects and
 * reports them through the single ICacheDependencyUtility flag. The constructor that runs decides
 * the mode: a single table uses one SqlCacheDependency, and a set of tables uses an
 * AggregateCacheDependency holding one per table. Each read of the flag goes through
 * DependencyUpdateHelper. When that helper sees a change, or finds no dependency, it reports true
 * and builds a fresh dependency so the next read watches for a new change.
 * CreateSqlCacheTableForNotifications is a separate setup step that enables notifications on the
 * database and on any listed tables not yet registered.
 */
using System;
using System.Collections.Generic;
using System.Web.Caching;
using System.Data.SqlClient;
using Torvalio.Deluxe.Domain;

namespace Torvalio.Base.Domain
{
    public class CacheDependencyUtility : ICacheDependencyUtility
    {
        #region Private Variables

        /// <summary>
        /// Names a database entry that SqlCacheDependency resolves from the application's
        /// sqlCacheDependency configuration; it is not a connection string. Every dependency built
        /// here uses it.
        /// </summary>
        private const string connName = "StoreDB";
        private SqlCacheDependency _sqlCacheDependency = null;
        private AggregateCacheDependency _aggregateCacheDependency = null;
        private List<string> _tableNameList = new List<string>();
        private string _tableName;
        /// <summary>
        /// Selects which of the two dependency fields DependencyUpdateHelper reads. It defaults to
        /// single-table mode, which the parameterless constructor keeps with no table name set.
        /// </summary>
        private bool _isSqlCacheDependency = true;

        #endregion

        #region Constructors

        public CacheDependencyUtility()
            : base()
        {
        }

        /// <summary>
        /// A single string argument binds to this overload rather than to the params one. Any
        /// failure is swallowed and leaves _sqlCacheDependency null, so the first getHasChanged
        /// retries creation and reports a change.
        /// </summary>
        public CacheDependencyUtility( string tableName )
        {
            try
            {
                _tableName = tableName;
                SetSqlCacheDependency();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reached with zero, two or more names, or with an explicit array. The name list is kept
        /// even when building fails, so later retries use it. With zero names, the aggregate holds
        /// no dependencies.
        /// </summary>
        public CacheDependencyUtility( params string[] tableNameList )
        {
            try
            {
                _tableNameList.Clear();

                foreach (string tableName in tableNameList)
                {
                    _tableNameList.Add( tableName );
                }

                SetAggregateCacheDependency();
            }
            catch
            {
                _aggregateCacheDependency = null;
            }
        }

        #endregion

        #region Private Methods
        private void SetSqlCacheDependency()
        {
            _isSqlCacheDependency = true;
            _sqlCacheDependency = new SqlCacheDependency( connName, _tableName );
        }

        /// <summary>
        /// The mode flag is set before building, so a table whose dependency throws partway through
        /// still leaves the helper in aggregate mode. Each call creates a fresh aggregate rather
        /// than reusing the old one.
        /// </summary>
        private void SetAggregateCacheDependency()
        {
            _isSqlCacheDependency = false;
            _aggregateCacheDependency = new AggregateCacheDependency();

            foreach (string tableName in _tableNameList)
            {
                SqlCacheDependency scd = new SqlCacheDependency( connName, tableName );
                _aggregateCacheDependency.Add( scd );
            }
        }
        #endregion

        #region  Interface ICacheDependencyUtility Members

        /// <summary>
        /// Unless IsMultistoreLicense returns true, this always reports false and never creates or
        /// rebuilds a dependency.
        /// </summary>
        bool ICacheDependencyUtility.getHasChanged
        {
            get
            {
                if (!KeyUtilities.IsMultistoreLicense())
                    return false;
                else
                    return this.DependencyUpdateHelper();
            }
        }

        #endregion
        /// <summary>
        /// A SqlCacheDependency stays in the changed state once its table changes, so after
        /// reporting true the helper replaces it with a fresh one. Trace: after the table is
        /// edited, the first read returns true and rebuilds, and the second read returns false
        /// until the next edit.
        /// </summary>
        private bool DependencyUpdateHelper()
        {
            bool result = false;
            if (_isSqlCacheDependency)
            {
                // No dependency exists because construction failed, so creation is retried and a
                // change is reported. This retry is not wrapped in a try, so its exception reaches
                // the caller of getHasChanged.
                if (_sqlCacheDependency == null)
                {
                    SetSqlCacheDependency();
                    result = true;
                }
                else
                {
                    result = _sqlCacheDependency.HasChanged;
                    if (result)
                    {
                        SetSqlCacheDependency();
                    }
                }
            }
            else
            {
                if (_aggregateCacheDependency == null)
                {
                    try
                    {
                        SetAggregateCacheDependency();
                    }
                    catch
                    {
                        _aggregateCacheDependency = null;
                    }
                    // Reported even when the retry failed and the field is still null, so every
                    // read returns true until creation succeeds.
                    result = true;
                }
                else
                {
                    result = _aggregateCacheDependency.HasChanged;
                    if (result)
                    {
                        SetAggregateCacheDependency();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Enables polling notifications for the database first, because the list of enabled tables
        /// is read from the setup that step creates. It then enables each listed table that is not
        /// yet registered, so running it again only adds the missing tables.
        /// </summary>
        public void CreateSqlCacheTableForNotifications( string connectionString )
        {
            //Enable SqlNotification for the database using connectionString
            SqlCacheDependencyAdmin.EnableNotifications( connectionString );

            //Get the status of tables registered to SqlNotifications
            String[] tableNames = SqlCacheDependencyAdmin.GetTablesEnabledForNotifications( connectionString );

            //This List command need to be Manual added
            string[] sqlTables = 
            {
                "Admin",
                "AdminMenuAdvanced",
                "AdminMenuAdvancedLocale",
                "AdminMenuAdvancedPermission",
                "AdminMenuAdvancedPermissionLocale",
                "AdminMenuClassic",
                "AdminMenuClassicLocale",
                "AdminMenuPage",
                "AdminMenuPageLocale",
                "AdminMenuPermission",
                "Affiliate",
                "AffiliateOrders",
                "AffiliatePayment",
                "aspnet_Membership",
                "aspnet_Profile",
                "aspnet_Users",
                "aspnet_UsersInRoles",
                "Banner",
                "BannerLocale",
                "Blog",
                "BlogCategory",
                "BlogCategoryLocale",
                "BlogCategoryItem",
                "BlogStore",
                "BlogComment",
                "Cart",
                "CartItem",
                "Category",
                "CategoryLocale",
                "Configuration",
                "ConfigurationDescription",
                "ConfigurationValue",
                "Content",
                "ContentLocale",
                "ContentMenu",
                "ContentMenuItem",
                "ContentMenuItemLocale",
                "Country",
                "Coupon",
                "Culture",
                "Currency",
                "Customer",
                "CustomerReview",
                "CustomerRewardPoint",
                "CustomerSubscription",
                "Department",
                "DepartmentLocale",
                "DiscountGroup",
                "DiscountRule",
                "EBayTemplate",
                "EmailTemplateDetail",
                "EmailTemplateDetailLocale",
                "GiftCertificate",
                "GiftRegistry",
                "GiftRegistryItem",
                "Help",
                "LanguageText",
                "ManufacturerLocale",
                "Manufacturer",
                "News",
                "Newsletter",
                "NewsLocale",
                "OptionCombination",
                "OptionGroup",
                "OptionGroupLocale",
                "OptionItem",
                "OptionItemLocale",
                "OrderItem",
                "OrderItemRecurring",
                "OrderNote",
                "Orders",
                "OrderTracking",
                "Page",
                "PaymentLog",
                "PaymentOption",
                "PaymentOptionLocale",
                "PayPalIPN",
                "Product",
                "ProductCategory",
                "ProductCustomPrice",
                "ProductDepartment",
                "ProductGiftCertificate",
                "ProductImage",
                "ProductKit",
                "ProductKitGroup",
                "ProductKitGroupLocale",
                "ProductKitItem",
                "ProductLocale",
                "ProductOptionGroup",
                "ProductPrice",
                "ProductRecurring",
                "ProductShippingCost",
                "ProductSpecification",
                "ProductStock",
                "ProductSubscription",
                "PromotionGroup",
                "PromotionGroupLocale",
                "PromotionGroupSubGroup",
                "PromotionProduct",
                "PromotionSubGroup",
                "ProductMetaInformation",
                "QuickBooksLog",
                "QuickBooksLogItem",
                "QuickBooksLogSummary",
                "RecurringProfile",
                "Rma",
                "RmaAction",
                "SearchLog",
                "Shipping",
                "ShippingAddress",
                "ShippingLocale",
                "ShippingOptionType",
                "ShippingWeightRate",
                "ShippingOrderTotalRate",
                "ShippingZone",
                "ShippingZoneGroup",
                "ShippingZoneItem",
                "SpecificationGroup",
                "SpecificationGroupLocale",
                "SpecificationItem",
                "SpecificationItemLocale",
                "State",
                "Store",
                "SubscriptionLevel",
                "TaxClass",
                "TaxClassRule",
                "WishList"
            };

            // Checks each listed name against the registered names with ordinal, case-sensitive
            // Equals, so a name registered with different casing counts as missing.
            foreach (String sqlTable in sqlTables)
            {
                Boolean isExists = false;
                //Check status of Enable SqlNotification for all tables for the app
                foreach (String tableName in tableNames)
                {
                    if (tableName.Equals( sqlTable ))
                    {
                        isExists = true;
                    }
                }

                // If sqlTable not exists then Enable SqlNotification
                if (!isExists)
                {
                    //Enable SqlNotification for tables that were not enabled for notifications
                    SqlCacheDependencyAdmin.EnableTableForNotifications( connectionString, sqlTable );
                }
            }
        }
    }
}
