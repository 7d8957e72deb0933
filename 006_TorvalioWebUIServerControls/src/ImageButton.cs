/*
 * Resolves a bare image name to an app-relative path under the mobile folder, the Facebook folder
 * or the configured store theme. The result becomes the button's ImageUrl when ThemeImageUrl is
 * set.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Torvalio.Domain;
using Torvalio.Domain.Stores;

namespace Torvalio.WebUI.ServerControls
{
    [ToolboxData( "<{0}:ImageButton runat=server></{0}:ImageButton>" )]
    [DefaultProperty( "ImageUrl" )]
    public class ImageButton : System.Web.UI.WebControls.ImageButton
    {
        /// <summary>
        /// Mobile is checked before Facebook, and the theme folder from the StoreTheme setting is
        /// used otherwise. For example, theme Default with name go.gif gives
        /// ~/Themes/Default/go.gif.
        /// </summary>
        private string GetThemeImageUrl( string imageName )
        {
            if ( UrlManager.IsMobile() )
            {
                return "~/" + UrlManager.MobileFolder + "/" + imageName;
            }
            if ( UrlManager.IsFacebook() )
            {
                return "~/" + UrlManager.FacebookFolder + "/" + imageName;
            }

            else
            {
                return "~/Themes/" +
                    DataAccessContext.Configurations.GetValueNoThrow( "StoreTheme" ) + "/" +
                    imageName;
            }
        }

        /// <summary>
        /// Setting this property stores the name and resolves ImageUrl at once, so the path
        /// reflects the request's mode and theme at the time it is set. The getter returns the
        /// stored name, not the path.
        /// </summary>
        public string ThemeImageUrl
        {
            get
            {
                if ( ViewState["ThemeImageUrl"] != null ) return (string) ViewState["ThemeImageUrl"];
                return string.Empty;
            }
            set
            {
                ViewState["ThemeImageUrl"] = value;
                ImageUrl = GetThemeImageUrl( value );
            }
        }
    }
}
