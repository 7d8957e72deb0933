/*
 * Renders the adapted control. When UrlPath reports the current request URL as a storefront URL,
 * rendering goes through RewriteFormHtmlTextWriter so that the action attribute is replaced;
 * otherwise the control renders as usual.
 */
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.Adapters;
using Torvalio.Shared.WebUI;

namespace Torvalio
{
    public class FormRewriterControlAdapter : ControlAdapter
    {
        protected override void Render( HtmlTextWriter writer )
        {
            UrlPath path = new UrlPath( HttpContext.Current.Request.Url.AbsoluteUri );

            if ( !path.IsStorefrontUrl() )
            {
                base.Render( writer );
            }
            else
            {
                base.Render( new RewriteFormHtmlTextWriter( writer ) );
            }
        }

    }
}
