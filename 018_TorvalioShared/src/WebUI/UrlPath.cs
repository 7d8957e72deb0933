using System;
using System.Web;

namespace Torvalio.Shared.WebUI
{
    /// <summary>
    /// A request URL seen from the application's root: which sub-folder of the application it is
    /// in, and the storefront's own root URL.
    /// </summary>
    public class UrlPath
    {
        private readonly Uri _uri;

        public UrlPath( string url )
        {
            _uri = new Uri( url );
        }

        /// <summary>
        /// The application's root URL for the current request, ending with "/".
        /// </summary>
        public static string StorefrontUrl
        {
            get
            {
                HttpRequest request = HttpContext.Current.Request;
                return request.Url.GetLeftPart( UriPartial.Authority ) +
                    request.ApplicationPath.TrimEnd( '/' ) + "/";
            }
        }

        /// <summary>
        /// StorefrontUrl without its scheme, a leading "www." and the closing "/", e.g.
        /// "shop.example.com/store".
        /// </summary>
        public static string GetStoreFrontUrlWithoutWWWandHTTP()
        {
            string url = StorefrontUrl;
            url = url.Substring( url.IndexOf( "://", StringComparison.Ordinal ) + 3 );
            if ( url.StartsWith( "www.", StringComparison.OrdinalIgnoreCase ) )
                url = url.Substring( 4 );
            return url.TrimEnd( '/' );
        }

        /// <summary>
        /// The address the visitor sees: the request's own URL before any rewriting.
        /// </summary>
        public static string GetDisplayedUrl()
        {
            HttpRequest request = HttpContext.Current.Request;
            return request.Url.GetLeftPart( UriPartial.Authority ) + request.RawUrl;
        }

        /// <summary>
        /// The path and query below the application root, e.g. "Mobile/Catalog.aspx?CategoryID=1".
        /// </summary>
        public string ExtractRelativePathFromApplicationFolder()
        {
            string path = _uri.PathAndQuery;
            string applicationPath = ( HttpContext.Current == null ) ? "/" : HttpContext.Current.Request.ApplicationPath;
            if ( path.StartsWith( applicationPath, StringComparison.OrdinalIgnoreCase ) )
                path = path.Substring( applicationPath.Length );
            return path.TrimStart( '/' );
        }

        /// <summary>
        /// The first folder below the application root, or "" for a page in the root itself.
        /// </summary>
        public string ExtractFirstApplicationSubfolder()
        {
            string path = _uri.AbsolutePath;
            string applicationPath = ( HttpContext.Current == null ) ? "/" : HttpContext.Current.Request.ApplicationPath;
            if ( path.StartsWith( applicationPath, StringComparison.OrdinalIgnoreCase ) )
                path = path.Substring( applicationPath.Length );

            string[] segments = path.TrimStart( '/' ).Split( '/' );
            return ( segments.Length > 1 ) ? segments[ 0 ] : "";
        }

        /// <summary>
        /// Storefront pages are those in the application root.
        /// </summary>
        public bool IsStorefrontUrl()
        {
            return ExtractFirstApplicationSubfolder() == "";
        }
    }
}
