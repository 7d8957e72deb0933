/*
 * Passes every attribute through to the wrapped output. The one exception is the first action
 * attribute written during a request, which gets the request's raw URL in place of its own value.
 */
using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;

namespace Torvalio
{
    public class RewriteFormHtmlTextWriter : HtmlTextWriter
    {
        public RewriteFormHtmlTextWriter( HtmlTextWriter writer ) : base( writer )
        {
            // Rewrite the HtmlTextWriter inner writer with the original writer's inner writer
            this.InnerWriter = writer.InnerWriter;
        }

        public RewriteFormHtmlTextWriter( TextWriter writer )
            : base( writer )
        {
            this.InnerWriter = writer;
        }

        public override void WriteAttribute( string name, string value, bool fEncode )
        {
            if ( name == "action" )
            {
                HttpContext context = HttpContext.Current;

                // The flag lives in HttpContext.Items, so it holds for the whole request: a second
                // form or any later action attribute keeps its own value.
                if ( context.Items[ "ActionAlreadyWritten" ] == null )
                {
                    value = context.Request.RawUrl;
                    context.Items[ "ActionAlreadyWritten" ] = true;
                }
            }
            base.WriteAttribute( name, value, fEncode );
        }
    }
}
