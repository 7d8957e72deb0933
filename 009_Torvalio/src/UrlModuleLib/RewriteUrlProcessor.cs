using System;
using System.Text.RegularExpressions;
using Torvalio.UrlModuleLib.Configuration;

namespace Torvalio.UrlModuleLib
{
    /// <summary>
    /// Rewrites incoming friendly addresses by the incoming rules and builds outgoing friendly
    /// addresses from the outgoing rules, where {0} is the ID and {1} the URL name (a rule that
    /// takes only a name has it as {0}).
    /// </summary>
    public class RewriteUrlProcessor : UrlProcessor
    {
        #region Private

        /// <summary>
        /// Null until SetUp runs. Every method here reads these fields, so SetUp must come before
        /// any address is rewritten or built.
        /// </summary>
        private string _applicationPath;
        private string _mobileApplicationPath;
        private UrlConfiguration _config;

        /// <summary>
        /// Puts the application path in place of a leading "~"; doubled slashes (a root
        /// application's "//Mobile") become one.
        /// </summary>
        private static string ResolveUrl( string applicationPath, string url )
        {
            // Only a leading "~" is replaced. With applicationPath "/shop", "~/p/(\d+)" becomes
            // "/shop//p/(\d+)" and then "/shop/p/(\d+)"; with a root path "/" it ends as
            // "/p/(\d+)".
            if ( url.StartsWith( "~" ) )
                url = applicationPath + "/" + url.Substring( 1 );
            // This runs on the whole string, so a run of slashes anywhere in it, including inside
            // a LookFor pattern, becomes one slash.
            return Regex.Replace( url, "/{2,}", "/" );
        }

        #endregion

        #region Public Methods

        public override void SetUp( string applicationPath,
                           string mobileApplicationPath,
                           UrlConfiguration config )
        {
            _applicationPath = applicationPath;
            _mobileApplicationPath = mobileApplicationPath;
            _config = config;
        }

        /// <summary>
        /// Returns the SendTo of the first rule whose pattern matches the whole path, with the
        /// original query string joined to it, and sets data from the rule's OutData. An address
        /// no rule matches comes back as it is, with empty data.
        /// </summary>
        public override string ProcessIncomingUrl( string originalPath, string originalQueryString, bool isMobile, out string data )
        {
            // A mobile request resolves "~" against the mobile path and uses the rule's Mobile
            // fields throughout.
            string applicationPath = isMobile ? _mobileApplicationPath : _applicationPath;
            // A null query reads as empty. The leading "?" is dropped so that it is not doubled
            // when the query is joined back.
            string query = ( originalQueryString ?? String.Empty ).TrimStart( '?' );

            // Rules are tried in configuration order and the first match wins, so a broad pattern
            // listed early hides the rules after it.
            foreach ( UrlRule rule in _config.IncomingRules )
            {
                string lookFor = isMobile ? rule.MobileLookFor : rule.LookFor;
                if ( String.IsNullOrEmpty( lookFor ) )
                    continue;

                // LookFor is regex text, anchored to the whole path and matched without regard to
                // case. Its regex characters are not escaped, so a literal "." must be written as
                // "\.".
                Match match = Regex.Match( originalPath, "^" + ResolveUrl( applicationPath, lookFor ) + "$",
                    RegexOptions.IgnoreCase );
                if ( match.Success )
                {
                    // match.Result expands substitutions such as $1 from the pattern's groups.
                    // "^/shop/p/(\d+)$" on "/shop/p/42" with SendTo "~/Product.aspx?ID=$1" gives
                    // "/shop/Product.aspx?ID=42".
                    data = match.Result( isMobile ? rule.MobileOutData : rule.OutData );
                    string sendTo = ResolveUrl( applicationPath, match.Result( isMobile ? rule.MobileSendTo : rule.SendTo ) );
                    if ( query.Length == 0 )
                        return sendTo;
                    // The original query goes after any query the SendTo already has: "?ID=42"
                    // plus "page=2" gives "?ID=42&page=2".
                    return sendTo + ( sendTo.Contains( "?" ) ? "&" : "?" ) + query;
                }
            }

            data = String.Empty;
            return ( query.Length == 0 ) ? originalPath : originalPath + "?" + query;
        }

        public override string ResolveOutgoingCategoryUrl( string categoryID, string categoryName )
        {
            // Outgoing rules are composite format strings. A literal brace must be doubled, and a
            // placeholder beyond the arguments passed throws FormatException.
            return String.Format( _config.OutgoingRules.CategoryRule, categoryID, categoryName );
        }

        public override string ResolveOutgoingDepartmentUrl( string departmentID, string departmentUrlName )
        {
            return String.Format( _config.OutgoingRules.DepartmentRule, departmentID, departmentUrlName );
        }

        public override string ResolveOutgoingManufacturerUrl( string manufacturerID, string manufacturerUrlName )
        {
            return String.Format( _config.OutgoingRules.ManufacturerRule, manufacturerID, manufacturerUrlName );
        }

        public override string ResolveOutgoingProductUrl( string productID, string productUrlName )
        {
            return String.Format( _config.OutgoingRules.ProductRule, productID, productUrlName );
        }

        public override string ResolveOutgoingTellFriendUrl( string productUrlName )
        {
            // Only one argument is passed, so this rule may use {0} alone; a {1} in it throws
            // FormatException.
            return String.Format( _config.OutgoingRules.TellFriendRule, productUrlName );
        }

        public override string ResolveOutgoingCustomerReviewUrl( string productUrlName )
        {
            return String.Format( _config.OutgoingRules.CustomerReviewRule, productUrlName );
        }

        public override string ResolveOutgoingContentUrl( string contentID, string contentUrlName )
        {
            return String.Format( _config.OutgoingRules.ContentRule, contentID, contentUrlName );
        }

        public override string ResolveOutgoingContentMenuUrl( string contentMenuItemID, string contentMenuUrlName )
        {
            return String.Format( _config.OutgoingRules.ContentMenuRule, contentMenuItemID, contentMenuUrlName );
        }

        public override string ResolveOutgoingNewsUrl( string newsID, string newsUrlName )
        {
            return String.Format( _config.OutgoingRules.NewsRule, newsID, newsUrlName );
        }

        public override string ResolveOutgoingBlogUrl( string blogID, string blogUrlName )
        {
            return String.Format( _config.OutgoingRules.BlogRule, blogID, blogUrlName );
        }

        public override string ResolveOutgoingBlogListUrl( string blogListUrlName )
        {
            return String.Format( _config.OutgoingRules.BlogListRule, blogListUrlName );
        }

        public override string ResolveOutgoingBlogCategoryUrl( string blogCategoryUrlName )
        {
            return String.Format( _config.OutgoingRules.BlogCategoryListRule, blogCategoryUrlName );
        }

        public override string ResolveOutgoingPromotionUrl( string promotionID, string promotionUrlName )
        {
            return String.Format( _config.OutgoingRules.PromotionRule, promotionID, promotionUrlName );
        }

        #endregion
    }
}
