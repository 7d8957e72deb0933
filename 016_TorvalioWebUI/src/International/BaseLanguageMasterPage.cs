using System;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Text;

namespace Torvalio.WebUI.International
{
    /// <summary>
    /// Master page that renders its whole output to a string first so that language tokens can be
    /// processed before anything reaches the client.
    /// </summary>
    public class BaseLanguageMasterPage : MasterPage
    {
        private StorefrontEvents _storefrontEvents = new StorefrontEvents();

        private string ReadHtmlSource()
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter( sb );
            HtmlTextWriter htw = new HtmlTextWriter( sw );

            // Renders into a local buffer instead of the real response writer, so nothing is sent
            // until processing has finished.
            base.Render( htw );

            return sb.ToString();
        }

        protected override void Render( HtmlTextWriter writer )
        {
            // The rule is keyed by this master's app-relative path without the leading '~',
            // together with the store and base culture IDs.
            LanguageTokenRule rule =
                new LanguageTokenRule( this.AppRelativeVirtualPath.Trim( '~' ),
                CultureUtilities.StoreCultureID, CultureUtilities.BaseCultureID );
            string html = ReadHtmlSource();
            PageTokenProcessor processor = new PageTokenProcessor( rule );
            StringBuilder cleanHtml = processor.Process( html );

            writer.Write( cleanHtml.ToString() );
        }

        public StorefrontEvents StorefrontEvents
        {
            get { return _storefrontEvents; }
        }

        public void OnStoreCultureChanged( object sender, CultureEventArgs e )
        {
            _storefrontEvents.OnStoreCultureChanged( sender, e );
        }
    }
}
