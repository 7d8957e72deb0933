/*
 * User control base that lets derived controls scroll the page to its top.
 */
namespace Torvalio.WebUI.BaseControls
{
    public class BaseAjaxUserControl : System.Web.UI.UserControl
    {
        public void ScrollToTop()
        {
            Ajax.AjaxUtilities.ScrollToTop( this );
        }
    }
}
