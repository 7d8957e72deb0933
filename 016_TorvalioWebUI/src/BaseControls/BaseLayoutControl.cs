/*
 * Base class for layout user controls. On each Load it shows either the login box or the signed-in
 * header panel, pairs the search and coupon text boxes with their buttons, and redirects to a key
 * error page when the key and license file checks both fail. The four Load handlers are attached
 * in the constructor and run in that order. The click and logout handlers redirect using the text
 * typed into the layout's boxes. Every control is located by a fixed ID.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Torvalio.Shared.WebUI;
using Torvalio.WebAppLib;
using Torvalio.WebUI.International;
using Torvalio.Domain;
using Torvalio.Deluxe.Domain;

namespace Torvalio.WebUI.BaseControls
{
    public abstract class BaseLayoutControl : BaseLanguageUserControl
    {
        /// <summary>
        /// With recursive true, WebUtilities searches every nested level; otherwise
        /// parent.FindControl stays within parent's naming container.
        /// </summary>
        private Control FindControlEx( Control parent, string id, bool recursive )
        {
            if ( recursive )
                return WebUtilities.FindControlRecursive( parent, id );
            else
                return parent.FindControl( id );
        }

        private Login FindLogin()
        {
            return ( Login )this.FindControl( "uxLogin" );
        }

        /// <summary>
        /// The cast result is read at once, so the layout must contain a TextBox with ID
        /// uxCouponIDText reachable from this control.
        /// </summary>
        private string FindCouponID()
        {
            TextBox uxCouponIDText = ( TextBox )this.FindControl( "uxCouponIDText" );

            return uxCouponIDText.Text;
        }

        private string FindSearchText()
        {
            TextBox uxSearchText = ( TextBox )this.FindControl( "uxSearchText" );

            return uxSearchText.Text;
        }

        /// <summary>
        /// Only a true result settles the session. A false value is stored too, but the check
        /// reruns whenever the cached value is false, so an unverified session tries both checks on
        /// every access.
        /// </summary>
        private bool IsVerified
        {
            get
            {
                bool verified = false;
                if ( Session["LayoutControlsIsVerified"] != null )
                    verified = ( bool )Session["LayoutControlsIsVerified"];
                if ( !verified )
                {
                    // Either check is enough, and the license file is read only when the
                    // registration key check fails.
                    if ( KeyUtilities.Verify( NamedConfig.DomainRegistrationKey ) ||
                        KeyUtilities.VerifyLicenseFile( Server.MapPath( "~/LicenseKey.xml" ) ) )
                    {
                        verified = true;
                    }
                    Session["LayoutControlsIsVerified"] = verified;
                }
                return verified;
            }
        }

        /// <summary>
        /// Without the text box no button is paired; each of the plain and image buttons is paired
        /// only if found, so a layout may have either, both or none.
        /// </summary>
        private void TieSearchControls( Control parent, bool recursive )
        {
            Control uxSearchText = FindControlEx( parent, "uxSearchText", recursive );

            if ( uxSearchText != null )
            {
                Control uxSearchButton = FindControlEx( parent, "uxSearchButton", recursive );
                if ( uxSearchButton != null )
                    WebUtilities.TieButton( this.Page, uxSearchText, uxSearchButton );

                Control uxSearchImageButton = FindControlEx( parent, "uxSearchImageButton", recursive );
                if ( uxSearchImageButton != null )
                    WebUtilities.TieButton( this.Page, uxSearchText, uxSearchImageButton );
            }
        }

        private void TieCouponControls( Control parent, bool recursive )
        {
            Control uxCouponIDText = FindControlEx( parent, "uxCouponIDText", recursive );

            if ( uxCouponIDText != null )
            {
                Control uxSearchButton = FindControlEx( parent, "uxCouponButton", recursive );
                if ( uxSearchButton != null )
                    WebUtilities.TieButton( this.Page, uxCouponIDText, uxSearchButton );

                Control uxCouponImageButton = FindControlEx( parent, "uxCouponImageButton", recursive );
                if ( uxCouponImageButton != null )
                    WebUtilities.TieButton( this.Page, uxCouponIDText, uxCouponImageButton );
            }
        }

        #region Public

        /// <summary>
        /// Load handlers fire in the order attached, so visibility and pairing are set up before
        /// KeyHandler may redirect.
        /// </summary>
        public BaseLayoutControl()
        {
            Load += LoginHandler;
            Load += TieSearchControlHandler;
            Load += TieCouponControlHandler;
            Load += KeyHandler;
        }

        #endregion

        #region Protected

        /// <summary>
        /// GetUser(false) gives the signed-in user without touching its last-activity time, or null
        /// when nobody is signed in. A layout with uxLogin must also contain uxHeadPanel.
        /// </summary>
        protected void LoginHandler( object sender, EventArgs e )
        {
            Login uxLogin = FindLogin();

            if ( uxLogin != null )
            {
                if ( Membership.GetUser( false ) != null )
                {
                    uxLogin.Visible = false;
                    Panel uxHeadPanel = ( Panel )this.FindControl( "uxHeadPanel" );
                    uxHeadPanel.Visible = true;
                }
                else
                {
                    uxLogin.Visible = true;
                    Panel uxHeadPanel = ( Panel )this.FindControl( "uxHeadPanel" );
                    uxHeadPanel.Visible = false;
                }
            }
        }

        /// <summary>
        /// A uxSearch container lets the search controls sit at any depth inside it; without one,
        /// only IDs directly reachable from this control are tried.
        /// </summary>
        protected void TieSearchControlHandler( object sender, EventArgs e )
        {
            Control uxSearch = this.FindControl( "uxSearch" );
            if ( uxSearch != null )
                TieSearchControls( uxSearch, true );
            else
                TieSearchControls( this, false );
        }

        protected void TieCouponControlHandler( object sender, EventArgs e )
        {
            Control uxVerifyCoupon = this.FindControl( "uxVerifyCoupon" );
            if ( uxVerifyCoupon != null )
                TieCouponControls( uxVerifyCoupon, true );
            else
                TieCouponControls( this, false );
        }


        /// <summary>
        /// Response.Redirect ends the current request, so the rest of the page lifecycle does not
        /// run.
        /// </summary>
        protected void KeyHandler( object sender, EventArgs e )
        {
            if ( !IsVerified )
                Response.Redirect( "KeyValidationError.aspx" );
        }

        /// <summary>
        /// URL-encoding keeps spaces and symbols intact in the Search query value.
        /// </summary>
        protected void uxSearchButton_Click( object sender, EventArgs e )
        {
            Response.Redirect( "SearchResult.aspx?Search=" + HttpUtility.UrlEncode( FindSearchText() ) );
        }

        protected void uxSearchImageButton_Click( object sender, ImageClickEventArgs e )
        {
            Response.Redirect( "SearchResult.aspx?Search=" + HttpUtility.UrlEncode( FindSearchText() ) );
        }

        protected void uxCouponImageButton_Click( object sender, ImageClickEventArgs e )
        {
            // Blank or whitespace-only input leaves the page in place; otherwise the text as
            // typed, untrimmed, becomes the CouponID value.
            if ( FindCouponID().Trim() != string.Empty )
                Response.Redirect( "Coupon.aspx?CouponID=" + FindCouponID() );
        }

        protected void uxLoginStatus_LoggedOut( object sender, System.EventArgs e )
        {
            if ( DataAccessContext.ApplicationSettings.ClearShoppingCartWhenLogout )
            {
                StoreContext.ShoppingCart.CartItems.Clear();
                StoreContext.CheckoutDetails.Clear();
            }

            //URL SEO
            string currentUrl = HttpContext.Current.Request.Url.AbsoluteUri;
            // Keeps product pages in their SEO form: for a URL ending in
            // Product.aspx?ProductName=red-shoe, the prefix is removed and -details.aspx appended,
            // giving .../red-shoe-details.aspx.
            if ( currentUrl.ToLower().Contains( "product.aspx" ) )
            {
                string redirectUrl = currentUrl.Replace( "Product.aspx?ProductName=", "" ) + "-details.aspx";
                Response.Redirect( redirectUrl );
            }
        }

        #endregion
    }
}
