/*
 * Holds one shared URL processor for the application and defines the calls the rewriting code
 * makes on it. The static constructor creates that instance as a RewriteUrlProcessor. Create
 * configures the same instance through SetUp and returns it, so every caller shares it. The
 * methods here are virtual defaults: SetUp does nothing, and ProcessIncomingUrl and every resolve
 * method return an empty string.
 */
using System;

namespace Torvalio.UrlModuleLib
{
    public class UrlProcessor
    {
        // This class is a placeholder for the specific calls performed
        // by the rewriting and regex engine to an extender class

        #region Private

        private static UrlProcessor _instance;

        #endregion

        #region Constructors

        static UrlProcessor()
        {
            _instance = new UrlProcessor();
            // This assignment replaces the plain UrlProcessor made just before, so the base
            // instance is never handed out.
            _instance = new RewriteUrlProcessor();
        }

        public UrlProcessor()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Calls SetUp on every use and returns the same object each time; UrlManager keeps the
        /// result in its own field.
        /// </summary>
        public static UrlProcessor Create(
            string applicationPath,
            string mobileApplicationPath,
            Configuration.UrlConfiguration config )
        {
            _instance.SetUp( applicationPath, mobileApplicationPath, config );
            return _instance;
        }

        public virtual void SetUp( string applicationPath,
                           string mobileApplicationPath,
                           Configuration.UrlConfiguration config )
        {
        }

        /// <summary>
        /// The default sets data to empty and returns an empty path, which UrlModule passes on to
        /// RewritePath.
        /// </summary>
        public virtual string ProcessIncomingUrl( string originalPath, string originalQueryString, bool isMobile, out string data )
        {
            data = String.Empty;

            return String.Empty;
        }

        /// <summary>
        /// Returning empty means a simple-mode link from UrlManager is empty unless a derived class
        /// overrides this; the other resolve methods behave the same way.
        /// </summary>
        public virtual string ResolveOutgoingCategoryUrl( string categoryID, string categoryName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingDepartmentUrl( string departmentID, string departmentUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingManufacturerUrl( string manufacturerID, string manufacturerUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingProductUrl( string productID, string productUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingTellFriendUrl( string productUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingCustomerReviewUrl( string productUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingContentUrl( string contentID, string contentUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingContentMenuUrl( string contentMenuItemID, string contentMenuUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingNewsUrl( string newsID, string newsUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingBlogUrl( string blogID, string blogUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingBlogListUrl( string blogListUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingBlogCategoryUrl( string blogCategoryUrlName )
        {
            return String.Empty;
        }

        public virtual string ResolveOutgoingPromotionUrl( string promotionID, string promotionUrlName )
        {
            return String.Empty;
        }

        #endregion
    }
}
