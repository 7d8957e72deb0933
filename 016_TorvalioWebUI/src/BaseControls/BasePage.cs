/*
 * Base page that, before any controls are built, adapts each request to the store. It marks Safari
 * browsers as uplevel, sends visitors to a maintenance page when the store is disabled, and swaps
 * the master page for the one named in the active theme's XML file. GetXmlPath and StyleSheetTheme
 * pick the active theme in the same order: mobile, then Facebook, then blog, then the configured
 * store theme. The work is attached to PreInit, the last stage at which ASP.NET lets a page change
 * its master page and theme.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.IO;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Torvalio.Domain;
using Torvalio.Base.Domain;
using Torvalio.Domain.Users;
using Torvalio.Domain.Stores;
using Torvalio.Deluxe.Domain;
using Torvalio.WebUI.Themes;
using Torvalio.Shared.WebUI;
using Torvalio.WebAppLib;
using System.Xml.Schema;
using Torvalio.WebUI.Ajax;

namespace Torvalio.WebUI.BaseControls
{
    public class BasePage : System.Web.UI.Page
    {
        private string GetXmlPath()
        {
            if ( UrlManager.IsMobile() )
            {
                return HttpContext.Current.Server.MapPath( StoreTheme.GetXmlPath( DataAccessContext.Configurations.GetValueNoThrow( "MobileTheme" ) ) );
            }
            else if ( UrlManager.IsFacebook() )
            {
                return HttpContext.Current.Server.MapPath( StoreTheme.GetXmlPath( "FacebookTheme" ) );
            }
            else if ( UrlManager.IsBlog() )
            {
                return HttpContext.Current.Server.MapPath( StoreTheme.GetXmlPath( DataAccessContext.Configurations.GetValueNoThrow( "BlogTheme" ) ) );
            }

            return HttpContext.Current.Server.MapPath( StoreTheme.GetXmlPath( DataAccessContext.Configurations.GetValueNoThrow( "StoreTheme" ) ) );
        }

        private StoreTheme GetStoreTheme()
        {
            // A missing theme file means no theme, and the master page is then left unchanged.
            if ( !File.Exists( GetXmlPath() ) )
                return null;

            StoreThemeFactory storeThemeFactory = new StoreThemeFactory();
            StoreTheme storeTheme = null;
            TextReader textReader = null;

            try
            {
                textReader = new StreamReader( GetXmlPath() );
                storeTheme = storeThemeFactory.CreateThemeFromXml( textReader );
            }
            finally
            {
                textReader.Close();
            }
            return storeTheme;
        }

        private string CurrentUrl
        {
            get
            {
                return Request.Url.AbsoluteUri;
            }
        }

        private bool IsAdminPath()
        {
            UrlPath path = new UrlPath( CurrentUrl );
            // Case-insensitive substring test on the whole URL: with AdminAdvancedFolder set to
            // Admin, any URL containing admin anywhere counts as an admin path.
            if ( CurrentUrl.ToLower().Contains( DataAccessContext.Configurations.GetValue( "AdminAdvancedFolder" ).ToLower() ) )
            {
                return true;
            }

            return false;
        }

        private void FixMenuDisplayInSafari()
        {
            if ( Request.ServerVariables["http_user_agent"] != null &&
                Request.ServerVariables["http_user_agent"].IndexOf( "Safari", StringComparison.CurrentCultureIgnoreCase ) != -1 )
            {
                // Safari is matched anywhere in the user-agent string, ignoring case; uplevel
                // makes ASP.NET render for a full-featured browser.
                this.Page.ClientTarget = "uplevel";
            }
        }

        private bool IsStoreDisabled()
        {
            StoreRetriever retriever = new StoreRetriever();
            Store store = retriever.GetStore();

            // Admin pages stay reachable while the store is switched off.
            return !store.IsEnabled && !IsAdminPath();
        }

        private void SetMasterPageTheme()
        {
            StoreTheme storeTheme = GetStoreTheme();

            // Needs both a loaded theme and an existing master page; pages without a master keep
            // none.
            if ( !( storeTheme == null || this.Page.Master == null ) )
            {
                UrlPath path = new UrlPath( CurrentUrl );

                // The theme chooses the master page from the page's path relative to the
                // application folder.
                this.Page.MasterPageFile = storeTheme.GetMasterPagePath( path.ExtractRelativePathFromApplicationFolder() );
            }
        }

        private void BasePage_PreInit( object sender, EventArgs e )
        {
            FixMenuDisplayInSafari();
            if ( IsStoreDisabled() )
            {
                // Passing true ends the request, so SetMasterPageTheme does not run for a
                // redirected visitor.
                Response.Redirect( "~/SiteMaintenance.aspx", true );
            }

            SetMasterPageTheme();
        }
        #region Public

        public BasePage()
        {
            PreInit += new EventHandler( BasePage_PreInit );
        }

        public void AddMetaTag( string name, string content )
        {
            WebUtilities.PageAddMeta( this, name, content );
        }

        #endregion

        /// <summary>
        /// Follows the same order as GetXmlPath, so the stylesheet theme and the master-page theme
        /// come from the same theme name; Facebook requests use FacebookTheme.
        /// </summary>
        public override string StyleSheetTheme
        {
            get
            {
                if ( UrlManager.IsMobile() )
                {
                    return DataAccessContext.Configurations.GetValueNoThrow( "MobileTheme" );
                }
                else if ( UrlManager.IsFacebook() )
                {
                    return "FacebookTheme";
                }
                else if ( UrlManager.IsBlog() )
                {
                    return DataAccessContext.Configurations.GetValueNoThrow( "BlogTheme" );
                }

                return DataAccessContext.Configurations.GetValueNoThrow( "StoreTheme" );
            }
        }
    }
}
