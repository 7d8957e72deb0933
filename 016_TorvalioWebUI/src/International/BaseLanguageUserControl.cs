/*
 * Base user control that renders its normal output to a string and passes it through a token
 * processor. The processor swaps language tokens for text in the current culture, falls back to
 * the base culture, and looks texts up by this control's path. Derived controls can also fetch
 * single texts and the master page's storefront events.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Stores;
using Torvalio.WebUI.BaseControls;
using Torvalio.WebUI.Products;

namespace Torvalio.WebUI.International
{
    public abstract class BaseLanguageUserControl : BasePublisherUserControl
    {
        private LanguageTokenRule _rule;

        private string ReadHtmlSource()
        {
            StringBuilder renderOutput = new StringBuilder();
            StringWriter swriter = new StringWriter( renderOutput );
            HtmlTextWriter twriter = new HtmlTextWriter( swriter );
            base.Render( twriter );

            return renderOutput.ToString();
        }

        private PageTokenProcessor CreateTokenProcessor()
        {
            // Trim('~') turns an app-relative path such as ~/Blog/Details.ascx into
            // /Blog/Details.ascx.
            LanguageTokenRule tokenRule = new LanguageTokenRule( this.AppRelativeVirtualPath.Trim( '~' ),
                StoreContext.Culture.CultureID,
                CultureUtilities.BaseCultureID
                );

            return new PageTokenProcessor( tokenRule );
        }

        protected string GetLanguageText(string keyword)
        {
            string text;

            // Built once per control instance and then reused; it uses the store culture, while
            // Render uses the current culture.
            if (_rule == null)
                _rule = new LanguageTokenRule(
                    this.AppRelativeVirtualPath.Trim('~'),
                    CultureUtilities.StoreCultureID,
                    CultureUtilities.BaseCultureID);

            text = _rule.GetReplacementText(keyword);

            // A missing text shows as a visible placeholder: the keyword Title yields [$Title].
            if (string.IsNullOrEmpty(text))
                return "[$" + keyword + "]";
            else
                return _rule.GetReplacementText(keyword);
        }
            
        protected override void Render( HtmlTextWriter writer )
        {
            string originalHtmlSource = ReadHtmlSource();

            StringBuilder preprocessHtmlOutput =
                CreateTokenProcessor().Process( originalHtmlSource );

            writer.Write( preprocessHtmlOutput.ToString() );
        }

        protected StorefrontEvents GetStorefrontEvents()
        {
            if (this.Page == null)
                return StorefrontEvents.NullInstance;

            // Callers always get an instance: the null object stands in when there is no page or
            // when the master is not a language master page.
            if (this.Page.Master != null && (this.Page.Master is BaseLanguageMasterPage))
                return ((BaseLanguageMasterPage)this.Page.Master).StorefrontEvents;

            return StorefrontEvents.NullInstance;
        }
    }
}
