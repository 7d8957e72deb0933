/*
 * HTTP module that runs on each request's AuthorizeRequest event. It asks UrlManager's shared
 * processor for the internal path matching the incoming path, query and mobile-folder test, then
 * rewrites the request to that path.
 */
using System;
using System.Web;
using Torvalio.UrlModuleLib;
using Torvalio.UrlModuleLib.Configuration;

namespace Torvalio
{
    public class UrlModule : IHttpModule
    {
        #region IHttpModule Members

        public virtual void Init( HttpApplication app )
        {
            app.AuthorizeRequest += new EventHandler( this.UrlModule_AuthorizeRequest );
        }

        protected virtual void UrlModule_AuthorizeRequest( Object sender, EventArgs e )
        {
            HttpApplication httpApplication = ( HttpApplication )sender;

            string data;
            string rewritePath = UrlManager.Processor.ProcessIncomingUrl(
                                                                httpApplication.Request.Path,
                                                                httpApplication.Request.Url.Query,
                                                                UrlManager.IsMobile(),
                                                                out data );

            // Passing false leaves the client path unchanged, so relative links in the rendered
            // page still resolve against the URL the browser asked for.
            httpApplication.Context.RewritePath( rewritePath, false );
        }
        public virtual void Dispose()
        {
        }

        #endregion
    }
}
