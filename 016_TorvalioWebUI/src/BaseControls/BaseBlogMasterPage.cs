using System;
using Torvalio.WebUI.Ajax;
using Torvalio.WebUI.International;
using Torvalio.Domain;
using Torvalio.Domain.Security;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.WebUI;
using Torvalio.WebAppLib;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Torvalio.Domain.Configurations;
using Torvalio.Shared.Domain;
using Torvalio.Deluxe.Domain;

namespace Torvalio.WebUI.BaseControls
{
    /// <summary>
    /// Base master page for blog pages. On load it checks the install and the database, applies the
    /// SSL policy, and adds meta tags, the icon, analytics and scripts.
    /// </summary>
    public class BaseBlogMasterPage : BaseLanguageMasterPage
    {
        private string[] _PageErrorException = new string[] { "GenericError.aspx" };           
        
        private bool IsPageErrorException()
        {
            foreach( string pageName in _PageErrorException )
            {
                if( string.Compare( GetPageName( Request.Url.AbsolutePath ), pageName, true ) == 0 )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the text after the last '/', which is empty for a path ending in '/'.
        /// </summary>
        private string GetPageName( string url )
        {
            string[] splits = url.Split( '/' );
            int upperBound = splits.GetUpperBound(0);
            return splits[upperBound].ToString();     
        }               
        protected string AffiliateCode
        {
            get
            {
                if( !string.IsNullOrEmpty( Request.QueryString["AffiliateCode"] ) )
                    return Request.QueryString["AffiliateCode"];
                else
                    return String.Empty;
            }
        }
        
        /// <summary>
        /// True only when the query string carries an IsTransaction value that converts to true.
        /// </summary>
        private bool IsTransaction
        {
            get
            {
                if( !string.IsNullOrEmpty( Request.QueryString["IsTransaction"] ) )
                    return ConvertUtilities.ToBoolean( Request.QueryString["IsTransaction"] );
                else
                    return false;
            }
        }

        private string OrderID
        {
            get
            {
                if( !string.IsNullOrEmpty( Request.QueryString["OrderID"] ) )
                    return Request.QueryString["OrderID"];
                else
                    return "0";
            }
        }     

        private void SSLVerifyAndRedirect()
        {
            string redirectUrl;
            SslPolicy policy = new SslPolicy();
            if( policy.RequiresRedirect( UrlPath.GetDisplayedUrl(), out redirectUrl ) )
            {
                Response.Redirect( redirectUrl );
            }
        }

        private void AddMetaItem( string name, string content )
        {
            WebUtilities.PageAddMeta( Page, name, content );
        }

        private void SetMetaAndTitle()
        {
            string absolutePath = Request.Url.AbsolutePath.ToLower();

            // The blog list and details pages are excluded here; every other page gets the
            // BlogPageTitle setting as both its description and its keywords.
            if( !( absolutePath.Contains( "bloglist.aspx" ) ||
                absolutePath.Contains( "blogdetails.aspx" ) ) )
            {
                AddMetaItem( "description", DataAccessContext.Configurations.GetValue( StoreContext.Culture.CultureID, "BlogPageTitle" ) );
                AddMetaItem( "keywords", DataAccessContext.Configurations.GetValue( StoreContext.Culture.CultureID, "BlogPageTitle" ) );
            }
        }

        private void SetCanonicalization()
        {
            string url = Request.Url.ToString();
            string cannonUrl = url.Substring( UrlPath.StorefrontUrl.Length - 1 );

            if( 
                cannonUrl.ToLower().Contains( "-details.aspx" ) ||
                cannonUrl.ToLower().Contains( "-list.aspx" ) ||
                cannonUrl.ToLower().Contains( "-items.aspx" ) ||
                cannonUrl.ToLower().Contains( "catalog.aspx" ) ||
                cannonUrl.ToLower().Contains( "department.aspx" ) ||
                cannonUrl.ToLower().Contains( "product.aspx" ) )
            {

                WebUtilities.PageCannonicalization( Page, cannonUrl, StoreContext.Culture );
            }
        }

        private void AddIconLink()
        {
            HtmlLink icon = new HtmlLink();
            icon.Attributes.Add( "rel", "shortcut icon" );
            icon.Attributes.Add( "type", "image/vnd.microsoft.icon" );
            icon.Href = "~/favicon.ico";
            Page.Header.Controls.Add( icon );
        }
        
        private void RegisterGoogleAnalytics()
        {
            string script;
            if( IsTransaction )
                script = GoogleAnalyticUtilities.RegisterTransactionScript( OrderID );
            else
                script = GoogleAnalyticUtilities.RegisterTrackingScript();

            ScriptManager.RegisterStartupScript( this, GetType(), "GoogleAnalytics", script, false );
        }

        private void ConfigAjaxAsyncPostBackError()
        {
            // The handler is attached only when detailed AJAX errors are enabled; it sends the
            // exception type, message, method and stack trace to the client.
            if( DataAccessContext.Configurations.GetBoolValueNoThrow( "ShowDetailAjaxErrorMessage" ) )
            {
                ScriptManager scriptManager =
                    ScriptManager.GetCurrent( Page );
                scriptManager.AsyncPostBackError +=
                    new EventHandler<AsyncPostBackErrorEventArgs>( ScriptManager_AsyncPostBackError );
            }
        }

        protected void ScriptManager_AsyncPostBackError( object sender, AsyncPostBackErrorEventArgs e )
        {
            ScriptManager scriptManager =
                ScriptManager.GetCurrent( Page );

            scriptManager.AsyncPostBackErrorMessage =
                String.Format( "Exception Type: {0}\n\nMessage: {1}\n\nMethod: {2}\n\nStack Trace:\n{3}",
                new object[] {
                    e.Exception.GetType().ToString(),
                    e.Exception.Message,
                    e.Exception.TargetSite,
                    e.Exception.StackTrace } );
        }

        
        private void RegisterClientScriptLibraries()
        {
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "ForCallOut", "ClientScripts/Utilities.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquery", "ClientScripts/JQuery/jquery-1.8.1.min.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquerycycle", "ClientScripts/JQuery/jquery.cycle.all.min.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquerypop", "ClientScripts/JQuery/jquery.pop.js" );
        }
        
        public BaseBlogMasterPage()
        {
            Load += new EventHandler( BaseBlogMasterPage_Load );
        }

        private void BaseBlogMasterPage_Load( object sender, EventArgs e )
        {
            // Before installation is complete, every page except GenericError.aspx goes to the
            // installer. The error page is exempt so that it can still display.
            if( !DataAccessContext.ApplicationSettings.InstallCompleted && !IsPageErrorException() )
            {
                Response.Redirect( "~/Install/PermissionCheck.aspx" );
            }

            DatabaseConnectionService dbConnectionService = new DatabaseConnectionService();
            // Fails the request outright instead of rendering when the database cannot be reached.
            if( !dbConnectionService.TryConnect() )
            {
                throw new Exception( "Database Connection Error." +
                    "There is an error while attempting to connect to the database. " +
                        "Please verify your connection string in the file." );
            }
            
            SSLVerifyAndRedirect();
            SetMetaAndTitle();
            AddIconLink();
            RegisterGoogleAnalytics();
            ConfigAjaxAsyncPostBackError();
            RegisterClientScriptLibraries();

            // Canonical links are added only under a multistore license.
            if( KeyUtilities.IsMultistoreLicense() )
            {
                SetCanonicalization();
            }
        }

        /// <summary>
        /// Returns false for login, registration, password-recovery and affiliate-login pages, true
        /// for all others. This is a substring match, so "register.aspx" also matches
        /// "userregister.aspx".
        /// </summary>
        protected bool IsRestrictedAccessPage()
        {
            string absolutePath = Request.Url.AbsolutePath.ToLower();
            bool flag = true;

            if( absolutePath.Contains( "userlogin.aspx" ) ||
            absolutePath.Contains( "register.aspx" ) ||
            absolutePath.Contains( "forgotpassword.aspx" ) ||
            absolutePath.Contains( "resetpassword.aspx" ) ||
            absolutePath.Contains( "passwordrecoveryfinished.aspx" ) ||
            absolutePath.Contains( "registerfinish.aspx" ) ||
            absolutePath.Contains( "affiliatelogin.aspx" ) ) 
            {                
                flag = false;
            }
            return flag;
        }
    }
}
