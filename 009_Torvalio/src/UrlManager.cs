/*
 * Builds storefront link URLs and classifies the current request. A single UrlProcessor is created
 * on first use of Processor from the incoming and outgoing rule files. UrlModule uses it to
 * rewrite incoming paths, and the Get*Url methods here use it for links. Most Get*Url methods read
 * the UseSimpleCatalogUrl setting: when it is on they ask the processor for a named URL, otherwise
 * they build an app-relative .aspx address with the ID in the query string, and mobile variants
 * insert the Mobile folder. IsMobile, IsFacebook and IsBlog test the path segments, while
 * IsMobileClient and IsMobileDevice inspect cookies, headers and the user agent.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using Torvalio.Domain;
using Torvalio.UrlModuleLib;
using Torvalio.UrlModuleLib.Configuration;
using Torvalio.Shared.WebUI;

namespace Torvalio
{
    public static class UrlManager
    {
        #region Private Fields

        /// <summary>
        /// Static, so one processor serves the whole app domain; Processor fills it on its first
        /// call and never replaces it.
        /// </summary>
        private static UrlProcessor _urlProcessor;

        /// <summary>
        /// App-relative paths resolved with Server.MapPath, so loading them needs a current request
        /// context.
        /// </summary>
        private static string _incomingRulesPath = "~/DataFiles/UrlRewrite/IncomingRules.xml";
        private static string _outgoingRulesPath = "~/DataFiles/UrlRewrite/OutgoingRules.xml";
        private static string _mobileAgentRegexFilePath = "~/DataFiles/MobileAgentRegex.xml";

        /// <summary>
        /// Filled by ReadMobileRegexFromFiles. The browser pattern is matched against the whole
        /// user agent, the apps pattern against only its first four characters.
        /// </summary>
        private static Regex _mobileBrowserRegex;
        private static Regex _mobileAppsRegex;

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes the Rule of rows named MobileBrowser and MobileApps from the first table of the
        /// mobile agent XML file; names are trimmed and compared with exact case, and both patterns
        /// compile case-insensitive and multiline. It returns early only when both fields are set,
        /// so a file lacking either row is read again on every call. A later row with the same name
        /// replaces an earlier one.
        /// </summary>
        private static void ReadMobileRegexFromFiles()
        {
            // Read mobile regex from file into the memory.
            if ( _mobileBrowserRegex != null && _mobileAppsRegex != null )
                return;

            // Read file and cache data
            DataSet dataSet = new DataSet();
            dataSet.ReadXml( HttpContext.Current.Server.MapPath( _mobileAgentRegexFilePath ) );
            DataTable mobileAgentTable = dataSet.Tables[ 0 ];

            for ( int count = 0; count <= mobileAgentTable.Rows.Count - 1; count++ )
            {
                if ( mobileAgentTable.Rows[ count ][ "Name" ].ToString().Trim() == "MobileBrowser" )
                {
                    _mobileBrowserRegex =
                        new Regex(
                            mobileAgentTable.Rows[ count ][ "Rule" ].ToString().Trim(),
                            RegexOptions.IgnoreCase | RegexOptions.Multiline );
                }
                else if ( mobileAgentTable.Rows[ count ][ "Name" ].ToString().Trim() == "MobileApps" )
                {
                    _mobileAppsRegex =
                        new Regex(
                            mobileAgentTable.Rows[ count ][ "Rule" ].ToString().Trim(),
                            RegexOptions.IgnoreCase | RegexOptions.Multiline );
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Check request whether it is mobile client or not.
        /// </summary>
        /// <returns></returns>
        public static bool IsMobileClient()
        {
            HttpRequest request = HttpContext.Current.Request;
            HttpResponse response = HttpContext.Current.Response;

            // A parseable MobileView cookie decides outright. Otherwise the first test that fires
            // decides, in this order: browser profile, X-WAP-Profile header, Accept header, user
            // agent. With none of them the answer stays false.
            bool isMobileDevice = false;
            bool existingCookie = false;

            // Read from cookie
            HttpCookie cookie = request.Cookies[ "MobileView" ];
            // Boolean.TryParse reads back the True/False text written below, ignoring case. An
            // unparseable value such as yes falls through to detection, and the cookie is then
            // written again.
            if ( cookie != null && Boolean.TryParse( cookie.Value, out isMobileDevice ) )
            {
                existingCookie = true;
            }
            else
            {
                // Check if a browser profile already set the IsMobileDevice
                // property to true.
                if ( request.Browser.IsMobileDevice )
                {
                    isMobileDevice = true;
                }
                // Check if HTTP_X_WAP_PROFILE header is set
                else if ( request.ServerVariables[ "HTTP_X_WAP_PROFILE" ] != null )
                {
                    isMobileDevice = true;
                }
                // Check if the file types that the client accepts define a WAP
                // or WML file.
                else if ( request.ServerVariables[ "HTTP_ACCEPT" ] != null
                     && ( request.ServerVariables[ "HTTP_ACCEPT" ].ToLower().Contains( "wap" )
                          || request.ServerVariables[ "HTTP_ACCEPT" ].ToLower().Contains( "wml+xml" ) ) )
                {
                    isMobileDevice = true;
                }
                // Compare the User-Agent header against a known list of
                // User-Agent headers to check if the device is a mobile
                // device.
                else if ( request.ServerVariables[ "HTTP_USER_AGENT" ] != null )
                {
                    string userAgent = request.ServerVariables[ "HTTP_USER_AGENT" ];

                    // Read mobile agent regex from file only once
                    ReadMobileRegexFromFiles();

                    // Math.Min keeps the substring in range for short agents: for Mozilla/5.0 the
                    // apps pattern sees Mozi, and for a two-character agent it sees both
                    // characters.
                    isMobileDevice = ( _mobileBrowserRegex.IsMatch( userAgent ) || _mobileAppsRegex.IsMatch( userAgent.Substring( 0, Math.Min( 4, userAgent.Length ) ) ) );
                }
            }

            // The cookie has no expiry, so the browser keeps it for its session. Later requests
            // that send it back take the cookie branch above and skip detection.
            if ( !existingCookie )
                response.Cookies.Add( new HttpCookie( "MobileView", isMobileDevice.ToString() ) );

            return isMobileDevice;
        }

        /// <summary>
        /// Returns false when there is a "MobileDevice" cookie (any value) or no user agent. Otherwise
        /// a browser flagged as mobile, or a user agent holding one of the listed substrings, returns
        /// true, and any other browser false.
        /// </summary>
        public static bool IsMobileDevice( HttpRequest Request )
        {
            // Lowercasing makes the substring tests below case-insensitive. A missing header
            // leaves null, which the final else maps to false.
            string user_agent = Request.UserAgent != null ? Request.UserAgent.ToLower() : null;

            // This profile flag is only consulted when no MobileDevice cookie exists and a user
            // agent is present.
            bool isMobileDevice = Request.Browser.IsMobileDevice;

            if ( Request.Cookies[ "MobileDevice" ] != null )
            {
                if ( Request.Cookies[ "MobileDevice" ].Value == "IgnoreMobile" )
                {
                    return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if ( user_agent != null )
                {
                    // True when the profile flag is set or any listed substring occurs; e.g. an
                    // agent containing the word Mobile in any case lowercases to text holding
                    // mobile, so the result is true.
                    if ( !isMobileDevice &&
                            !user_agent.Contains( "iphone" ) &&
                            !user_agent.Contains( "ipad" ) &&
                            !user_agent.Contains( "blackberry" ) &&
                            !user_agent.Contains( "mobile" ) &&
                            !user_agent.Contains( "android" ) &&
                            !user_agent.Contains( "windows ce" ) &&
                            !user_agent.Contains( "opera mini" ) &&
                            !user_agent.Contains( "palm" ) )
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsMobile()
        {
            // Without a request context the answer is false rather than an exception.
            if ( HttpContext.Current == null ) return false;
            string[] urlSegments = HttpContext.Current.Request.Url.Segments;
            // Segments keep their trailing slash, and dropping the last character turns Mobile/
            // into Mobile. For /Store/Mobile/Product.aspx the segments are /, Store/, Mobile/ and
            // Product.aspx, and the third matches. A folder at any depth counts, and case is
            // ignored. The final segment has no slash, so it loses a real character instead.
            for ( int i = 0; i < urlSegments.Length; i++ )
            {
                string segment = urlSegments[ i ];
                if ( segment.Substring( 0, segment.Length - 1 ).ToLower().Equals( MobileFolder.ToLower() ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same segment test as IsMobile, made against FacebookFolder.
        /// </summary>
        public static bool IsFacebook()
        {
            if ( HttpContext.Current == null ) return false;
            string[] urlSegments = HttpContext.Current.Request.Url.Segments;
            for ( int i = 0; i < urlSegments.Length; i++ )
            {
                string segment = urlSegments[ i ];
                if ( segment.Substring( 0, segment.Length - 1 ).ToLower().Equals( FacebookFolder.ToLower() ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same segment test as IsMobile, made against BlogFolder.
        /// </summary>
        public static bool IsBlog()
        {
            if ( HttpContext.Current == null ) return false;
            string[] urlSegments = HttpContext.Current.Request.Url.Segments;
            for ( int i = 0; i < urlSegments.Length; i++ )
            {
                string segment = urlSegments[ i ];
                if ( segment.Substring( 0, segment.Length - 1 ).ToLower().Equals( BlogFolder.ToLower() ) )
                    return true;
            }
            return false;
        }

        #endregion

        #region Public Properties

        public static UrlProcessor Processor
        {
            get
            {
                // Read on every access but used only when the processor is first built, so the
                // processor keeps the application path of the first request that reached it.
                string applicationPath = HttpContext.Current.Request.ApplicationPath;
                if ( _urlProcessor == null )
                {
                    // GetConfig may return rules cached for this host and application path instead
                    // of reading the files; the chosen rules then go to Create.
                    UrlConfiguration config = new UrlConfiguration( _incomingRulesPath, _outgoingRulesPath );
                    // The mobile path is the application path plus /Mobile, so /Store gives
                    // /Store/Mobile.
                    _urlProcessor = UrlProcessor.Create( applicationPath, applicationPath + "/" + MobileFolder, config.GetConfig() );
                }

                return _urlProcessor;
            }
        }

        /// <summary>
        /// Used both to build mobile links and, ignoring case, by IsMobile to spot mobile requests,
        /// so changing it changes both.
        /// </summary>
        public static string MobileFolder
        {
            get
            {
                return "Mobile";
            }
        }

        /// <summary>
        /// Folder for Facebook links and for IsFacebook's segment test.
        /// </summary>
        public static string FacebookFolder
        {
            get
            {
                return "Facebook";
            }
        }

        /// <summary>
        /// Folder for query-string blog links and for IsBlog's segment test.
        /// </summary>
        public static string BlogFolder
        {
            get
            {
                return "Blog";
            }
        }

        #endregion

        #region Sitemap Url

        /// <summary>
        /// Sitemap links never use the processor. With UseSimpleCatalogUrl on they pass the URL
        /// name as the query value, otherwise the ID; e.g. urlName shoes gives
        /// ~/Catalog.aspx?CategoryName=shoes, and a null value formats as empty.
        /// </summary>
        public static string GetCategoryUrlSiteMap( Object categoryID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return string.Format( "~/Catalog.aspx?CategoryName={0}", urlName );
            else
                return string.Format( "~/Catalog.aspx?CategoryID={0}", categoryID );
        }

        /// <summary>
        /// Same choice as GetCategoryUrlSiteMap, for Department.aspx.
        /// </summary>
        public static string GetDepartmentUrlSiteMap( Object departmentID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return string.Format( "~/Department.aspx?DepartmentName={0}", urlName );
            else
                return string.Format( "~/Department.aspx?DepartmentID={0}", departmentID );
        }

        /// <summary>
        /// Same choice as GetCategoryUrlSiteMap, for Product.aspx.
        /// </summary>
        public static string GetProductUrlSiteMap( Object productID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return string.Format( "~/Product.aspx?ProductName={0}", urlName );
            else
                return string.Format( "~/Product.aspx?ProductID={0}", productID );
        }


        #endregion

        #region Storefront Url

        /// <summary>
        /// With UseSimpleCatalogUrl on, both arguments are turned into strings for the processor,
        /// so neither may be null. With it off, urlName is ignored and ID 5 gives
        /// ~/Catalog.aspx?CategoryID=5.
        /// </summary>
        public static string GetCategoryUrl( Object categoryID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingCategoryUrl( categoryID.ToString(), urlName.ToString() );
            else
                return "~/Catalog.aspx?CategoryID=" + categoryID.ToString();
        }

        /// <summary>
        /// Replace swaps every ~/ in the processor's URL for ~/Mobile/, so ~/x becomes ~/Mobile/x.
        /// A URL without ~/ comes back without the folder.
        /// </summary>
        public static string GetMobileCategoryUrl( Object categoryID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingCategoryUrl( categoryID.ToString(), urlName.ToString() ).Replace( "~/", "~/" + MobileFolder + "/" );
            else
                return "~/" + MobileFolder + "/Catalog.aspx?CategoryID=" + categoryID.ToString();
        }

        /// <summary>
        /// Ignores urlName and the simple-URL setting, and always builds a Default.aspx query with
        /// Index=3 under the Facebook folder.
        /// </summary>
        public static string GetFacebookCategoryUrl( Object categoryID, Object urlName )
        {
            return "~/" + FacebookFolder + "/Default.aspx?Index=3&CategoryID=" + categoryID.ToString();
        }

        /// <summary>
        /// Same pattern as GetCategoryUrl, for departments.
        /// </summary>
        public static string GetDepartmentUrl( Object departmentID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingDepartmentUrl( departmentID.ToString(), urlName.ToString() );
            else
                return "~/Department.aspx?DepartmentID=" + departmentID.ToString();
        }

        /// <summary>
        /// Same pattern as GetCategoryUrl, for manufacturers.
        /// </summary>
        public static string GetManufacturerUrl( Object manufacturerID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingManufacturerUrl( manufacturerID.ToString(), urlName.ToString() );
            else
                return "~/Manufacturer.aspx?ManufacturerID=" + manufacturerID.ToString();
        }

        /// <summary>
        /// Also the base of GetProductFullUrl, which expects an app-relative ~/ result.
        /// </summary>
        public static string GetProductUrl( Object productID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingProductUrl( productID.ToString(), urlName.ToString() );
            else
                return "~/Product.aspx?ProductID=" + productID.ToString();
        }

        /// <summary>
        /// Same ~/ to ~/Mobile/ replacement as GetMobileCategoryUrl.
        /// </summary>
        public static string GetMobileProductUrl( Object productID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingProductUrl( productID.ToString(), urlName.ToString() ).Replace( "~/", "~/" + MobileFolder + "/" );
            else
                return "~/" + MobileFolder + "/Product.aspx?ProductID=" + productID.ToString();
        }

        /// <summary>
        /// Like GetFacebookCategoryUrl, but with a ProductID query value.
        /// </summary>
        public static string GetFacebookProductUrl( Object productID, Object urlName )
        {
            return "~/" + FacebookFolder + "/Default.aspx?Index=3&ProductID=" + productID.ToString();
        }

        public static string GetProductFullUrl( Object productID, Object urlName )
        {
            string url = GetProductUrl( productID, urlName );
            // Only a leading ~ triggers the cut, and the cut removes two characters:
            // ~/Product.aspx?ProductID=7 becomes Product.aspx?ProductID=7 before
            // UrlPath.StorefrontUrl is put in front. A result without ~ is appended unchanged.
            if ( url.StartsWith( "~" ) )
            {
                url = url.Substring( 2 ); //Remove the ~/ at the first.
            }
            return UrlPath.StorefrontUrl + url;
        }

        /// <summary>
        /// In simple mode only urlName reaches the processor, so the ID matters only to the
        /// query-string form.
        /// </summary>
        public static string GetTellFriendUrl( Object productID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingTellFriendUrl( urlName.ToString() );
            else
                return "~/TellFriend.aspx?ProductID=" + productID.ToString();
        }

        /// <summary>
        /// Calls the same processor method as GetTellFriendUrl, so in simple mode a promotion and a
        /// product with the same urlName get the same URL. Only the query-string form names
        /// PromotionID.
        /// </summary>
        public static string GetPromotionTellFriendUrl( Object promotionID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingTellFriendUrl( urlName.ToString() );
            else
                return "~/TellFriend.aspx?PromotionID=" + promotionID.ToString();
        }

        /// <summary>
        /// The query-string form writes the folder as Mobile directly, which is the value
        /// MobileFolder returns.
        /// </summary>
        public static string GetTellFriendMobileUrl( Object productID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingTellFriendUrl( urlName.ToString() ).Replace( "~/", "~/" + MobileFolder + "/" );
            else
                return "~/Mobile/TellFriend.aspx?ProductID=" + productID.ToString();
        }

        /// <summary>
        /// Mobile counterpart of GetPromotionTellFriendUrl, with the same ~/ replacement as
        /// GetMobileCategoryUrl.
        /// </summary>
        public static string GetPromotionTellFriendMobileUrl( Object promotionID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingTellFriendUrl( urlName.ToString() ).Replace( "~/", "~/" + MobileFolder + "/" );
            else
                return "~/Mobile/TellFriend.aspx?PromotionID=" + promotionID.ToString();
        }

        /// <summary>
        /// As with GetTellFriendUrl, only urlName is used in simple mode.
        /// </summary>
        public static string GetCustomerReviewUrl( Object productID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingCustomerReviewUrl( urlName.ToString() );
            else
                return "~/CustomerReview.aspx?ProductID=" + productID.ToString();
        }

        /// <summary>
        /// Same pattern as GetCategoryUrl, for content pages.
        /// </summary>
        public static string GetContentUrl( Object contentID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingContentUrl( contentID.ToString(), urlName.ToString() );
            else
                return "~/Content.aspx?ContentID=" + contentID.ToString();
        }

        /// <summary>
        /// Same pattern as GetCategoryUrl, for content menu items.
        /// </summary>
        public static string GetContentMenuUrl( object contentMenuItemID, object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingContentMenuUrl( contentMenuItemID.ToString(), urlName.ToString() );
            else
                return "~/ContentMenuItem.aspx?ContentMenuItemID=" + contentMenuItemID.ToString();
        }

        /// <summary>
        /// Same pattern as GetCategoryUrl, for news details.
        /// </summary>
        public static string GetNewsUrl( Object newsID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingNewsUrl( newsID.ToString(), urlName.ToString() );
            else
                return "~/NewsDetails.aspx?NewsID=" + newsID.ToString();
        }
        
        /// <summary>
        /// The query-string form sits under BlogFolder, so IsBlog is true for requests to it.
        /// </summary>
        public static string GetBlogUrl( Object blogID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingBlogUrl( blogID.ToString(), urlName.ToString() );
            else
                return "~/" + BlogFolder + "/BlogDetails.aspx?BlogID=" + blogID.ToString();
        }

        /// <summary>
        /// urlName is used in both forms: as the processor's argument, or as the BlogListName query
        /// value.
        /// </summary>
        public static string GetBlogListUrl( Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingBlogListUrl( urlName.ToString() );
            else
                return "~/" + BlogFolder + "/BlogList.aspx?BlogListName=" + urlName.ToString();
        }

        /// <summary>
        /// urlName is used in both forms: as the processor's argument, or as the CategoryName query
        /// value.
        /// </summary>
        public static string GetBlogCategoryUrl( Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingBlogCategoryUrl( urlName.ToString() );
            else
                return "~/" + BlogFolder + "/CategoryList.aspx?CategoryName=" + urlName.ToString();
        }

        /// <summary>
        /// The query key here is PromoID, not PromotionID.
        /// </summary>
        public static string GetPromotionUrl( Object promotionID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingPromotionUrl( promotionID.ToString(), urlName.ToString() );
            else
                return "~/PromotionDetail.aspx?PromoID=" + promotionID.ToString();
        }

        /// <summary>
        /// Same ~/ to ~/Mobile/ replacement as GetMobileCategoryUrl.
        /// </summary>
        public static string GetMobilePromotionUrl( Object promotionID, Object urlName )
        {
            if ( DataAccessContext.Configurations.GetBoolValue( "UseSimpleCatalogUrl" ) )
                return Processor.ResolveOutgoingPromotionUrl( promotionID.ToString(), urlName.ToString() ).Replace( "~/", "~/" + MobileFolder + "/" );
            else
                return "~/" + MobileFolder + "/PromotionDetail.aspx?PromoID=" + promotionID.ToString();
        }

        /// <summary>
        /// Facebook promotion links use Index=2, unlike the Index=3 of category and product links.
        /// </summary>
        public static string GetFacebookPromotionUrl( Object promotionID, Object urlName )
        {
            return "~/" + FacebookFolder + "/Default.aspx?Index=2&PromoID=" + promotionID.ToString();
        }

        #endregion
    }
}
