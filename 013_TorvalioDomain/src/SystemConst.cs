/*
 * Gathers application-wide constants: enum codes, file and layout paths, size limits, and cookie
 * and session names. It also builds the edition and version label from the license checks in
 * KeyUtilities. These are const values, so other assemblies that use them keep the old value until
 * they are rebuilt.
 */
using System;
using Torvalio.Domain;
using Torvalio.Deluxe.Domain;

namespace Torvalio.Domain
{
    public static class SystemConst
    {
        /// <summary>
        /// Each member has an explicit int value, so reordering the members does not change their
        /// numbers.
        /// </summary>
        public enum DiscountType : int
        {
            Step = 0,
            Fix = 1
        }
        public enum RecurringStatus : int
        {
            Canceled = 0,
            CreateVerified = 1,
            Expired = 2,
            New = 3,
            Ongoing = 4
        }
        /// <summary>
        /// Appears in the text built by CurrentTorvalioCartVersionNumber.
        /// </summary>
        public const string CurrentVersionNumber = "6.1.0";
        public const string CurrentMajorVersionNumber = "6";
        public const bool IsReleasedVersion = true;

        /// <summary>
        /// Has the same value as USCultureName below, since both come from Culture.USCultureName.
        /// </summary>
        public const string AdminDefaultCultureName = Culture.USCultureName;

        public const string LicenseFilePath = "~/LicenseKey.xml";
        public const string FreeTextBoxDirectory = "~/ClientScripts/FreeTextBox/";
        public const string MaximumWidthLeftSidebarImage = "218px";
        public const string MaximumWidthRightSidebarImage = "218px";
        public const int ProductMagnifierSize = 200;

        //This is the string used to format DateTime Displayed in the log
        public const string FormarDateTime = "MMM dd, yyyy";
        /// <summary>
        /// Unlike the layout paths below, these upload paths have no "~/" prefix.
        /// </summary>
        public const string OptionFileUpload = "Images/UploadFile/";
        public const string OptionFileTempPath = "Images/UploadFileTemp/";
        public const string OptionInputList = "Input List";

        public const string LayoutCategoryListPath = "~/Layouts/CategoryLists/";
        public const string LayoutDepartmentListPath = "~/Layouts/DepartmentLists/";
        public const string LayoutManufacturerListPath = "~/Layouts/ManufacturerLists/";
        public const string LayoutProductListPath = "~/Layouts/ProductLists/";
        public const string LayoutProductDetailsPath = "~/Layouts/ProductDetails/";

        public const string LayoutBlogListPath = "~/Blog/Layouts/BlogLists/";
        public const string LayoutBlogDetailsPath = "~/Blog/Layouts/BlogDetails/";

        public const string ApplicationSettingsFilePath = "~/App_Data/ApplicationSettings.config";

        public const string DefaultShippingMethod = "Store Shipping";
        public const string UnknownUser = "Unknown User";
        public const string AnonymousUser = "Anonymous User";
        public const string USCultureName = Culture.USCultureName;
        public const string DefaultUrlCultureName = Culture.DefaultUrlCultureName;

        public const int WaitDatabaseConfigUpgrade = 5000;

        /// <summary>
        /// Means unlimited product quantity.
        /// </summary>
        public const int UnlimitedNumber = 999999;

        /// <summary>
        /// Means unlimited product quantity type double.
        /// </summary>
        public const double UnlimitedNumberDouble = 999999.00;

        /// <summary>
        /// The decimal form of the same 999999 limit, for decimal arithmetic.
        /// </summary>
        public const decimal UnlimitedNumberDecimal = 999999.00M;

        public const int MaxConnectionStringLength = 128;
        public const string ConnectionStringAccessFilePath = "App_Data/ConnectionStrings_access.config";
        public const string ConnectionStringSQLFilePath = "App_Data/ConnectionStrings_sql.config";

        public const int DecimalPointLenght = 2;

        public const string CategoryTreeViewLeftKey = "CategoryTreeViewLeft";
        public const string DepartmentTreeViewLeftKey = "DepartmentTreeViewLeft";

        /// <summary>
        /// Names a browser cookie. The next constant names a session entry.
        /// </summary>
        public const string MobileViewBrowserCookieName = "MobileView";
        public const string IsViewInMobileSessionName = "IsViewMobile";

        public const int EBayUpdateLimitTimeRange = 30;

        public const int UploadSizeConfigFactor = 1024;

        /// <summary>
        /// Checks the licenses in a fixed order and returns the first match: Trial, then Server,
        /// Multistore and Deluxe. Community is returned when none of them match. A license that
        /// passes both the server and the multistore checks therefore reports "Server". The Deluxe
        /// check alone needs the domain registration key and domain name.
        /// </summary>
        public static string CurrentVersion()
        {
            if ( KeyUtilities.IsTrialLicense() )
            {
                return "Trial";
            }


            if ( KeyUtilities.IsServerLicense() )
            {
                return "Server";
            }

            if ( KeyUtilities.IsMultistoreLicense() )
            {
                return "Multistore";
            }

            if ( KeyUtilities.IsDeluxeLicense( Torvalio.Shared.DataAccess.DataAccessHelper.DomainRegistrationkey, Torvalio.Shared.DataAccess.DataAccessHelper.DomainName ) )
            {
                return "Deluxe";
            }
            else
            {
                return "Community";
            }
        }

        /// <summary>
        /// For example "TorvalioCart Multistore Ver. 6.1.0".
        /// </summary>
        public static string CurrentTorvalioCartVersionNumber()
        {
            return "TorvalioCart " + CurrentVersion() + " Ver. " + CurrentVersionNumber;
        }
    }
}
