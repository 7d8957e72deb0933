/*
 * Renders a page to a string first and rewrites the language tokens in it before anything reaches
 * the client. For a normal request Render passes the whole HTML through the token processor. For
 * an async postback it parses the partial-page update response into blocks, processes each body on
 * its own and writes them back in the same format. GetStorefrontEvents returns the master page's
 * events, or StorefrontEvents.NullInstance when the master is not a BaseLanguageMasterPage.
 */
using System;
using System.Web.UI;
using System.IO;
using Torvalio.WebUI.Ajax;
using Torvalio.WebAppLib;
using System.Text;
using Torvalio.WebUI.BaseControls;

namespace Torvalio.WebUI.International
{
    public abstract class BaseLanguagePage : BasePage
    {
        private string ReadHtmlSource()
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter( sb );
            HtmlTextWriter htmlWriter = new HtmlTextWriter( sw );

            base.Render( htmlWriter );

            return sb.ToString();
        }

        private PageTokenProcessor CreateTokenProcessor()
        {
            // The rule gets the page's app-relative path with "~" trimmed, so "~/Default.aspx"
            // becomes "/Default.aspx", together with the store and base culture IDs.
            LanguageTokenRule rule = new LanguageTokenRule(
                 AppRelativeVirtualPath.Trim( '~' ),
                 CultureUtilities.StoreCultureID,
                 CultureUtilities.BaseCultureID );

            PageTokenProcessor processor = new PageTokenProcessor( rule );

            return processor;
        }

        protected override void Render( HtmlTextWriter writer )
        {
            string source = ReadHtmlSource();
            ScriptManager scriptManager = AjaxUtilities.GetScriptManager( this );

            if ( scriptManager == null || !scriptManager.IsInAsyncPostBack )
            {
                StringBuilder newSource = CreateTokenProcessor().Process( source );
                writer.Write( newSource.ToString() );
            }
            else
            {
                AjaxPostbackData data;
                if ( AjaxPostbackData.TryParse( source, out data ) )
                {
                    foreach ( AjaxPostbackBlock block in data.Blocks )
                    {
                        block.Body = CreateTokenProcessor().Process( block.Body ).ToString();
                    }

                    writer.Write( data.ToString() );
                }
                else
                {
                    // If the response cannot be parsed into blocks, it is written unchanged,
                    // without token processing.
                    writer.Write( source );
                }
            }
        }

        protected StorefrontEvents GetStorefrontEvents()
        {
            if ( Master != null && Master is BaseLanguageMasterPage )
                return ( (BaseLanguageMasterPage)Page.Master ).StorefrontEvents;
            else
                return StorefrontEvents.NullInstance;
        }
    }
}
