/*
 * Works out which store the current web request belongs to, and builds storefront URLs for stores
 * and orders. Without a multistore license, every lookup resolves to store "1". With one, the
 * storefront host, without www and the scheme, is looked up as a store URL name, and any failure
 * falls back to the null store's ID "0". IsStorefrontUrl classifies the current request through
 * HttpContext.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Torvalio;
using Torvalio.Domain.Stores;
using Torvalio.Shared.WebUI;
using System.Web.Configuration;
using Torvalio.Deluxe.Domain;

namespace Torvalio.Domain.Stores
{
    public class StoreRetriever : IStoreRetriever
    {
        /// <summary>
        /// Null or "0" means the store is not resolved yet. GetCurrentStoreID treats both the same
        /// way.
        /// </summary>
        private string _storeID = null;

        private string GetStoreIDFromURL()
        {
            if ( !KeyUtilities.IsMultistoreLicense() )
                return Store.RegularStoreID;

            // Any exception from the lookup, such as an unknown host, becomes "0" instead of
            // propagating.
            try
            {
                return DataAccessContext.StoreRepository.GetStoreIDByUrlName(
                        UrlPath.GetStoreFrontUrlWithoutWWWandHTTP() );
            }
            catch ( Exception )
            {
                return Store.Null.StoreID;
            }
        }

        public StoreRetriever()
        {
            _storeID = GetStoreIDFromURL();
        }

        public StoreRetriever( string storeID )
        {
            _storeID = storeID;
        }


        #region IStoreRetrieve Members

        /// <summary>
        /// A failed lookup leaves "0", so the next call tries the URL again. An ID other than "0"
        /// given to the constructor is kept as it is.
        /// </summary>
        public string GetCurrentStoreID()
        {
            if ( _storeID == null || _storeID == "0" )
            {
                _storeID = GetStoreIDFromURL();
            }
            return _storeID;
        }

        /// <summary>
        /// Resolves the store from the URL on every call instead of using _storeID. Errors are
        /// logged and Store.Null is returned.
        /// </summary>
        public Store GetStore()
        {
            try
            {
                return DataAccessContext.StoreRepository.GetOne( GetStoreIDFromURL() );
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
                return Store.Null;
            }
        }

        public string GetStorefrontUrlByStoreID( string storeID )
        {
            return FormatURL( DataAccessContext.StoreRepository.GetOne( storeID ).UrlName );
        }

        /// <summary>
        /// Finds the store through the order's StoreID, then builds the URL as
        /// GetStorefrontUrlByStoreID does.
        /// </summary>
        public string GetStorefrontUrlByOrderID( string orderID )
        {
            Domain.Orders.Order order = DataAccessContext.OrderRepository.GetOne( orderID );
            return GetStorefrontUrlByStoreID( order.StoreID );
        }

        public bool IsStorefrontUrl()
        {
            UrlPath currentURL = new UrlPath( HttpContext.Current.Request.Url.AbsoluteUri );
            if ( currentURL.IsStorefrontUrl()
                || IsGatewayFolder() 
                || IsMobileFolder() 
                || IsFacebookFolder() 
                || IsBlogFolder()
            )
                return true;
            else
                return false;
        }

        private string FormatURL( string url )
        {
            string source = "http://" + url;
            Uri uri = new Uri( source );
            return uri.AbsoluteUri;
        }

        //is this page in Gateway folder
        private bool IsGatewayFolder()
        {
            UrlPath currentURL = new UrlPath( HttpContext.Current.Request.Url.AbsoluteUri );
            // Only the first application subfolder is checked, compared in lower case.
            if ( currentURL.ExtractFirstApplicationSubfolder().ToLower() == "gateway" )
                return true;
            return false;
        }

        /// <summary>
        /// Uri.Segments keeps each trailing slash, so a path /shop/mobile/page.aspx yields "/",
        /// "shop/", "mobile/" and "page.aspx". Dropping the last character turns "mobile/" into
        /// "mobile", which matches in any letter case. The Facebook and Blog checks below work the
        /// same way.
        /// </summary>
        private bool IsMobileFolder()
        {
            foreach ( string segment in HttpContext.Current.Request.Url.Segments )
            {
                if ( segment.Substring( 0, segment.Length - 1 ).ToLower().Equals( "mobile" ) )
                    return true;
            }
            return false;
        }

        private bool IsFacebookFolder()
        {
            foreach ( string segment in HttpContext.Current.Request.Url.Segments )
            {
                if ( segment.Substring( 0, segment.Length - 1 ).ToLower().Equals( "facebook" ) )
                    return true;
            }
            return false;
        }

        private bool IsBlogFolder()
        {
            foreach ( string segment in HttpContext.Current.Request.Url.Segments )
            {
                if ( segment.Substring( 0, segment.Length - 1 ).ToLower().Equals( "blog" ) )
                    return true;
            }
            return false;
        }

        #endregion
    }
}
